namespace Lantedor.VideoSurveillance.Module.Encryption
{
    using System;
    using System.IO;
    using System.Windows;

    using Lantedor.Epsilon.Common.Interfaces.Workspace;

    using Lantedor.Platform.Windows.Controls;

    using Lantedor.Sentinel.Resources;

    using System.Collections.Generic;

    /// <summary>
    /// Encryption settings dialog that lets user pick an encryption key as well as the destination folder where to export the encrypted document
    /// </summary>
    public partial class VideoEncryptionSettingsDlg : WorkspaceWindow
    {
        #region Static Members

        // The encryption key must be exactly 16 characters long
        private const int EncryptionKeyRequiredLenght = 16;

        public static readonly DependencyProperty ActionTextProperty = DependencyProperty.Register("ActionText",
            typeof(string),
            typeof(VideoEncryptionSettingsDlg),
            new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty DestinationFolderProperty = DependencyProperty.Register("DestinationFolder",
            typeof(string),
            typeof(VideoEncryptionSettingsDlg),
            new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty IsEncryptionKeyValidProperty = DependencyProperty.Register("IsEncryptionKeyValid",
            typeof(bool),
            typeof(VideoEncryptionSettingsDlg),
            new PropertyMetadata(false));

        #endregion

        #region Properties

        /// <summary>
        /// Gets the user defined name of the action (used to show a pertinent message on Action button)
        /// e.g. "Lock" or "Unlock"
        /// </summary>
        public string ActionText
        {
            get => (string)GetValue(ActionTextProperty);

            set => SetValue(ActionTextProperty, value);
        }

        /// <summary>
        /// Gets the destination of the encrypted document
        /// </summary>
        public string DestinationFolder
        {
            get => (string)GetValue(DestinationFolderProperty);

            set => SetValue(DestinationFolderProperty, value);
        }

        /// <summary>
        /// Gets the encryption key
        /// </summary>
        public string EncryptionKey => m_pwbEncryptionKey.Password;

        /// <summary>
        /// Gets whether the encryption key is valid or not. 
        /// This is used to trigger a validation on external demand
        /// </summary>
        public bool IsEncryptionKeyValid
        {
            get => (bool)GetValue(IsEncryptionKeyValidProperty);

            set => SetValue(IsEncryptionKeyValidProperty, value);
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="VideoEncryptionSettingsDlg"/> class.
        /// </summary>
        public VideoEncryptionSettingsDlg()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        private void OnButtonActionClicked(object sender, RoutedEventArgs e)
        {
            // Re-run the key check here because KeyUp does not fire when the key is pasted or
            // changed without a key release, so the flag could be stale when the button is
            // pressed.
            OnEncryptionKeyChanged(this, null);

            // With an invalid key the dialog stays open and DialogResult is left unset, so the
            // caller sees no result until a 16-character key is given or the dialog is cancelled.
            if (IsEncryptionKeyValid)
            {
                DialogResult = true;
                Close();
            }
        }

        private void OnButtonCancelClicked(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Pressing Cancel in the folder dialog keeps the previous destination unchanged.
        /// </summary>
        private void OnButtonSelectFolderClick(object sender, RoutedEventArgs e)
        {
            // Show a browser folder dialog and let user choose the encrypted document's destination
            using (var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                folderBrowserDialog.ShowNewFolderButton = true;

                // Set the initial folder to be displayed
                folderBrowserDialog.SelectedPath = DestinationFolder;

                if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    DestinationFolder = folderBrowserDialog.SelectedPath;
                }
            }
        }

        private void OnDialogLoaded(object sender, RoutedEventArgs e)
        {
            // Putting focus in the key box on load lets the user type the key straight away.
            m_pwbEncryptionKey.Focus();
        }

        private void OnEncryptionKeyChanged(object sender, RoutedEventArgs e)
        {
            // Counts characters, not bytes: a 16-character key with non-ASCII characters still
            // passes. An empty box gives false.
            IsEncryptionKeyValid = m_pwbEncryptionKey.Password.Length == EncryptionKeyRequiredLenght;
        }

        public void Initialize(IWorkspace workspace, IList<string> filePaths)
        {
            Initialize(workspace);

            // Only the first path decides the folder and the title, so filePaths must hold at
            // least one entry; an empty list throws. Path.GetDirectoryName returns null for a root
            // path, leaving the folder box empty.
            DestinationFolder = Path.GetDirectoryName(filePaths[0]);
            // The comparison is case sensitive, so ".GEK" takes the else branch. A ".gek" file
            // selects the other title and action text from the non-".gek" case.
            if (Path.GetExtension(filePaths[0]) == ".gek")
            {
                Title = TLanguage.GetString(7378);
                ActionText = TLanguage.GetString(7377);
            }
            else
            {
                Title = TLanguage.GetString(7499);
                ActionText = TLanguage.GetString(7511);
            }
        }
        #endregion 
    }
}
