/*
 * Entity browser view that shows only users logged into running applications of the listed types,
 * plus every group above them. Refresh runs RefreshAsync on a callflow executor, which finds the
 * running applications and collects each one's logged user. It then walks parent links upward,
 * adding each ancestor, and finally runs the base refresh on the dispatcher. The resulting set
 * drives CanInsertEntity and FilterOutEntities, which the logged-on browser items call when they
 * expand.
 */
using Lantedor.Concurrency;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.EntityBrowser;
using System;
using System.Collections.Generic;

namespace Lantedor.Platform.Windows.Controls
{
	public sealed class EntityBrowserLoggedOnUsersView : EntityBrowserHierarchicalView, ILoggedOnUsersExtractor
	{
		/// <summary>
		/// Holds the logged-on users and their ancestor groups found by the last RefreshAsync; it
		/// is cleared when that method starts.
		/// </summary>
		private readonly HashSet<Guid> m_loggedOnEntities = new HashSet<Guid>();

		private readonly CallflowExecutor m_callflowExecutor = new CallflowExecutor(1, int.MaxValue);

		public override IEntityTypeCollection DefaultEntityTypes => new EntityTypeCollection
		{
			{
				EntityType.SystemConfiguration,
				new byte[0]
			},
			{
				EntityType.UserGroup,
				new byte[0]
			},
			{
				EntityType.User,
				new byte[0]
			}
		};

		public List<ApplicationType> ApplicationTypes
		{
			get;
			set;
		}

		/// <summary>
		/// Returns a copy, so callers cannot change the set.
		/// </summary>
		public List<Guid> LoggedOnEntities => new List<Guid>(m_loggedOnEntities);

		public EntityBrowserLoggedOnUsersView()
		{
			// These are the default application types whose running instances count as logged-on
			// sessions. RefreshAsync reads this list on every refresh.
			ApplicationTypes = new List<ApplicationType>
			{
				ApplicationType.SecurityDesk,
				ApplicationType.ConfigTool
			};
		}

		/// <summary>
		/// Keeps only the given ids that are in the logged-on set, then issues one entity query for
		/// their attributes before returning them. For example, input {A, B} with only B logged on
		/// returns {B}.
		/// </summary>
		public List<Guid> FilterOutEntities(List<Guid> entitiesToAdd)
		{
			List<Guid> filteredOutEntities = new List<Guid>();
			entitiesToAdd.ForEach(delegate(Guid item)
			{
				if (m_loggedOnEntities.Contains(item))
				{
					filteredOutEntities.Add(item);
				}
			});
			EntityGuidQuery guidQuery = new EntityGuidQuery();
			filteredOutEntities.ForEach(delegate(Guid item)
			{
				guidQuery.AddQuery(item, EntityType.Entity, ValidFlags.Attributes);
			});
			Proxy.EntityManager.ExecuteEntityQuery(guidQuery);
			return filteredOutEntities;
		}

		public override BrowserItem CreateBrowserItem(IBOEntity entity)
		{
			switch (entity.Type)
			{
			case EntityType.UserGroup:
				return new LoggedOnUserGroupsViewBrowserItem(base.Workspace, base.Presenter, entity as IBOUserGroup);
			case EntityType.User:
				return new LoggedOnUsersViewBrowserItem(base.Workspace, base.Presenter, entity as IBOUser);
			default:
				return base.CreateBrowserItem(entity);
			}
		}

		public override bool CanInsertEntity(IBOEntity entity)
		{
			// The system configuration root is always accepted; any other entity must be a
			// logged-on user or one of their ancestor groups.
			if (entity.EntityGuid != Guids.SystemConfiguration)
			{
				return m_loggedOnEntities.Contains(entity.EntityGuid);
			}
			return true;
		}

		/// <summary>
		/// StartRefresh is paired with StopRefresh in the completion's finally block, so
		/// StopRefresh runs whether the callflow succeeds or throws. The returned result completes
		/// with the exception, or with null on success.
		/// </summary>
		public override IAsyncResult Refresh(EntityBrowserFilter filter, AsyncCallback callback, object state)
		{
			AsyncResult ar = new AsyncResult();
			StartRefresh();
			m_callflowExecutor.BeginExecute(RefreshAsync(filter, callback, state), delegate(IAsyncResult callflowResult)
			{
				try
				{
					m_callflowExecutor.EndExecute(callflowResult);
					ar.Complete(null);
				}
				catch (Exception error)
				{
					ar.Complete(error);
				}
				finally
				{
					StopRefresh();
				}
			}, null);
			return ar;
		}

