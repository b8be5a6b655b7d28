#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleVideo.Dialogs;
using Lantedor.Epsilon.ModuleVideo.Export;
using Lantedor.Sentinel.Resources;
using Lantedor.Sentinel.Common.XmlBusinessObjects.ExternalSystem.Simulation.LantedorProtocol;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.VideoSurveillance.Interfaces.Export;
using Lantedor.Windows.Controls;
using Lantedor.Workspace.Options;
using DialogResult = System.Windows.Forms.DialogResult;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;

#endregion

namespace Lantedor.Epsilon.ModuleVideo.Options
{
    /// <summary>
    /// Vault options page
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "We need quite a few dependencies to export video and more.")]
    public partial class VaultOptionsPage : UserControl, IOptionsPage, IDisposable
    {
        #region Fields

        /// <summary>Dependency property used for the property binding</summary>
        public static readonly DependencyProperty IsFormatAvailableProperty = DependencyProperty.Register("IsFormatAvailable", typeof(bool), typeof(VaultOptionsPage));

        /// <summary>Dependency property used for the property binding</summary>
        public static readonly DependencyProperty SelectedVideoFormatProperty = DependencyProperty.Register("SelectedVideoFormat", typeof(IVideoExportFormat), typeof(VaultOptionsPage));

        private readonly ObservableCollection<IVideoExportFormat> m_videoExportFormats = new ObservableCollection<IVideoExportFormat>();
        private string m_initialVaultPath = string.Empty;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="VaultOptionsPage"/> class.
        /// </summary>
        /// <param name="container">The property container for vault snapshot settings</param>
        /// <param name="proxy">Proxy to authentication server.</param>
        /// <param name="workspace">Workspace instance.</param>
        public VaultOptionsPage(IDependencyPropertyContainer container, IDatastoreProxy proxy, IWorkspace workspace)
        {
            // Proxy, Workspace and PropertiesContainer must be set before LoadExportFormats, which
            // reads the container and checks privileges through Workspace. DataContext is set
            // before InitializeComponent so the indexer bindings such as [VaultPath] resolve
            // against the container.
            Proxy = proxy;
            Workspace = workspace;
            PropertiesContainer = container;
            DataContext = container;
            InitializeComponent();

            LoadExportFormats();
            m_exportFormatItemsControl.ItemsSource = m_videoExportFormats;
        }

        #endregion

        #region Properties

        /// <summary>Default Vault location folder</summary>
        public static string DefaultVaultPath
        {
            // Resolves to the per-user local application data folder, then the product folder,
            // then a "Vault" subfolder. Nothing here creates it; RestoreDefaultVaultPath does.
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Define.Product.ProductNameWithStreamingVersion, "Vault"); }
        }

        /// <summary>Gets ro sets a value indicating whether the selected format is available</summary>
        public bool IsFormatAvailable
        {
            get { return (bool)GetValue(IsFormatAvailableProperty); }
            set { SetValue(IsFormatAvailableProperty, value); }
        }

        /// <summary>Gets or sets the property container bound to this page.</summary>
        public IDependencyPropertyContainer PropertiesContainer { get; private set; }

        /// <summary>Gets or sets the selected snapshot file format.</summary>
        public SnapshotFormat SelectedSnapshotFormat { get; set; }

        /// <summary>Gets or sets the video export format object</summary>
        public IVideoExportFormat SelectedVideoFormat
        {
            get { return (IVideoExportFormat)GetValue(SelectedVideoFormatProperty); }
            set { SetValue(SelectedVideoFormatProperty, value); }
        }

        /// <summary>Gets the list of video export formats displayed in the options page.</summary>
        public ReadOnlyObservableCollection<IVideoExportFormat> VideoExportFormats
        {
            // A new read-only wrapper is built on every get, but each one reflects later changes
            // to m_videoExportFormats.
            get { return new ReadOnlyObservableCollection<IVideoExportFormat>(m_videoExportFormats); }
        }

        /// <summary>Gets the Ui element containing the user interface of this instance</summary>
        public UIElement View
        {
            get { return this; }
        }

        /// <summary>Gets the proxy to the authentication server.</summary>
        protected IDatastoreProxy Proxy { get; set; }

        /// <summary>Gets the workspace instance.</summary>
        protected IWorkspace Workspace { get; set; }

        #endregion

        #region Events

        /// <summary>Fired when a user choice modifies the values in the options page</summary>
        public event EventHandler<ModifiedEventsArgs> Modified;

        #endregion

        #region Public Methods

        /// <summary>Release all resources.</summary>
        public void Dispose()
        {
        }

        #endregion

        #region Event Handler

        private void OnCheckToggle(object sender, EventArgs eventArgs)
        {
            FireModified();
        }

        private void OnExportFormatSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A selection cleared to null does not mark the page as modified.
            if (m_videoExportFormatSelector.SelectedItem is IVideoExportFormat)
            {
                FireModified();
            }
        }

        private void OnModifyFormatSettings(object sender, ModifiedEventsArgs e)
        {
            FireModified();
        }

        private void OnOpenFolderExplorer(object sender, RoutedEventArgs e)
        {
            m_txtVaultPath.Text = BrowseFolder(m_txtVaultPath.Text);
        }

        private void OnRestoreDefaultVaultPath(object sender, RoutedEventArgs e)
        {
            RestoreDefaultVaultPath();
        }

        private void OnSnapshotFileFormatChanged(object sender, SelectionChangedEventArgs e)
        {
            FireModified();
        }

        private void OnVaultPathTextChanged(object sender, TextChangedEventArgs e)
        {
            FireModified();
        }

        #endregion

        #region IOptionsPage Members

        /// <summary>Opens up a browse file dialog to let user select an existing folder or create a new folder and select it.</summary>
        /// <param name="folderName">The starting point of the browser window</param>
        /// <returns>The folder selected by the user</returns>
        public string BrowseFolder(string folderName)
        {
            // Modified fires whenever the user confirms the dialog, even on an unchanged folder.
            // Assigning the result to the text box can raise it a second time through TextChanged.
            if (ShowBrowserDialog(folderName, out var folder))
            {
                FireModified();
            }

            // On cancel the dialog leaves folder empty, so the caller keeps the starting path
            // instead of blanking the text box.
            return string.IsNullOrEmpty(folder) ? folderName: folder;
        }

        /// <summary>Cancels all the user choices and resets the page to the original values</summary>
        public void Cancel()
        {
            Load();
        }

        /// <summary>Determines whether the specified export type has privileges.</summary>
        /// <param name="exportType">Type of the export.</param>
        /// <returns>
        ///     <c>true</c> if the specified export type has privileges; otherwise, <c>false</c>.
        /// </returns>
        public bool HasPrivilege(Type exportType)
        {
            var privilegeSecurities = (PrivilegeSecurityAttribute[])exportType.GetCustomAttributes(typeof(PrivilegeSecurityAttribute), false);
            // A type with no PrivilegeSecurityAttribute is always allowed. Otherwise only the
            // first attribute counts, and every privilege it lists must be held. An empty list
            // passes, because All is true on an empty sequence.
            return privilegeSecurities.Length <= 0 || privilegeSecurities[0].RequiredPrivileges.All(privilege => Workspace.Privileges.HasPrivilege(privilege));
        }

        /// <summary>Asks the page to reload the values (IModifyCollection, properties and all the controls)</summary>
        public void Load()
        {
            // Both bindings use UpdateSourceTrigger=Explicit, so UpdateTarget drops unsaved edits
            // and shows the stored values again.
            m_txtVaultPath.GetBindingExpression(TextBox.TextProperty)
                          .UpdateTarget();
            m_snapshotFileFormatSelector.GetBindingExpression( Selector.SelectedItemProperty).UpdateTarget();

            string defaultVideoFormatName = PropertiesContainer["DefaultVideoExportFormat"] as string;
            IVideoExportFormat defaultVideoExportFormat = null;
            IVideoExportFormat g64VideoExportFormat = null;
            foreach (var videoExportFormat in VideoExportFormats)
            {
                if (videoExportFormat.Name == defaultVideoFormatName)
                {
                    defaultVideoExportFormat = videoExportFormat;
                }

                if (videoExportFormat.Name == VideoExportFormatG64.G64Name)
                {
                    g64VideoExportFormat = videoExportFormat;
                }
            }

            if (SelectedVideoFormat == null)
            {
                foreach (var videoExportFormat in VideoExportFormats)
                {
                    if (videoExportFormat.Name == VideoExportFormatG64.G64Name)
                    {
                        SelectedVideoFormat = videoExportFormat;
                    }
                }
            }

            // The stored default format wins and G64 is the fallback. If neither is in the list,
            // the selection becomes null.
            SelectedVideoFormat = defaultVideoExportFormat ?? g64VideoExportFormat;

            // This also reloads each format's own settings, so Cancel discards edits made in the
            // advanced panels.
            RestoreRadioButtonState();

            if (string.IsNullOrEmpty(m_txtVaultPath.Text))
            {
                m_txtVaultPath.Text = DefaultVaultPath;
            }
            // The initial path is captured after the empty-path substitution. Otherwise Validate
            // would treat the substituted default as a user change and prompt for it.
            m_initialVaultPath = m_txtVaultPath.Text;
        }

        /// <summary>Used to reset variables after the options page is loaded</summary>
        /// <remarks>
        /// We need to set the m_initialVaultPath when the option page is loaded in order to validate if a path was change after the Vault options page
        /// were loaded. There is a possibility for the user to launch option pages without the Vault options page being the first one.
        /// </remarks>
        public void OptionsLoaded()
        {
            if (string.IsNullOrEmpty(m_txtVaultPath.Text))
            {
                m_txtVaultPath.Text = DefaultVaultPath;
            }

            // The baseline is reset here as well because this page may not be the first options
            // page loaded.
            m_initialVaultPath = m_txtVaultPath.Text;
            RestoreRadioButtonState();
        }

        /// <summary>Tells the page to save the values in the property an in the store</summary>
        public void Save()
        {
            m_txtVaultPath.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            // Moving the baseline to the saved path keeps a later Validate from asking again about
            // a change already accepted.
            m_initialVaultPath = m_txtVaultPath.Text;
 
            m_snapshotFileFormatSelector.GetBindingExpression( Selector.SelectedItemProperty).UpdateSource();

            var selectedFormat = SelectedVideoFormat;
            if (selectedFormat != null)
            {
                PropertiesContainer["DefaultVideoExportFormat"] = selectedFormat.Name;
            }
            foreach (var format in VideoExportFormats)
            {
                // Settings are saved for every listed format, not only the selected one.
                format.OptionsControl.SaveUserSetting();
            }

            SaveRadioButtonState();
        }

        /// <summary>Opens up a browse file dialog to let user select an existing folder or create a new folder and select it.</summary>
        /// <param name="folderName">The starting point of the browser window</param>
        /// <param name="folder">The folder selected by the user</param>
        /// <returns>True if the user has successfully selected a folder</returns>
        public bool ShowBrowserDialog(string folderName, out string folder)
        {
            var success = false;
            // folder stays empty and the method returns false unless the user confirms with OK.
            folder = string.Empty;

            using (var folderBrowserDialog = new FolderBrowserDialog {SelectedPath = folderName})
            {
                if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        folder = folderBrowserDialog.SelectedPath;
                        success = true;
                    }
                    catch (Exception e)
                    {
                        // Invalid folder path
                        Console.WriteLine("Invalid folder selected ({0})", e.Message);
                        var title = TLanguage.GetString(3701);
                        EmoMessageBox.Show(TLanguage.GetString(1307), title, TLanguage.GetString(2322), EmoMessageBoxImage.Warning);
                    }
                }
            }

            return success;
        }

        /// <summary>Validates the user input and returns a success or failure</summary>
        /// <returns>Validation status succeeded o failed</returns>
        public bool Validate()
        {
            // The comparison ignores case, so changing only the letter case of the path skips the
            // access check and the confirmation. Before the control is loaded, no check is made.
            if (IsLoaded && m_initialVaultPath.ToLower() != m_txtVaultPath.Text.ToLower())
            {
                var isAccessGranted = false;
                var unauthorizedAccess = false;
                try
                {
                    var directoryInfo = new DirectoryInfo(m_txtVaultPath.Text);

                    // Access counts as granted only if the folder exists, VaultPresenter accepts
                    // it, and listing its subfolders does not throw.
                    if (directoryInfo.Exists && VaultPresenter.CanDisplayDirectory(directoryInfo))
                    {
                        directoryInfo.GetDirectories();
                        isAccessGranted = true;
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    unauthorizedAccess = true;
                }
                // ReSharper disable EmptyGeneralCatchClause
                catch (Exception)
                {
                }
                // ReSharper restore EmptyGeneralCatchClause

                if (!isAccessGranted)
                {
                    // A denied access gets its own message. Every other failure, including a
                    // missing folder, gets the generic one.
                    EmoMessageBox.Show(unauthorizedAccess ? TLanguage.GetString(10913) : TLanguage.GetString(10233), string.Empty, TLanguage.GetString(2322), EmoMessageBoxImage.Warning);
                    return false;
                }

                // Choosing No here blocks the save even though the folder is accessible.
                if (EmoMessageBox.Show(TLanguage.GetString(10939), TLanguage.GetString(10940), TLanguage.GetString(2322), TLanguage.GetString(1967)).Input == EmoMessageBoxInput.No)
                {
                    return false;
                }
            }

            // Every listed format must be supported, not just the selected one. The first
            // unsupported format stops validation with its own message.
            foreach (var format in VideoExportFormats)
            {
                if (!format.IsFormatSupported)
                {
                    EmoMessageBox.Show(format.UnsupportedFormatMessage, string.Empty, TLanguage.GetString(2322), EmoMessageBoxImage.Warning);
                    return false;
                }
            }

            return true;
        }

        #endregion

        #region Methods

        private void FireModified()
        {
            if (Modified != null)
            {
                Modified(this, new ModifiedEventsArgs());
            }
        }

        private void LoadExportFormats()
        {
            // The stored name is matched against each created format. The match becomes the
            // selection, and the G64 fallback below applies only when nothing matched.
            var defaultVideoFormatName = PropertiesContainer["DefaultVideoExportFormat"] as string;
            var videoFormatsList = new List<IVideoExportFormat>();

            foreach (var videoExportType in VideoExportFormatHelper.VideoExportFormatTypes)
            {
                if (HasPrivilege(videoExportType))
                {
                    // A type that does not implement IVideoExportFormat yields null and is
                    // skipped, as are types the user lacks privileges for.
                    var videoExportFormat = Activator.CreateInstance(videoExportType) as IVideoExportFormat;
                    if (videoExportFormat != null)
                    {
                        videoExportFormat.OptionsControl.PropertiesContainer = PropertiesContainer;
                        videoExportFormat.OptionsControl.LoadUserSetting();
                        // Edits inside any format's settings control mark the whole page as
                        // modified.
                        videoExportFormat.OptionsControl.Modified += OnModifyFormatSettings;

                        videoFormatsList.Add(videoExportFormat);

                        if (videoExportFormat.Name == defaultVideoFormatName)
                        {
                            SelectedVideoFormat = videoExportFormat;
                        }
                    }
                }
            }

            // Clearing first keeps a repeated call from listing formats twice.
            m_videoExportFormats.Clear();
            // The list is shown in ascending DisplayPriority order, not in the order the types are
            // declared.
            m_videoExportFormats.AddRange(videoFormatsList.OrderBy(f => f.DisplayPriority).ToArray());

            if (SelectedVideoFormat == null)
            {
                foreach (var videoExportFormat in VideoExportFormats)
                {
                    if (videoExportFormat.Name == VideoExportFormatG64.G64Name)
                    {
                        SelectedVideoFormat = videoExportFormat;
                    }
                }
            }
        }

        private void RestoreDefaultVaultPath()
        {
            var defaultVaultir = new DirectoryInfo(DefaultVaultPath);
            if (!defaultVaultir.Exists)
            {
                // The folder is created so that the default path passes Validate's existence
                // check.
                defaultVaultir.Create();
            }

            // Modified fires only when the text actually changes; TextChanged may raise it as
            // well.
            if (m_txtVaultPath.Text != defaultVaultir.FullName)
            {
                m_txtVaultPath.Text = defaultVaultir.FullName;
                FireModified();
            }
        }

        private void RestoreRadioButtonState()
        {
            // The casts throw if either property is missing or not a bool.
            m_writeCameraInfoCheckBox.IsChecked = (bool)PropertiesContainer["DataOnSnapshots"];
            m_includeAdditionalDataCheckBox.IsChecked = (bool)PropertiesContainer["AdditionalDataOnSnapshots"];

            foreach (var videoExportFormat in VideoExportFormats)
            {
                videoExportFormat.OptionsControl.LoadUserSetting();
            }
        }

        private void SaveRadioButtonState()
        {
            // IsChecked is a bool?; for the two-state check boxes used here, it holds true or
            // false, which RestoreRadioButtonState reads back with a bool cast.
            PropertiesContainer["DataOnSnapshots"] = m_writeCameraInfoCheckBox.IsChecked;
            PropertiesContainer["AdditionalDataOnSnapshots"] = m_includeAdditionalDataCheckBox.IsChecked;
        }

        #endregion
    }
}
