using Lantedor.Platform.Windows.Controls;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.EntityBrowser;
using System;
using System.Collections.Generic;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Concurrency;

namespace Lantedor.Epsilon.ModuleAccessControl.EntityBrowser.Items
{
    /// <summary>
    /// CardholderGroupBrowserItem
    /// </summary>
    [EntityBrowserItem(EntityType.CardholderGroup)]
    public class CardholderGroupBrowserItem : PageBrowserItem
    {
        /// <summary>
        /// Gets all the monitored valid flags.
        /// </summary>
        public override ValidFlags MonitoredValidFlags
        {
            get
            {
                // Adds exception, invalid and undefined entity states to the flags the base item
                // already monitors.
                return base.MonitoredValidFlags | ValidFlags.Exception | ValidFlags.Invalid | ValidFlags.UndefinedEntity;
            }
        }

        /// <summary>
        /// Gets a unique string representing this ModelBrowserItem.
        /// </summary>
        protected override string UniqueIdentifier
        {
            get
            {
                // Prepends a fixed prefix to the base identifier. Changing it changes every
                // identifier this item produces.
                return " 03" + base.UniqueIdentifier;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CardholderGroupBrowserItem"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        /// <param name="presenter">The presenter.</param>
        /// <param name="cardholderGroup">The parent cardholder group entity. This parameter can be null.</param>
        public CardholderGroupBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOCardholderGroup cardholderGroup)
            : base(workspace, presenter, cardholderGroup)
        {
        }

        /// <summary>
        /// Asynchronously queries the result IDs corresponding to the current page.
        /// </summary>
        /// <returns>The result IDs corresponding to the current page.</returns>
        protected override IEnumerator<IContinuation> QueryCurrentPageAsync()
        {
            // The remaining steps run on the expand worker thread until the dispatcher switch
            // below, so the lookups and the query do not block the UI.
            yield return WorkerThreadContinuation.Switch(ExpandThread);

            List<Guid> entities = new List<Guid>();

            IBOCardholderGroup parentCardholderGroup = this.m_boEntity as IBOCardholderGroup;

            // The constructor accepts a null group, and a null or non-group entity yields an empty
            // page without querying.
            if (parentCardholderGroup == null)
            {
                yield return new CallFlowReturn(entities);
                yield break;
            }

            // If a specific partition is requested but cannot be found, an empty page is returned
            // and no query is sent.
            if (SpecificPartition != Guid.Empty && Proxy.EntityManager.GetEntity<IBOPartition>(SpecificPartition) == null)
            {
                yield return new CallFlowReturn(entities);
                yield break;
            }

            SecurityGroupsPageQuery query = new SecurityGroupsPageQuery
            {
                EntityTypeFilter = SecurityGroupsPageQueryType.Cardholder,
                ParentId = parentCardholderGroup.EntityGuid,
                SpecificPartition = SpecificPartition,
                ValidFlag = ValidFlags.Valid | ValidFlags.UnderDeletion,
                PageSize = PageSize,
                Page = CurrentPage
            };

            AsyncContinuation result = new AsyncContinuation();
            Proxy.EntityManager.BeginEntityQuery(query, result.Callback, null);
            // Suspends this flow until the Begin call's callback fires. EndEntityQuery is then
            // given that callback's value.
            yield return result;

            WFEntityQueryResult queryResult = Proxy.EntityManager.EndEntityQuery(result.CallbackValue);

            // This will release the 'Expand' thread and wait until we get back into the UI thread.
            yield return DispatcherContinuation.Switch(Dispatcher);

            // === BACK INTO THE DISPATCHER THREAD ===

            if (queryResult != null && queryResult.Results.Count > 0)
            {
                // The result stays an empty list, never null, when the query returns nothing or
                // null.
                entities = queryResult.Results;
            }

            // This is set on the dispatcher thread. With PageSize 50, 51 results sets it true,
            // while exactly 50 sets it false.
            CanShowMore = queryResult != null && queryResult.Results.Count > PageSize;

            yield return new CallFlowReturn(entities);
        }
    }
}
