/*
 * Root node of the logged-on users view. Expanding it fetches the top-level user entities, keeps
 * those in the view's logged-on set and adds a browser item for each.
 */
using Lantedor.Concurrency;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using System;
using System.Collections.Generic;

namespace Lantedor.Platform.Windows.Controls
{
	public class LoggedOnUsersViewSystemConfigBrowserItem : SystemConfigurationBrowserItem
	{
		public LoggedOnUsersViewSystemConfigBrowserItem(IWorkspace workspace, EntityBrowserPresenter presenter, IBOSystemConfiguration entity)
			: base(workspace, presenter, entity)
		{
		}

		public override IEnumerator<IContinuation> ExpandAsync()
		{
			// The query is started from the browser's expand worker thread.
			yield return WorkerThreadContinuation.Switch(BrowserItem.ExpandThread);
			List<Guid> children = new List<Guid>();
			EntityBrowserLoggedOnUsersView extractor = base.Presenter.Provider as EntityBrowserLoggedOnUsersView;
			if (extractor != null)
			{
				if (extractor.IsFiltered)
				{
					// A filtered view ends the callflow here, without adding children or returning
					// a list.
					yield break;
				}
				RootEntitiesPageQuery query = new UserRootEntitiesPageQuery();
				AsyncContinuation c = new AsyncContinuation();
				base.Proxy.EntityManager.BeginEntityQuery(query, c.Callback, null);
				yield return c;
				// Execution returns to the dispatcher before the results are read and children are
				// added.
				yield return DispatcherContinuation.Switch(base.Dispatcher);
				WFEntityQueryResult result = base.Proxy.EntityManager.EndEntityQuery(c.CallbackValue);
				// A null or empty result leaves children as the empty list.
				if (result != null && result.Results.Count > 0)
				{
					children = result.Results;
				}
				children = extractor.FilterOutEntities(children);
				foreach (Guid child in children)
				{
					IBOEntity entity = base.Proxy.EntityManager.GetEntity<IBOEntity>(child);
					if (entity != null)
					{
						BrowserItem item = base.Presenter.Provider.CreateBrowserItem(entity);
						AddChild(item);
					}
				}
			}
			// Returns the kept ids, or an empty list when the provider is not the logged-on users
			// view.
			yield return new CallFlowReturn(children);
		}
	}
}
