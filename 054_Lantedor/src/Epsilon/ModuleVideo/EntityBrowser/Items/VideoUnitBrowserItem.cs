using System;
using System.Collections.Generic;
using Lantedor.Concurrency;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.EntityBrowser;

namespace Lantedor.Epsilon.ModuleVideo.EntityBrowser.Items {
    /// <summary>
    /// Entity browser item for video units.
    /// </summary>
    [EntityBrowserItem(EntityType.VideoUnit)]
    public class VideoUnitBrowserItem : BrowserItem {

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="workspace">workspace</param>
        /// <param name="presenter">entity browser presenter</param>
        /// <param name="entity">video unit entity</param>
        public VideoUnitBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity entity)
            : base(workspace, presenter, entity) {
            // The unit can be expanded only if its children types are browsed
            if (presenter.EntityTypes.Contains(EntityType.Camera) || presenter.EntityTypes.Contains(EntityType.Device)) {
                // The Empty placeholder child makes the unit expandable. It is added only when
                // cameras or devices are among the browsed entity types.
                Children.Add(Empty);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Expands the item with the network children of the video unit
        /// </summary>
        /// <returns>the continuations of the expansion</returns>
        protected override IEnumerator<IContinuation> InternalExpandAsync() {
            // Execution moves to a worker thread before the unit's network children are read.
            yield return WorkerThreadContinuation.Switch(ExpandThread);

            IBOVideoUnit videoUnit = m_boEntity as IBOVideoUnit;
            if (videoUnit != null) {
                // The HashSet removes duplicate children. An entity that is not a video unit
                // returns nothing.
                yield return new CallFlowReturn(new HashSet<Guid>(videoUnit.NetworkChildren));
            }
        }

        #endregion
    }
}
