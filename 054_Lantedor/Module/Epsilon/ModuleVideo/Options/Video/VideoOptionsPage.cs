// Written from its callers in 054 (the video options extension's page; its view is not in the checkout: this plainest
// form shows nothing, so nothing in it is changed, invalid, saved or cancelled).
using System;
using System.Windows;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Workspace.Options;

namespace Lantedor.Epsilon.ModuleVideo.Options.Video
{
    public class VideoOptionsPage : System.Windows.Controls.UserControl, IOptionsPage
    {
        private readonly IDependencyPropertyContainer m_container;
        private readonly Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace m_workspace;

        public VideoOptionsPage(IDependencyPropertyContainer container, Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            m_container = container;
            m_workspace = workspace;
        }

        /// <summary>The application the options are shown in (some settings are the Security Desk's only).</summary>
        public ApplicationType ApplicationType { get; set; }

        public UIElement View => this;

        public event EventHandler<ModifiedEventsArgs> Modified;

        public void Load()
        {
        }

        /// <summary>Called once the extension has read its settings again.</summary>
        public void OptionsLoaded()
        {
            Load();
        }

        public bool Validate()
        {
            return true;
        }

        public void Save()
        {
        }

        public void Cancel()
        {
        }
    }
}
