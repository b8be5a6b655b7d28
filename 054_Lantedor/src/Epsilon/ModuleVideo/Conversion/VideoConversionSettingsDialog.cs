/*
 * Collects a destination folder, and optionally format options, for a batch of video file
 * conversions, then applies them to the conversions still waiting for a destination. Initialize
 * must run after construction: it sets up the workspace, embeds a settings control when a
 * conversion service is given, copies the conversion list and loads the saved export folder and
 * control settings. Destination is a dependency property whose change callback recomputes
 * IsDestinationFolderAvailable, so the flag tracks every assignment from loading, binding or the
 * folder picker. On OK the settings are saved, waiting conversions are updated, and the dialog
 * closes with a true result.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Forms;
using System.Windows.Media.Animation;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.Convert;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.Windows.Controls;
using Lantedor.Workspace.Options;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls;
using Lantedor.VideoSurveillance.Windows.Controls;

namespace Lantedor.Epsilon.ModuleVideo.Conversion
{
    // System.IO's Directory, not the namespace Lantedor.Directory that the enclosing namespace finds first.
    using Directory = System.IO.Directory;

    /// <summary>
    /// Interaction logic for VideoConversionSettingsDialog.xaml
    /// </summary>
    public partial class VideoConversionSettingsDialog : WorkspaceWindow
    {
        #region Fields

        /// <summary>
        /// A copy of the list passed to Initialize, so later changes to the caller's list don't
        /// change which conversions get updated; it stays null until Initialize runs.
        /// </summary>
        private List<IVideoFileConversion> m_lstConversions;

        /// <summary>
        /// Assigned only when Initialize receives a conversion service; loading and saving
        /// settings skip it while it is null.
        /// </summary>
        private IVideoConversionSettingsCtl m_settingsCtl;

        #endregion

        #region Dependency Properties
        /// <summary>
        /// WPF does not run the change callback for the default value, so
        /// IsDestinationFolderAvailable keeps its own default of true until Destination is first
        /// set to a different value.
        /// </summary>
        public static readonly DependencyProperty DestinationProperty = DependencyProperty.Register("Destination", typeof(string), typeof(VideoConversionSettingsDialog), new PropertyMetadata(string.Empty, OnDestinationPropertyChanged));

        public static readonly DependencyProperty IsDestinationFolderAvailableProperty = DependencyProperty.Register("IsDestinationFolderAvailable", typeof(bool), typeof(VideoConversionSettingsDialog), new PropertyMetadata(true));
        #endregion

        #region Properties

        /// <summary>
        /// Returns the dialog's own list instance rather than a copy, so callers share it with
        /// UpdateConversionSettings.
        /// </summary>
        public List<IVideoFileConversion> Conversions
        {
            get
            {
                return this.m_lstConversions;
            }
        }

        public bool IsDestinationFolderAvailable
        {
            get
            {
                return (bool)this.GetValue(IsDestinationFolderAvailableProperty);
            }
            set
            {
                this.SetValue(IsDestinationFolderAvailableProperty, value);
            }
        }

        public string Destination
        {
            get
            {
                return (string)this.GetValue(DestinationProperty);
            }
            set
            {
                this.SetValue(DestinationProperty, value);
            }
        }

        #endregion

        #region Constructor

        public VideoConversionSettingsDialog()
        {
            InitializeComponent();
        }
        #endregion

        #region Events

        /// <summary>
        /// Both steps read Destination as it stands at click time; a true DialogResult tells the
        /// caller to go ahead with the conversions.
        /// </summary>
        private void OnButtonOkClicked(object sender, RoutedEventArgs e)
        {
            SaveUserSetting();
            UpdateConversionSettings();
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// The browser opens at the current Destination, and a confirmed choice goes through the
        /// Destination setter, which runs the change callback and the existence check.
        /// </summary>
        private void OnButtonSelectFolderClicked(object sender, RoutedEventArgs e)
        {
            var folderChooser = new FolderBrowserDialog();

            // Allow the user to create a new directory
            folderChooser.ShowNewFolderButton = true;
            folderChooser.SelectedPath = Destination;

            System.Windows.Forms.DialogResult dialogResult = folderChooser.ShowDialog();

            if (dialogResult == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    this.Destination = folderChooser.SelectedPath;
                }
                catch
                {
                    var msg = TLanguage.GetString(3712);
                    var title = TLanguage.GetString(25);
                    // Any exception from the assignment is swallowed after a localized warning,
                    // and Destination keeps its previous value.
                    EmoMessageBox.Show(msg, string.Empty, title, EmoMessageBoxImage.Exclamation);
                }
            }
        }

        /// <summary>
        /// Static callback registered in the property metadata; it forwards to the instance and
        /// ignores any other object type.
        /// </summary>
        private static void OnDestinationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var videoConversionSettingsDialog = d as VideoConversionSettingsDialog;

            if (videoConversionSettingsDialog != null)
                videoConversionSettingsDialog.OnDestinationChanged();
        }

        private void OnDestinationChanged()
        {
            // Directory.Exists returns false for an empty, null or missing path, so an unset
            // folder or a path such as D:\Exports that has not been created yet both clear the
            // flag.
            IsDestinationFolderAvailable = Directory.Exists(Destination);
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// The base Initialize runs first so that base.Workspace is set before LoadUserSetting
        /// reads the options; a null service leaves m_settingsCtl null and the dialog handles only
        /// the folder.
        /// </summary>
        public void Initialize(IWorkspace workspace, IVideoConversionService videoConversionService, IList<IVideoFileConversion> lstConversions)
        {
            this.Initialize(workspace);

            if (videoConversionService != null)
            {
                m_settingsCtl = videoConversionService.GetConversionSettingsCtl();

                // The control gets the same workspace before it is placed in the content host, and
                // LoadUserSetting later fills it from saved settings.
                m_settingsCtl.Initialize(workspace);

                this.m_contentFormatOptions.Content = m_settingsCtl;
            } 

            this.m_lstConversions = new List<IVideoFileConversion>(lstConversions);

            LoadUserSetting();
        }
        #endregion 

        #region Private Methods

        /// <summary>
        /// An Export options extension that is missing leaves Destination unchanged; a stored
        /// folder value goes through the Destination setter and so updates the availability flag.
        /// </summary>
        private void LoadUserSetting()
        {
            IOptionsExtension options = base.Workspace.Options["Export"];

            if (options != null)
            {
                this.Destination = (string)options["VideoExportFolder"];
            }

            if (m_settingsCtl != null)
                m_settingsCtl.LoadSettings();
        }

        /// <summary>
        /// Writes back the same option key that LoadUserSetting reads, so the folder chosen now
        /// becomes the default the next time the dialog opens.
        /// </summary>
        private void SaveUserSetting()
        {
            IOptionsExtension options = base.Workspace.Options["Export"];

            if (options != null)
            {
                options["VideoExportFolder"] = this.Destination;
            }

            if (m_settingsCtl != null)
                m_settingsCtl.SaveSettings();
        }
        /// <summary>
        /// The control's settings are cloned once, and that single clone is assigned to every
        /// waiting conversion, so they share one options object that later edits in the control
        /// cannot change. Conversions in any other state keep their options and destination.
        /// Without a settings control, ConversionOptions is left as it is but Destination is still
        /// set.
        /// </summary>
        private void UpdateConversionSettings()
        {
            IVideoConversionOptions options = m_settingsCtl != null ? (IVideoConversionOptions) m_settingsCtl.Settings.Clone() : null;

            foreach (var conversion in this.m_lstConversions)
            {
                if (conversion.State == Lantedor.Synergis.Common.Interfaces.Services.VideoConversionState.WaitingForDestination)
                {
                    if (options != null)
                        conversion.ConversionOptions = options;
                    conversion.Destination = this.Destination;
                }
            }
        }
        #endregion
    }
}
