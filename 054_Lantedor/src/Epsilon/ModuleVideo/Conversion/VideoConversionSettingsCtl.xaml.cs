using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleVideo.Services;
using Lantedor.Media.Conversion.Asf;
using Lantedor.Synergis.Common.Interfaces.Convert;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Workspace;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;
using Lantedor.Workspace.Options;

namespace Lantedor.Epsilon.ModuleVideo.Conversion
{
    /// <summary>
    /// Interaction logic for VideoConversionSetting.xaml
    /// </summary>
    public partial class VideoConversionSettingsCtl : UserControl, IVideoConversionSettingsCtl
    {
        /// <summary>
        /// The change callback is not raised for the default value, so the constructor copies
        /// the default Profile into the options.
        /// </summary>
        public static readonly DependencyProperty SelectedProfileProperty =
            DependencyProperty.Register("SelectedProfile", typeof(AsfProfile), typeof(VideoConversionSettingsCtl),
                new PropertyMetadata(AsfProfile.DefaultProfile, OnPropertySelectedProfileChanged));

        /// <summary>
        /// The key is private, so only this class can set SupportsAudio. Bindings can only read it.
        /// </summary>
        private static readonly DependencyPropertyKey SupportsAudioPropertyKey =
            DependencyProperty.RegisterReadOnly("SupportsAudio", typeof(bool), typeof(VideoConversionSettingsCtl),
                new PropertyMetadata(true));

        // Contains the information about the available profiles included in the SDK.
        private static readonly List<AsfProfile> s_asfConverterProfiles =
            new List<AsfProfile>(VideoConversionService.GetAsfProfiles());

        /// <summary>
        /// This one instance lives as long as the control. The XAML check boxes bind to it through
        /// Settings.
        /// </summary>
        private readonly VideoConversionOptions m_videoConversionOptions = new VideoConversionOptions();

        #region Properties

        /// <summary>
        /// Gets or sets the selected profile.
        /// </summary>
        public AsfProfile SelectedProfile
        {
            get { return (AsfProfile)GetValue(SelectedProfileProperty); }
            set { SetValue(SelectedProfileProperty, value); }
        }

        /// <summary>
        /// Gets the selected conversion options.
        /// </summary>
        public IVideoConversionOptions Settings
        {
            get { return m_videoConversionOptions; }
        }

        /// <summary>
        /// Indicates if the audio conversion is supported.
        /// </summary>
        public bool SupportsAudio
        {
            get { return (bool)GetValue(SupportsAudioPropertyKey.DependencyProperty); }
            private set { SetValue(SupportsAudioPropertyKey, value); }
        }

        public IWorkspace Workspace { get; private set; }
        #endregion Properties

        #region Life cycle

        /// <summary>
        /// Constructor.
        /// </summary>
        public VideoConversionSettingsCtl()
        {
            SupportsAudio = !FeatureAvailabilityManager.IsSecurityCenterCompact;
            InitializeComponent();
            OnSelectedProfileChanged();
        }


        #endregion Life cycle

        #region Methods

        static void OnPropertySelectedProfileChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VideoConversionSettingsCtl sender = d as VideoConversionSettingsCtl;
            if (sender != null)
            {
                sender.OnSelectedProfileChanged();
            }
        }

        private void OnSelectedProfileChanged()
        {
            // SelectedProfile must not be null here, because its Profile is read directly.
            m_videoConversionOptions.Profile = SelectedProfile.Profile;
        }


        /// <summary>
        /// Initialize the user control.
        /// </summary>
        /// <param name="workspace">Workspace.</param>
        public void Initialize(IWorkspace workspace)
        {
            // Must run before LoadSettings or SaveSettings, which both read Workspace.Options.
            Workspace = workspace;

            m_comboProfiles.ItemsSource = s_asfConverterProfiles;
        }

        /// <summary>
        /// Load the current user settings.
        /// </summary>
        public void LoadSettings()
        {
            LoadUserSetting();
        }

        /// <summary>
        /// Save the user settings.
        /// </summary>
        public void SaveSettings()
        {
            SaveUserSetting();
        }

        /// <summary>
        /// Load the user preferences from the user.xml.
        /// </summary>
        private void LoadUserSetting()
        {
            IOptionsExtension optionsExtension = Workspace.Options["Export"];
            if (optionsExtension != null)
            {
                var defaultProfile = (Guid)optionsExtension["DefaultProfile"];
                if (defaultProfile != Guid.Empty)
                {
                    // There is no break, so if several profiles share the Guid the last one wins.
                    // If none matches, SelectedProfile keeps its current value.
                    foreach (AsfProfile asfProfile in s_asfConverterProfiles)
                    {
                        if (asfProfile.Profile == defaultProfile)
                        {
                            SelectedProfile = asfProfile;
                        }
                    }
                }
                else
                {
                    // FirstOrDefault yields null when the profile list is empty.
                    SelectedProfile = s_asfConverterProfiles.FirstOrDefault();
                }

                // ExportAudio is loaded even when SupportsAudio is false. The disabled check box
                // still shows the stored value.
                m_videoConversionOptions.ExportAudio = (bool)optionsExtension["ExportAudio"];
                m_videoConversionOptions.DisplayDateTime = (bool)optionsExtension["DisplayDateAndTimeOnVideo"];
            }
        }

        /// <summary>
        /// Save the user preferences "latest settings" to the user.xml.
        /// </summary>
        private void SaveUserSetting()
        {
            IOptionsExtension optionsExtension = Workspace.Options["Export"];
            if (optionsExtension != null)
            {
                optionsExtension["ExportAudio"] = m_videoConversionOptions.ExportAudio;
                optionsExtension["DisplayDateAndTimeOnVideo"] = m_videoConversionOptions.DisplayDateTime;
                // An empty profile Guid leaves the previously saved DefaultProfile in place.
                if (SelectedProfile.Profile != Guid.Empty)
                {
                    // Save the last profile used.
                    optionsExtension["DefaultProfile"] = SelectedProfile.Profile;
                }
            }
        }
        #endregion Methods
    }
}
