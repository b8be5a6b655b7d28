using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Resources;
using Lantedor.Security.Cryptography;
using Lantedor.Synergis.Common.Interfaces.Export;
using Lantedor.VideoSurveillance.Interfaces.Export;
using Lantedor.Windows.Controls;
using Lantedor.Workspace.Options;

namespace Lantedor.Epsilon.ModuleVideo.Options.VideoExportFormats.G64
{
    /// <summary>
    /// This class represent the .g64/.g64x user control.
    /// </summary>
    public partial class VideoExportFormatG64OptionsCtl : IVideoExportFormatOptionsCtl
    {
        // ReSharper disable InconsistentNaming
        public static readonly DependencyProperty DisplayPasswordProperty = DependencyProperty.Register("DisplayPassword", typeof(bool), typeof(VideoExportFormatG64OptionsCtl), new PropertyMetadata(false));
        public static readonly DependencyProperty IsEncryptionKeyValidProperty = DependencyProperty.Register("IsEncryptionKeyValid", typeof(bool), typeof(VideoExportFormatG64OptionsCtl), new PropertyMetadata(false));
        // ReSharper restore InconsistentNaming

        /// <summary>
        /// Default encryption key for G64 and G64x files
        /// </summary>
        public const string EncryptionKey = @"RSA_KEY_XML_PLACEHOLDER";
        /// <summary>
        /// Any key whose length differs from this marks IsEncryptionKeyValid false. For example, 15
        /// or 17 characters both fail, and so does an empty key.
        /// </summary>
        private const int EncryptionKeyRequiredLength = 16;
        private readonly bool m_g64xOptions;

        /// <summary>
        /// Gets the value of the AreOptionsValid property.
        /// </summary>
        public bool AreOptionsValid
        {
            get
            {
                // Reading this property runs ValidateSettings, which can show a warning box to the
                // user.
                return ValidateSettings();
            }
        }

        /// <summary>
        /// Gets or sets whether to display the password
        /// </summary>
        public bool DisplayPassword
        {
            get { return (bool)GetValue(DisplayPasswordProperty); }
            set { SetValue(DisplayPasswordProperty, value); }
        }

        /// <summary>
        /// Gets the options object representing the user settings.
        /// </summary>
        /// <value>
        /// The current object containing the user settings.
        /// </value>
        public IVideoExportFormatOptions FormatOptions
        {
            get { return VideoExportOptions; }
        }

        /// <summary>
        /// Gets or sets whether the encryptiong key is valid or not
        /// </summary>
        public bool IsEncryptionKeyValid
        {
            get { return (bool)GetValue(IsEncryptionKeyValidProperty); }
            set { SetValue(IsEncryptionKeyValidProperty, value); }
        }

        /// <summary>
        /// Gets the maximum encryption key length
        /// </summary>
        public int MaxPasswordLength
        {
            get { return EncryptionKeyRequiredLength; }
        }

        /// <summary>
        /// Gets or sets the container for the options settings.
        /// </summary>
        public IDependencyPropertyContainer PropertiesContainer { get; set; }

        /// <summary>
        /// Gets the default options.
        /// </summary>
        public VideoExportFormatG64Options VideoExportOptions { get; private set; }

        /// <summary>
        /// Occurs when the user change a setting.
        /// </summary>
        public event EventHandler<ModifiedEventsArgs> Modified;

        /// <summary>
        /// Initializes a new instance of the <see cref="VideoExportFormatG64OptionsCtl"/> class.
        /// </summary>
        /// <param name="g64xOptions">True to encrypt g64x files</param>
        public VideoExportFormatG64OptionsCtl(bool g64xOptions)
        {
            m_g64xOptions = g64xOptions;

            // A g64x control gets the derived G64x options type. The property is typed as the base
            // class, so both formats share the code below.
            VideoExportOptions = m_g64xOptions ? new G64x.VideoExportFormatG64xOptions() : new VideoExportFormatG64Options();
            // The handler reads m_txtPassword and m_encryptionKeyPasswordBox, which exist only
            // after InitializeComponent, so the key must not change before that call.
            VideoExportOptions.EncryptionKeyChanged += OnOptionsEncryptionKeyChanged;

            InitializeComponent();
            // Every show or hide resets DisplayPassword, so the key is masked again when the panel
            // reappears.
            IsVisibleChanged += OnIsVisibleChanged;
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            VideoExportOptions = null;
        }

        private void OnCheckToggle(object sender, EventArgs eventArgs)
        {
            FireModified();
        }

        private void OnEncryptionKeyPasswordChanged(object sender, RoutedEventArgs e)
        {
            VideoExportOptions.EncryptionKey = m_encryptionKeyPasswordBox.Password;
            // Length counts UTF-16 characters, not bytes.
            IsEncryptionKeyValid = VideoExportOptions.EncryptionKey.Length == EncryptionKeyRequiredLength;

            FireModified();
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DisplayPassword = false;
        }

        private void OnOptionsEncryptionKeyChanged(object sender, EventArgs e)
        {
            // Each value is compared before it is written. Assigning Password raises
            // PasswordChanged, which stores the key in the options and fires Modified, so
            // unchanged values are skipped.
            if (!m_txtPassword.Text.Equals(VideoExportOptions.EncryptionKey))
            {
                m_txtPassword.Text = VideoExportOptions.EncryptionKey;
            }

            if (!m_encryptionKeyPasswordBox.Password.Equals(VideoExportOptions.EncryptionKey))
            {
                m_encryptionKeyPasswordBox.Password = VideoExportOptions.EncryptionKey;
            }

            // Validity is recomputed here because the key can change from code, not only from
            // typing.
            IsEncryptionKeyValid = VideoExportOptions.EncryptionKey.Length == EncryptionKeyRequiredLength;
        }

