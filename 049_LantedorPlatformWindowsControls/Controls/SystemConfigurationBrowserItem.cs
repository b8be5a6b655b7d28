// Written from its callers in 049 (LoggedOnUsersViewSystemConfigBrowserItem and the views).
using System;
using System.Collections.Generic;
using Lantedor.Concurrency;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Root item of a hierarchical browser: the system configuration, whose children are the
    /// top-level entities of the tree.
    /// </summary>
    public class SystemConfigurationBrowserItem : BrowserItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SystemConfigurationBrowserItem"/> class.
        /// </summary>
        public SystemConfigurationBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOSystemConfiguration entity)
            : base(workspace, presenter, entity)
        {
            Children.Add(Empty);
        }

        /// <summary>
        /// The root item is always the system configuration, even before its entity is loaded.
        /// </summary>
        public override Guid Guid => Guids.SystemConfiguration;

        /// <summary>
        /// Looks up the top-level entities: the entities whose parent, as the view sees it, is the
        /// system configuration.
        /// </summary>
        protected override IEnumerator<IContinuation> InternalExpandAsync()
        {
            yield return WorkerThreadContinuation.Switch(ExpandThread);

            var children = new List<Guid>();
            if (Presenter?.Provider != null)
            {
                children.AddRange(Presenter.Provider.GetRootChildren());
            }

            yield return new CallFlowReturn(children);
        }
    }
}
