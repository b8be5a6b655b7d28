using System;
using System.Collections.Generic;
using Lantedor.Concurrency;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleAccessControl.StatusQueries;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.EntityBrowser;
using Lantedor.Synergis.Windows.Data.EntityBrowser;

namespace Lantedor.Epsilon.ModuleAccessControl.EntityBrowser.Items
{
    /// <summary>
    /// Customization for the AccessControlUnit entities.
    /// </summary>
    [EntityBrowserItem(EntityType.AccessControlUnit)]
    public class AccessControlUnitBrowserItem : BrowserItem
    {
        #region Override Methods

        /// <inheritdoc/>
        public override ValidFlags MonitoredValidFlags
        {
            get { return base.MonitoredValidFlags | ValidFlags.NetworkChildren | ValidFlags.DependentChildLinks; }
        }

        #endregion Override Methods

        #region Constructor Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="AccessControlUnitBrowserItem"/> class.
        /// </summary>
        /// <param name="workspace">The current workspace.</param>
        /// <param name="presenter">The browser presenter.</param>
        /// <param name="entity">The entity.</param>
        public AccessControlUnitBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity entity)
            : base(workspace, presenter, entity)
        {
            // add the temporary item to browser item collection to enable tree expansion
            Children.Add(Empty);
        }

        #endregion Constructor Methods

        #region Public Methods

        /// <summary>
        /// Expands the entity browser item asynchronous.
        /// </summary>
        /// <returns>The collection of browser items.</returns>
        protected override IEnumerator<IContinuation> InternalExpandAsync()
        {
            // Moves the rest of the expansion to the worker thread, so the entity lookups below do
            // not block the UI thread.
            yield return WorkerThreadContinuation.Switch(ExpandThread);
            // When the entity is not an access control unit, no CallFlowReturn is produced.
            if (m_boEntity is IBOAccessControlUnit unit)
            {
                // Query the children for non-physical (e.g. readers) sub-entities.
                HashSet<Guid> children;

                if (Proxy != null)
                {
                    // Loads all network children in one batch first, so the per-child GetEntity
                    // calls below find them already fetched and do not fetch them one at a time.
                    var prefetchContinuation = Callflow.CreateContinuation(PrefetchEntities(unit.NetworkChildren), true);
                    yield return prefetchContinuation;
                    prefetchContinuation.EndContinuation();

                    children = new HashSet<Guid>();

                    foreach (var entity in unit.NetworkChildren)
                    {
                        // Exclude Hardware module.
                        var hardwareModule = Proxy.EntityManager.GetEntity<IBOInterfaceModule>(entity);
                        // Keeps every child that is not an interface module, plus interface
                        // modules that have no parent module; nested modules are left out.
                        if (hardwareModule == null
                            || hardwareModule.ParentInterfaceModule == Guid.Empty)
                        {
                            children.Add(entity);
                        }
                    }
                }
                else
                {
                    // This will only get entity that are in memory, not all of them.
                    children = new HashSet<Guid>(unit.NetworkChildren);
                }

                // A HashSet drops any duplicate GUIDs in NetworkChildren.
                yield return new CallFlowReturn(children);
            }
        }

        #endregion Public Methods
    }
}