		/// <summary>
		/// Users and groups without parents are placed under the system configuration root, so they
		/// still have a position in the tree.
		/// </summary>
		protected override List<Guid> GetParents(IBOEntity entity)
		{
			switch (entity.Type)
			{
			case EntityType.UserGroup:
			case EntityType.User:
			{
				List<Guid> list = new List<Guid>(entity.Parents);
				if (list.Count == 0)
				{
					list.Add(Guids.SystemConfiguration);
				}
				return list;
			}
			default:
				return base.GetParents(entity);
			}
		}

		protected override List<BrowserItem> CreateRootItems()
		{
			List<BrowserItem> list = new List<BrowserItem>();
			IBOSystemConfiguration systemConfiguration = Proxy.EntityManager.SystemConfiguration;
			if (systemConfiguration != null)
			{
				list.Add(new LoggedOnUsersViewSystemConfigBrowserItem(base.Workspace, base.Presenter, systemConfiguration));
			}
			return list;
		}

		internal IEnumerator<IContinuation> RefreshAsync(EntityBrowserFilter filter, AsyncCallback callback, object state)
		{
			m_loggedOnEntities.Clear();
			EntityRunningStateQuery applicationQuery = new EntityRunningStateQuery();
			// Only applications in the Running state whose type is in ApplicationTypes are
			// requested.
			applicationQuery.RunningStates = new System.Collections.ObjectModel.Collection<RunningState>
			{
				RunningState.Running
			};
			applicationQuery.EntityTypes.Add(EntityType.Application);
			applicationQuery.ApplicationTypesFilter = new System.Collections.ObjectModel.Collection<ApplicationType>(ApplicationTypes);
			AsyncContinuation asyncContinuation = new AsyncContinuation();
			Proxy.EntityManager.BeginEntityQuery(applicationQuery, asyncContinuation.Callback, null);
			yield return asyncContinuation;
			WFEntityQueryResult entityQueryResult = Proxy.EntityManager.EndEntityQuery(asyncContinuation.CallbackValue);
			// This second query loads running-state data for each found application before its
			// LoggedUser is read below.
			EntityGuidQuery guidQuery = new EntityGuidQuery();
			entityQueryResult.Results.ForEach(delegate(Guid item)
			{
				guidQuery.AddQuery(item, EntityType.Application, ValidFlags.RunningStates);
			});
			asyncContinuation = new AsyncContinuation();
			Proxy.EntityManager.BeginEntityQuery(guidQuery, asyncContinuation.Callback, null);
			yield return asyncContinuation;
			foreach (Guid item in entityQueryResult.Results)
			{
				IBOApplication entity = Proxy.EntityManager.GetEntity<IBOApplication>(item);
				if (entity != null)
				{
					m_loggedOnEntities.Add(entity.LoggedUser);
				}
			}
			// Walks up the hierarchy one level per query. For user U in group G inside group H,
			// the rounds go {U} to {G}, {G} to {H}, then {H} to nothing, leaving U, G and H in the
			// set.
			HashSet<Guid> fetchers = new HashSet<Guid>(m_loggedOnEntities);
			while (fetchers.Count > 0)
			{
				guidQuery = new EntityGuidQuery();
				fetchers.ForEach(delegate(Guid item)
				{
					guidQuery.AddQuery(item, EntityType.User, ValidFlags.Parents);
				});
				asyncContinuation = new AsyncContinuation();
				Proxy.EntityManager.BeginEntityQuery(guidQuery, asyncContinuation.Callback, null);
				yield return asyncContinuation;
				HashSet<Guid> newFetchers = new HashSet<Guid>();
				foreach (Guid item in fetchers)
				{
					IBOEntity fetcher = Proxy.EntityManager.GetEntity<IBOEntity>(item);
					if (fetcher != null)
					{
						fetcher.Parents.ForEach(delegate(Guid parent)
						{
							newFetchers.Add(parent);
						});
					}
				}
				fetchers = newFetchers;
				fetchers.ForEach(delegate(Guid item)
				{
					m_loggedOnEntities.Add(item);
				});
			}
			// The base refresh runs on the control's dispatcher only after the set is complete.
			yield return DispatcherContinuation.Switch(Dispatcher);
			base.Refresh(filter, callback, state);
			yield return new CallFlowReturn(true);
		}
	}
}
