using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Lantedor.Diagnostics.Logging;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls.UnitExtensions.Model;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Unit;
using Platform.Interfaces.UI.Pages;
using Lantedor.Synergis.Common.Interfaces.Services;

namespace Lantedor.RoleManagement.Utilities.Controls
{
    /// <summary>
    /// The base of a role's Config Tool page listing the unit extensions the role supports: it holds
    /// the workspace, the role, the listed extensions and the selected one, gets the workspace's
    /// unit extension service and tells the page when the selection or the role's XML is to be read.
    /// </summary>
    public class ExtensionsPageBase : UserControl, IEntityConfigurationPage
    {
        protected IUnitExtensionService m_unitExtensionService;
        protected readonly ObservableCollection<ExtensionItem> m_extensions = new ObservableCollection<ExtensionItem>();
        private ExtensionItem m_extension;

        public ExtensionsPageBase()
        {
            Logger = GlobalLogManager.GetClassLogger(GetType());
        }

        public virtual Guid Identifier => Guid.Empty;
        public virtual int Priority => 0;
        public IWorkspace Workspace { get; private set; }
        public IBORole Role { get; private set; }
        public bool IsModified { get; private set; }
        public event EventHandler Modified;
        protected ILogger Logger { get; }

        /// <summary>The extensions the role supports, as listed.</summary>
        public ObservableCollection<ExtensionItem> Extensions => m_extensions;

        /// <summary>The selected extension; setting it tells the page.</summary>
        public ExtensionItem Extension
        {
            get { return m_extension; }
            set
            {
                m_extension = value;
                OnExtensionChanged();
            }
        }

        public Guid ExtensionId => m_extension?.Id ?? Guid.Empty;

        public void Initialize(IWorkspace workspace, IBORole role)
        {
            Workspace = workspace;
            Role = role;
            m_unitExtensionService = ((Lantedor.Workspace.IWorkspace)workspace)?.Services?.Get<IUnitExtensionService>();
            if (m_unitExtensionService != null)
                OnUnitExtensionServiceReady();
            else
                LoadConfig();
        }

        protected virtual void OnExtensionChanged() { }
        protected virtual void OnUnitExtensionServiceReady() { }
        protected virtual void LoadConfig() { }

        protected void OnModified()
        {
            IsModified = true;
            Modified?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Drops the unsaved edits.</summary>
        public virtual bool ResetState(bool removeFromCache)
        {
            IsModified = false;
            return true;
        }

        /// <summary>Keeps the edits; true when the page supports saving them.</summary>
        public virtual bool SaveState(bool beforeUnloading)
        {
            IsModified = false;
            return true;
        }

        public virtual void RefreshPage()
        {
        }
    }
}