        /// <summary>
        /// Load the options from the settings.
        /// </summary>
        public void LoadUserSetting()
        {
            // Without a container nothing is loaded and the current values stay.
            if (PropertiesContainer == null)
                return;

            // G64 and G64X keep their flag and key under separate names. The stored key is
            // encrypted, and LoadEncryptionKey decrypts it.
            if (m_g64xOptions)
            {
                VideoExportOptions.EncryptFiles = (bool)PropertiesContainer["G64XEncryptFiles"];
                VideoExportOptions.DeleteIntermediaryFiles = (bool)PropertiesContainer["G64XDeleteIntermediaryFiles"];
                string encryptionKey = (string)PropertiesContainer["G64XEncryptionKey"];
                LoadEncryptionKey(encryptionKey);
            }
            else
            {
                VideoExportOptions.EncryptFiles = (bool)PropertiesContainer["G64EncryptFiles"];
                VideoExportOptions.DeleteIntermediaryFiles = (bool)PropertiesContainer["G64DeleteIntermediaryFiles"];
                string encryptionKey = (string)PropertiesContainer["G64EncryptionKey"];
                LoadEncryptionKey(encryptionKey);
            }


        }

        /// <summary>
        /// Load the options from the settings.
        /// </summary>
        /// <param name="workspace">The application workspace</param>
        public void LoadUserSetting(IWorkspace workspace)
        {
            // A workspace that is not a Lantedor.Workspace.IWorkspace throws InvalidCastException
            // here.
            VaultOptionsExtension optionsExtensionVault = ((Lantedor.Workspace.IWorkspace)workspace).Options.Get<VaultOptionsExtension>();

            // With no vault options, the current values are left unchanged.
            if (optionsExtensionVault != null)
            {
                if (m_g64xOptions)
                {
                    VideoExportOptions.EncryptFiles = optionsExtensionVault.G64XEncryptFiles;
                    VideoExportOptions.DeleteIntermediaryFiles = optionsExtensionVault.G64XDeleteIntermediaryFiles;
                    LoadEncryptionKey(optionsExtensionVault.G64XEncryptionKey);
                }
                else
                {
                    VideoExportOptions.EncryptFiles = optionsExtensionVault.G64EncryptFiles;
                    VideoExportOptions.DeleteIntermediaryFiles = optionsExtensionVault.G64DeleteIntermediaryFiles;
                    LoadEncryptionKey(optionsExtensionVault.G64EncryptionKey);
                }
            }
        }
        
        /// <summary>
        /// Save the options in the settings.
        /// </summary>
        public void SaveUserSetting()
        {
            if (PropertiesContainer == null)
                return;

            if (m_g64xOptions)
            {
                PropertiesContainer["G64XEncryptFiles"] = VideoExportOptions.EncryptFiles;
                // The key is encrypted with the EncryptionKey constant. LoadEncryptionKey decrypts
                // with the same constant, so both must stay in step.
                PropertiesContainer["G64XEncryptionKey"] = TRSAEncryption.Encrypt(VideoExportOptions.EncryptionKey, EncryptionKey);
                PropertiesContainer["G64XDeleteIntermediaryFiles"] = VideoExportOptions.DeleteIntermediaryFiles;
            }
            else
            {
                PropertiesContainer["G64EncryptFiles"] = VideoExportOptions.EncryptFiles;
                PropertiesContainer["G64EncryptionKey"] = TRSAEncryption.Encrypt(VideoExportOptions.EncryptionKey, EncryptionKey);
                PropertiesContainer["G64DeleteIntermediaryFiles"] = VideoExportOptions.DeleteIntermediaryFiles;
            }
        }

        /// <summary>
        /// Save the options in the settings.
        /// </summary>
        /// <param name="workspace">The application workspace</param>
        public void SaveUserSetting(IWorkspace workspace)
        {
        }

        /// <summary>
        /// Validate the options values.
        /// </summary>
        /// <returns>
        /// <c>TRUE</c> if the current options are valid, otherwise <c>FALSE</c>.
        /// </returns>
        public bool ValidateSettings()
        {
            // An invalid key blocks only when encryption is on. With EncryptFiles off, any key
            // passes, including an empty one.
            if (!IsEncryptionKeyValid && VideoExportOptions.EncryptFiles)
            {
                EmoMessageBox.Show(TLanguage.GetString(9508), string.Empty, TLanguage.GetString(2322), EmoMessageBoxImage.Warning);
                return false;
            }

            return true;
        }

        private void FireModified()
        {
            // Modified is null when nothing is subscribed.
            if (Modified != null)
                Modified(this, new ModifiedEventsArgs());
        }

        private void LoadEncryptionKey(string undecypheredEncryptionKey)
        {
            // The decrypted text becomes the plain key, and its length decides validity. Assigning
            // Password can raise PasswordChanged, which also fires Modified while loading.
            VideoExportOptions.EncryptionKey = TRSAEncryption.Decrypt(undecypheredEncryptionKey, EncryptionKey);
            m_encryptionKeyPasswordBox.Password = VideoExportOptions.EncryptionKey;
            IsEncryptionKeyValid = VideoExportOptions.EncryptionKey.Length == EncryptionKeyRequiredLength;
        }
    }
}
