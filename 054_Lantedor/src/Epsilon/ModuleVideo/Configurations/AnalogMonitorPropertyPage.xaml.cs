/*
 * A configuration sub-page lets the user pick a microphone and a speaker for an analog monitor
 * through two combo entity browsers, and passes each pick to the presenter. Initialize stores the
 * typed presenter and sets up both browsers to list folders and role entities of the matching
 * subtype. The Fill methods then narrow a browser to one archiver role and select a given entity.
 * A shared refresh flag mutes the selection handlers during setup and refill, so only user changes
 * reach the presenter.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Epsilon.ModuleVideo.Configurations
{
    /// <summary>
    /// Interaction for AnalogMonitorPropertyPage.xaml
    /// </summary>
    public partial class AnalogMonitorPropertyPage : ConfigurationSubPageView
    {
        private AnalogMonitorPropertyPagePresenter m_presenter;

        /// <summary>
        /// Set while browsers are set up or refilled; each place that sets it resets it in a
        /// finally block, so an exception cannot leave the selection handlers muted.
        /// </summary>
        private bool m_isResfreshing;

        /// <summary>
        /// Constructor
        /// </summary>
        public AnalogMonitorPropertyPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing">Dispose resources</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Browsers are released only when disposing is true, and set to null so a repeated
            // Dispose call skips them.
            if (disposing)
            {
                if (m_microphoneComboBrowser != null)
                {
                    m_microphoneComboBrowser.Dispose();
                    m_microphoneComboBrowser = null;
                }
                if (m_speakerComboBrowser != null)
                {
                    m_speakerComboBrowser.Dispose();
                    m_speakerComboBrowser = null;
                }
            }
        }

        //--------------------------------------------------------------
        // Public Methods
        //--------------------------------------------------------------

        /// <summary>
        /// Fills the microphone entity browser.
        /// </summary>
        /// <param name="microphone">The microphone.</param>
        /// <param name="archiverFilter"></param>
        public void FillMicrophoneComboEntityBrowser(Guid microphone, Guid archiverFilter)
        {
            FillComboEntityBrowser(m_microphoneComboBrowser, microphone, archiverFilter);
        }

        /// <summary>
        /// Fills the speaker entity browser.
        /// </summary>
        /// <param name="speaker">The speaker.</param>
        /// <param name="archiverFilter"></param>
        public void FillSpeakerComboEntityBrowser(Guid speaker, Guid archiverFilter)
        {
            FillComboEntityBrowser(m_speakerComboBrowser, speaker, archiverFilter);
        }

        //--------------------------------------------------------------
        // Protected Methods
        //--------------------------------------------------------------

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            // The cast throws if Presenter is of another type; the selection handlers rely on this
            // field being set here.
            m_presenter = (AnalogMonitorPropertyPagePresenter)Presenter;

            try
            {
                m_isResfreshing = true;
                InitializeSpeakerComboBrowser();
                InitializeMicrophoneComboBrowser();
            }
            finally
            {
                m_isResfreshing = false;
            }
        }

        //--------------------------------------------------------------
        // Private Methods
        //--------------------------------------------------------------

        private void FillComboEntityBrowser(ComboEntityBrowser comboEntityBrowser, Guid entity, Guid archiverFilter)
        {
            try
            {
                m_isResfreshing = true;
                // Run this after the initialization to update the filtering.
                if (comboEntityBrowser.Provider is EntityBrowserRoleView viewProvider)
                {
                    // Clearing first makes each call replace the previous filter; when
                    // archiverFilter is Guid.Empty the list is left empty.
                    viewProvider.SpecificRoles.Clear();
                    if (archiverFilter != Guid.Empty)
                    {
                        viewProvider.SpecificRoles.Add(archiverFilter);
                    }
                }
                // Runs while the flag is set, so the selection this refresh produces is not
                // written back to the presenter.
                comboEntityBrowser.Refresh(entity);
            }
            finally
            {
                m_isResfreshing = false;
            }
        }

        private void InitializeMicrophoneComboBrowser()
        {
            m_microphoneComboBrowser.Initialize(Workspace);
            ((ICollection<EntityType>)m_microphoneComboBrowser.EntityTypes).Remove(EntityType.MessageBoard);
            m_microphoneComboBrowser.SelectableEntityTypes.Clear();
            // Only roles can be selected; folders are added with an empty subtype array, and roles
            // are limited to the microphone subtype.
            m_microphoneComboBrowser.SelectableEntityTypes.Add(EntityType.Role);
            m_microphoneComboBrowser.EntityTypes.Add(EntityType.Folder, new byte[0]);
            m_microphoneComboBrowser.EntityTypes.Add(EntityType.Role, new[] { (byte)EntitySubType.Microphone });
            // When Provider is null, no archiver role type is added.
            m_microphoneComboBrowser.Provider?.RoleTypes.Add(RoleGuids.Archiver);
        }

        private void InitializeSpeakerComboBrowser()
        {
            // Same setup as the microphone browser, except that roles are limited to the speaker
            // subtype.
            m_speakerComboBrowser.Initialize(Workspace);
            ((ICollection<EntityType>)m_speakerComboBrowser.EntityTypes).Remove(EntityType.MessageBoard);
            m_speakerComboBrowser.SelectableEntityTypes.Clear();
            m_speakerComboBrowser.SelectableEntityTypes.Add(EntityType.Role);
            m_speakerComboBrowser.EntityTypes.Add(EntityType.Folder, new byte[0]); ;
            m_speakerComboBrowser.EntityTypes.Add(EntityType.Role, new[] { (byte)EntitySubType.Speaker });
            m_speakerComboBrowser.Provider?.RoleTypes.Add(RoleGuids.Archiver);
        }

        private void OnMicrophoneSelectionChanged(object sender, EventArgs e)
        {
            // Ignores selection changes raised by Initialize or FillComboEntityBrowser, which set
            // the flag.
            if (m_isResfreshing)
            {
                return;
            }

            // Pushes the user's choice to the presenter, which holds the configured microphone.
            m_presenter.Microphone = m_microphoneComboBrowser.SelectedEntity;
        }

        private void OnSpeakerSelectionChanged(object sender, EventArgs e)
        {
            // Same guard as the microphone handler, for the speaker browser.
            if (m_isResfreshing)
            {
                return;
            }

            // Pushes the user's choice to the presenter, which holds the configured speaker.
            m_presenter.Speaker = m_speakerComboBrowser.SelectedEntity;
        }
    }
}
