using System;
using System.Collections.Generic;
using Lantedor.Concurrency;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleAccessControl.StatusQueries;
using Lantedor.Epsilon.ModuleAccessControl.StatusQueries.Helpers;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.EntityBrowser;
using Lantedor.Synergis.Windows.Data.EntityBrowser;

namespace Lantedor.Epsilon.ModuleAccessControl.EntityBrowser.Items
{
    /// <summary>
    /// Customization for the Cardholder entities.
    /// </summary>
    [EntityBrowserItem(EntityType.Cardholder)]
    public class CardholderBrowserItem : BrowserItem
    {
        #region Override Properties

        /// <inheritdoc />
        protected override string UniqueIdentifier => " 04" + base.UniqueIdentifier;

        /// <inheritdoc/>
        public override ValidFlags MonitoredValidFlags
        {
            get
            {
                // Credentials is monitored because credentials make up this item's children, and
                // MutableProperties because a change there can affect the active state.
                return base.MonitoredValidFlags
                    | ValidFlags.MutableProperties
                    | ValidFlags.Credentials;
            }
        }

        #endregion Override Properties

        #region Constructor Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="CardholderBrowserItem"/> class.
        /// </summary>
        /// <param name="workspace">The current workspace.</param>
        /// <param name="presenter">The browser presenter.</param>
        /// <param name="boCardholder">The cardholder.</param>
        public CardholderBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOCardholder boCardholder)
            : base(workspace, presenter, boCardholder)
        {
            // Initialize active state
            IsActive = boCardholder.AccessStatus == AccessStatus.Normal;
            // add the temporary item to browser item collection to enable tree expansion
            Children.Add(Empty);
        }

        #endregion Constructor Methods

        #region Override Methods

        /// <inheritdoc/>
        protected override void OnInvalidated(ValidFlags flags)
        {
            base.OnInvalidated(flags);

            // Access status is refreshed only when a Properties invalidation arrives; other flags
            // leave IsActive unchanged.
            if (flags.HasFlag(ValidFlags.Properties))
            {
                // Update status
                IsActive = ((IBOCardholder)m_boEntity).AccessStatus == AccessStatus.Normal;
            }
        }

        /// <summary>
        /// Expands the entity browser item asynchronous.
        /// </summary>
        /// <returns>The collection of browser items.</returns>
        protected override IEnumerator<IContinuation> InternalExpandAsync()
        {
            // The credential list is read on the worker thread, not the UI thread.
            yield return WorkerThreadContinuation.Switch(ExpandThread);

            // A wrong entity type gives an empty set, so the tree shows no children and not the
            // placeholder.
            if (!(m_boEntity is IBOCardholder cardholder))
            {
                yield return new CallFlowReturn(new HashSet<Guid>());
            }
            else
            {
                // The cardholder's credentials become its children; the set drops duplicate GUIDs.
                yield return new CallFlowReturn(new HashSet<Guid>(cardholder.Credentials));
            }
        }

        #endregion Override Methods
    }
}
