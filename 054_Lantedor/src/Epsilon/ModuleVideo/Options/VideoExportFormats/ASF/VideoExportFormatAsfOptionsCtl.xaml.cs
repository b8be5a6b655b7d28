using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Media.Conversion.Asf;
using Lantedor.Synergis.Common.Interfaces.Export;
using Lantedor.VideoSurveillance.Interfaces.Export;
using Lantedor.Workspace.Options;

namespace Lantedor.Epsilon.ModuleVideo.Options.VideoExportFormats.ASF
{
    /// <summary>
    /// This class contains the ASF options settings.
    /// </summary>
    public partial class VideoExportFormatAsfOptionsCtl : IVideoExportFormatOptionsCtl
    {
        // ReSharper disable once InconsistentNaming
        public static readonly DependencyProperty HasFoundAtLeastOneProfileProperty = DependencyProperty.Register("HasFoundAtLeastOneProfile", typeof(bool), typeof(VideoExportFormatAsfOptionsCtl));
        /// <summary>
        /// Profiles are fetched once, on first use of the type, and shared by every instance.
        /// Profiles that appear later are not listed.
        /// </summary>
        private static readonly List<AsfProfile> s_asfConverterProfiles = new List<AsfProfile>(Services.VideoConversionService.GetAsfProfiles());

        /// <summary>
        /// Gets the value of the AreOptionsValid property.
        /// </summary>
        public bool AreOptionsValid
        {
            get
            {
                // Only an empty profile list makes these options invalid, since ValidateSettings
                // always returns true.
                return HasFoundAtLeastOneProfile;
            }
        }

        /// <summary>
        /// Gets the options object representing the user settings.
        /// </summary>
        /// <value>
        /// The current object containing the user settings.
        /// </value>
        public IVideoExportFormatOptions FormatOptions { get { return VideoExportOptions; } }

        /// <summary>
        /// Gets or sets the property to know if we have found at least one valid ASF conversion profile.
        /// </summary>
        public bool HasFoundAtLeastOneProfile
        {
            get
            {
                return (bool)GetValue(HasFoundAtLeastOneProfileProperty);
            }

            set
            {
                SetValue(HasFoundAtLeastOneProfileProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the container for the options settings.
        /// </summary>
        public IDependencyPropertyContainer PropertiesContainer { get; set; }

        /// <summary>
        /// Gets the default options.
        /// </summary>
        public VideoExportFormatAsfOptions VideoExportOptions { get; private set; }

        /// <summary>
        /// Occurs when the user change a setting.
        /// </summary>
        public event EventHandler<ModifiedEventsArgs> Modified;

        /// <summary>
        /// Initializes a new instance of the <see cref="VideoExportFormatAsfOptionsCtl"/> class.
        /// </summary>
        public VideoExportFormatAsfOptionsCtl()
        {
            VideoExportOptions = new VideoExportFormatAsfOptions();

            InitializeComponent();

            m_comboProfiles.ItemsSource = s_asfConverterProfiles;
            // Count is read after ItemsSource is set, so it reflects the fetched profile list.
            HasFoundAtLeastOneProfile = m_comboProfiles.Items.Count > 0;

            // Selecting the first item raises SelectionChanged. That fires Modified and copies the
            // first profile's GUID into the options during construction.
            m_comboProfiles.SelectedIndex = 0;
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

        private void OnProfileSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Modified fires before Profile is updated, so handlers still see the previous
            // profile.
            FireModified();

            // The type test also skips a null selection when the selection is cleared.
            if (m_comboProfiles.SelectedItem is AsfProfile)
            {
                VideoExportOptions.Profile = ((AsfProfile)m_comboProfiles.SelectedItem).Profile;
            }
        }

        /// <summary>
        /// Load the options from the settings.
        /// </summary>
        public void LoadUserSetting()
        {
            if (PropertiesContainer == null)
                return;

            // The stored GUID is kept even when no listed profile matches. In that case the combo
            // keeps its previous selection.
            VideoExportOptions.Profile = (Guid)PropertiesContainer["AsfDefaultProfile"];

            foreach (var prof in m_comboProfiles.Items)
            {
                // Items come from s_asfConverterProfiles, so each one is an AsfProfile.
                var currProf = (AsfProfile)prof;
                if (currProf.Profile == VideoExportOptions.Profile)
                {
                    m_comboProfiles.SelectedItem = prof;
                    break;
                }
            }

            VideoExportOptions.ExportAudio = (bool)PropertiesContainer["AsfExportAudio"];
            VideoExportOptions.DisplayDateTime = (bool)PropertiesContainer["AsfDisplayDateTime"];
            VideoExportOptions.DeleteIntermediaryFiles = (bool)PropertiesContainer["AsfDeleteIntermediaryFiles"];
        }

        /// <summary>
        /// Load the options from the settings.
        /// </summary>
        /// <param name="workspace">The application workspace</param>
        public void LoadUserSetting(IWorkspace workspace)
        {
            // The vault options are looked up by key and read through
            // IDependencyPropertyContainer. Each value must be present with the cast type.
            IOptionsExtension optionsExtension = ((Lantedor.Workspace.IWorkspace)workspace).Options["Vault"];

            if (optionsExtension != null)
            {
                VideoExportOptions.ExportAudio = (bool)((IDependencyPropertyContainer)optionsExtension)["AsfExportAudio"];
                VideoExportOptions.DisplayDateTime = (bool)((IDependencyPropertyContainer)optionsExtension)["AsfDisplayDateTime"];
                VideoExportOptions.DeleteIntermediaryFiles = (bool)((IDependencyPropertyContainer)optionsExtension)["AsfDeleteIntermediaryFiles"];

                var profileGuidValue = (Guid)((IDependencyPropertyContainer)optionsExtension)["AsfDefaultProfile"];
                // Guid.Empty means no saved profile. The combo's current selection is then kept
                // and its GUID copied into the options.
                if (profileGuidValue != Guid.Empty)
                {
                    VideoExportOptions.Profile = profileGuidValue;

                    // If several profiles share the GUID, the last one stays selected.
                    foreach (var profGuid in m_comboProfiles.Items.Cast<AsfProfile>().Where(profGuid => profGuid.Profile == profileGuidValue))
                    {
                        m_comboProfiles.SelectedItem = profGuid;
                    }
                }
                else if (m_comboProfiles.SelectedValue != null)
                {
                    var defaultProfFile = (AsfProfile)m_comboProfiles.SelectedValue;
                    VideoExportOptions.Profile = defaultProfFile.Profile;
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

            PropertiesContainer["AsfDefaultProfile"] = VideoExportOptions.Profile;
            PropertiesContainer["AsfExportAudio"] = VideoExportOptions.ExportAudio;
            PropertiesContainer["AsfDisplayDateTime"] = VideoExportOptions.DisplayDateTime;
            PropertiesContainer["AsfDeleteIntermediaryFiles"] = VideoExportOptions.DeleteIntermediaryFiles;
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
            return true; // nothing to validate
        }

        private void FireModified()
        {
            if (Modified != null)
                Modified(this, new ModifiedEventsArgs());
        }
    }
}
