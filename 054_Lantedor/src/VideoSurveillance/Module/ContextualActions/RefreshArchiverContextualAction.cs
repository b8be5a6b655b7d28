/*
 * Asks the archiver roles selected in the archiver role status page to quickly refresh their
 * statistics. CanExecute requires an archiver role provider, a workspace, at least one selected
 * entity and a logged-on proxy. Execute walks the provider's selected data rows, resolves each
 * row's role guid, and sends RefreshRoleStatistics actions through the role entity. It sends one
 * action to an auxiliary archiver and one action per agent to an archiver.
 */
using Lantedor.Platform.Interfaces.ContextualActions;
using Lantedor.Platform.Windows.Controls.ContextualActions;
using Lantedor.Platform.Windows.Data.ContextualActions;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.VideoSurveillance.Module.Pages.SystemStatus.Providers;
using System;

namespace Lantedor.VideoSurveillance.Module.ContextualActions
{
	[ContextualAction(1)]
	public sealed class RefreshArchiverContextualAction : SystemStatusContextualAction
	{
		public override Guid Id
		{
			get
			{
				return new Guid("{19F7A901-0C9F-4017-8C67-F1437A91375E}");
			}
		}

		public RefreshArchiverContextualAction()
		{
			base.Icon = ImageProvider.GetImageSource(Images.SmallImage.Transfer);
			base.Name = TLanguage.GetString(26);
		}

		public override bool CanExecute(ISystemStatusContextualActionContext context)
		{
			// context and context.SelectedEntities are dereferenced without null checks, so
			// callers must supply both.
			if (base.ProviderIsOfType(context.Provider, typeof(ArchiverRoleSystemStatusProvider)) && base.Workspace != null && context.SelectedEntities.Count > 0 && base.Proxy != null && base.Proxy.IsLoggedOn)
			{
				return true;
			}
			return false;
		}

		public override bool Execute(ISystemStatusContextualActionContext context)
		{
			ArchiverRoleSystemStatusProvider archiverRoleSystemStatusProvider = context.Provider as ArchiverRoleSystemStatusProvider;
			if (archiverRoleSystemStatusProvider != null)
			{
				// Execute reads the selection from the provider's own data rows, not from
				// context.SelectedEntities, which only CanExecute counts.
				foreach (System.Data.DataRow selectedEntity in archiverRoleSystemStatusProvider.SelectedEntities)
				{
					Guid guid = (Guid)selectedEntity["ArchiverRoleGuid"];
					// Rows with an empty role guid are skipped, and so are guids that no longer
					// resolve to a role.
					if (!(guid != Guid.Empty))
					{
						continue;
					}
					IBORole entity = base.Proxy.EntityManager.GetEntity<IBORole>(guid);
					if (entity == null)
					{
						continue;
					}
					// An auxiliary archiver gets one quick refresh addressed to the role itself.
					if (entity.RoleType == RoleGuids.AuxiliaryArchiver)
					{
						RefreshRoleStatisticsAction refreshRoleStatisticsAction = ActionBuilder.Build(ActionType.RefreshRoleStatistics) as RefreshRoleStatisticsAction;
						if (refreshRoleStatisticsAction != null)
						{
							refreshRoleStatisticsAction.QuickRefresh = true;
							refreshRoleStatisticsAction.Recipient = guid;
							entity.SendAction(refreshRoleStatisticsAction);
						}
					}
					else if (entity.RoleType == RoleGuids.Archiver)
					{
						// An archiver gets one refresh per agent, each addressed to the role guid,
						// with ArchiverAgentId naming the agent; a role with three agents is sent
						// three actions. Roles of any other type are left out.
						foreach (Guid agent in entity.Agents)
						{
							RefreshRoleStatisticsAction agentRefreshAction = ActionBuilder.Build(ActionType.RefreshRoleStatistics) as RefreshRoleStatisticsAction;
							if (agentRefreshAction != null)
							{
								agentRefreshAction.QuickRefresh = true;
								agentRefreshAction.Recipient = guid;
								agentRefreshAction.ArchiverAgentId = agent;
								entity.SendAction(agentRefreshAction);
							}
						}
					}
				}
			}
			// Returns true after the loop whether or not any action was sent.
			return true;
		}
	}
}
