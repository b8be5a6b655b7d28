/*
 * Pages a partition's contents in the entity browser: the first page starts with the child
 * partitions, then cardholders follow, and when the provider includes credentials the pages switch
 * to credentials. QueryCurrentPageAsync runs the lookup and query on a worker thread, then returns
 * to the dispatcher to collect results and set CanShowMore. m_queryCredentials carries state
 * between page requests and decides which query runs.
 */
using System;
using System.Collections.Generic;
using Lantedor.Concurrency;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Partition browser item whose pages list the partition's cardholders first and, once those
    /// run out, its credentials when the browser shows credentials.
    /// </summary>
    public class CardholderViewPartitionItem : PageBrowserItem
    {
        /// <summary>
        /// True while pages come from the credential query. It is set once the cardholder pages run
        /// out with credentials shown, and cleared when a page reports nothing more to show.
        /// </summary>
        private bool m_queryCredentials;

        protected virtual List<Guid> ChildPartitions
        {
            get
            {
                List<Guid> childPartitions = new List<Guid>();
                var currentParition = m_boEntity as IBOPartition;

                if (currentParition != null) // should not happen
                {
                    childPartitions = currentParition.ChildPartitions;
                }

                return childPartitions;
            }
        }

        public override bool IsPartition
        {
            get
            {
                return true;
            }
        }

        public CardholderViewPartitionItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOEntity partition)
            : base(workspace, presenter, partition)
        {

        }

        protected override IEnumerator<IContinuation> QueryCurrentPageAsync()
        {
            yield return WorkerThreadContinuation.Switch(ExpandThread);

            List<Guid> childrenPartitions = new List<Guid>();
            if (m_boEntity == null)
            {
                yield return new CallFlowReturn(childrenPartitions);
            }
            else
            {
                // Child partitions lead only the first cardholder page. Credential page 1 skips
                // them, so they are not listed twice when credentials start in the nested call
                // below.
                if (CurrentPage == 1 && !m_queryCredentials)
                {
                    foreach (var guid in ChildPartitions)
                    {
                        childrenPartitions.Add(guid);
                    }
                }

                var partition = Proxy.EntityManager.GetEntity<IBOPartition>(Guid);
                // If the partition can't be found, the page holds at most the child partitions and
                // CanShowMore keeps its previous value.
                if (partition == null)
                {
                    yield return new CallFlowReturn(childrenPartitions);
                }
                else
                {
                    RootEntitiesPageQuery query;

                    if (m_queryCredentials)
                    {
                        query = new CredentialRootEntitiesPageQuery();
                    }
                    else
                    {
                        query = new CardholderRootEntitiesPageQuery();
                    }

                    query.SpecificPartition = Guid;
                    query.ValidFlag = ValidFlags.MyValid | ValidFlags.MyScope | ValidFlags.WorkspaceValid;
                    query.PageSize = PageSize;
                    query.Page = CurrentPage;

                    var async = new AsyncContinuation();
                    Proxy.EntityManager.BeginEntityQuery(query, async.Callback, null);
                    yield return async;

                    var result = Proxy.EntityManager.EndEntityQuery(async.CallbackValue);

                    yield return DispatcherContinuation.Switch(Dispatcher);
                    if (result != null && result.Results.Count > 0)
                    {
                        foreach (var r in result.Results)
                        {
                            childrenPartitions.Add(r);
                        }
                    }

                    // More pages exist only when the query returns more rows than PageSize. With
                    // PageSize 50, 51 results give true and 50 give false, but every returned row
                    // is added either way.
                    CanShowMore = result != null && result.Results.Count > PageSize;
                    // When the cardholder pages are done and the browser shows credentials, the first
                    // credential page is fetched in the same call, so the last cardholder page and the
                    // first credential page are returned together.
                    if (!m_queryCredentials && !CanShowMore && Presenter != null && Presenter.Provider != null && Presenter.Provider.EntityTypes.Contains(EntityType.Credential))
                    {
                        m_queryCredentials = true;
                        CurrentPage = 1;
                        // Runs this same method as a nested call flow. With the flag set, it
                        // queries credential page 1, and its CanShowMore replaces the cardholder
                        // value.
                        var continuation = Callflow.CreateContinuation(QueryCurrentPageAsync(), true);
                        yield return continuation;
                        continuation.EndContinuation();
                        childrenPartitions.AddRange((List<Guid>)continuation.Result);
                    }

                    // With no more pages, the next round starts again with cardholders. If the
                    // credential page still has more, the flag stays set so later pages keep
                    // querying credentials.
                    if (!CanShowMore)
                    {
                        m_queryCredentials = false;
                    }

                    yield return new CallFlowReturn(childrenPartitions);
                }
            }
        }
    }
}
