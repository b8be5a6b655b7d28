using System;
using System.Collections.Generic;
using Lantedor.Concurrency;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform;
using Lantedor.Platform.Common.Core.Common;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Datastore;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.EntityBrowser;
using Lantedor.Synergis.Windows.Data.EntityBrowser;
using IBOIntrusionArea = Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOIntrusionArea;

namespace Lantedor.Synergis.Windows.Controls
{
    /// <summary>
    /// IntrusionUnitBrowserItem
    /// </summary>
    [EntityBrowserItem(EntityType.IntrusionUnitEntity)]
    public class IntrusionUnitBrowserItem : BrowserItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IntrusionUnitBrowserItem"/> class.
        /// </summary>
        /// <param name="workspace">Workspace reference.</param>
        /// <param name="presenter">Presenter object.</param>
        /// <param name="entity">IBOEntity to created the browser item for.</param>
        public IntrusionUnitBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity entity)
            : base(workspace, presenter, entity as IBOIntrusionUnit)
        {
            Children.Add(Empty);
        }

        /// <summary>
        /// Gets the expansion logic
        /// Can be run on a different thread
        /// </summary>
        protected override IEnumerator<IContinuation> InternalExpandAsync()
        {
            yield return WorkerThreadContinuation.Switch(ExpandThread);
            var intrusionUnit = m_boEntity as IBOIntrusionUnit;
            if (intrusionUnit != null)
            {
                yield return new CallFlowReturn(new HashSet<Guid>(intrusionUnit.NetworkChildren)); ;
            }
        }
    }

    /// <summary>
    /// IntrusionAreaBrowserItem
    /// </summary>
    [EntityBrowserItem(EntityType.IntrusionAreaEntity)]
    public class IntrusionAreaBrowserItem : BrowserItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IntrusionAreaBrowserItem"/> class.
        /// </summary>
        /// <param name="workspace">Workspace reference.</param>
        /// <param name="presenter">Presenter object.</param>
        /// <param name="entity">IBOEntity to created the browser item for.</param>
        public IntrusionAreaBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity entity)
            : base(workspace, presenter, entity as IBOIntrusionArea)
        {
            Children.Add(Empty);
        }
    }
}
