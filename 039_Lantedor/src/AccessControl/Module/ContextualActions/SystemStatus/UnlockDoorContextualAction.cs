/*
 * Force-opens the doors selected in a system status view. CanExecute offers the action only for a
 * door status provider, with a workspace, a logged-on proxy, a non-empty selection and the
 * explicit-unlock privilege on every selected entity. Execute resolves the doors for the
 * impersonated user, then runs three entity queries in turn: doors, their access points, then each
 * access point's reader device, each built from entities the previous query returned. It then
 * force-opens every resolved door inside one event transaction, and may require an incident
 * report.
 */
using System;
using System.Collections.Generic;
using Lantedor.AccessControl.Module.Pages.SystemStatus.Providers;
using Lantedor.AccessControl.Windows.Controls.Doors;
using Lantedor.Platform.Windows.Controls.ContextualActions;
using Lantedor.Platform.Windows.Data.ContextualActions;
using Lantedor.Sentinel.Common;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Platform.Common.Core.Critical;
using Lantedor.Platform.Interfaces.ContextualActions;

namespace Lantedor.AccessControl.Module.ContextualActions.SystemStatus
{
	/// <summary>
	/// Action to unlock a door.
	/// </summary>
	[ContextualAction(200)]
	public sealed class UnlockDoorContextualAction : SystemStatusContextualAction
	{
		/// <summary>
		/// Get contextual action ID
		/// </summary>
		public override Guid Id => new Guid("{77431524-36E6-4EBB-8C20-E70E8ADFF18B}");

		/// <summary>
		/// Constructor
		/// </summary>
		public UnlockDoorContextualAction()
		{
			Icon = (System.Windows.Media.ImageSource)ImageProvider.GetImageSource(Sentinel.Common.Enumerations.Images.SmallImage.UnlockDoor);
			Name = TLanguage.GetString(1241);
		}

		/// <summary>
		/// Is the contextual action valid
		/// </summary>
		/// <param name="context">contextual action context</param>
		public override bool CanExecute(ISystemStatusContextualActionContext context)
		{
			// The checks short-circuit left to right, so Proxy is tested for null before
			// IsLoggedOn is read; an empty selection returns false rather than passing the loop
			// vacuously.
			if (ProviderIsOfType(context.Provider, typeof(DoorSystemStatusProvider)) && Workspace != null && context.SelectedEntities.Count > 0 && Proxy != null && Proxy.IsLoggedOn)
			{
				foreach (Guid item in context.SelectedEntities)
				{
					// One missing privilege disables the action for the whole selection: two
					// permitted doors plus one without the privilege gives false.
					if (!Workspace.Privileges.HasPrivilege(item, Privilege.ExplicitlyUnlockDoor))
					{
						return false;
					}
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Executes the action
		/// </summary>
		/// <param name="context">contextual action context</param>
		/// <returns>has been handled correctly</returns>
		public override bool Execute(ISystemStatusContextualActionContext context)
		{
			if (Proxy != null && Proxy.IsLoggedOn)
			{
				// Only entities that resolve as doors for the impersonated user are kept here, so
				// other or inaccessible selections are never unlocked.
				List<Guid> doorGuids = new List<Guid>();
				EntityGuidQuery entityGuidQuery = new EntityGuidQuery();
				foreach (Guid selectedEntity in context.SelectedEntities)
				{
					IBODoor door = Proxy.GetSecureEntity<IBODoor>(selectedEntity, context.Provider.UserToImpersonate);
					if (door != null)
					{
						doorGuids.Add(door.EntityGuid);
						entityGuidQuery.AddQuery(door.EntityGuid, EntityType.Door, ValidFlags.Obsolete);
					}
				}
				Proxy.EntityManager.ExecuteEntityQuery(entityGuidQuery);
				// A fresh query is started so the next stage requests only the access points, not
				// the doors again.
				entityGuidQuery = new EntityGuidQuery();
				foreach (Guid doorGuid in doorGuids)
				{
					IBODoor door = Proxy.GetSecureEntity<IBODoor>(doorGuid, context.Provider.UserToImpersonate);
					if (door == null)
					{
						continue;
					}
					foreach (Guid child in door.Children)
					{
						IBOAccessPoint accessPoint = Proxy.GetSecureEntity<IBOAccessPoint>(child, context.Provider.UserToImpersonate);
						if (accessPoint != null)
						{
							entityGuidQuery.AddQuery(accessPoint.EntityGuid, accessPoint.Type, ValidFlags.Name | ValidFlags.Control);
						}
					}
				}
				Proxy.EntityManager.ExecuteEntityQuery(entityGuidQuery);
				entityGuidQuery = new EntityGuidQuery();
				foreach (Guid doorGuid in doorGuids)
				{
					IBODoor door = Proxy.GetSecureEntity<IBODoor>(doorGuid, context.Provider.UserToImpersonate);
					if (door == null)
					{
						continue;
					}
					foreach (Guid child in door.Children)
					{
						IBOAccessPoint accessPoint = Proxy.GetSecureEntity<IBOAccessPoint>(child, context.Provider.UserToImpersonate);
						if (accessPoint != null)
						{
							// Each access point's Device is queried as a reader, not the access
							// point itself.
							entityGuidQuery.AddQuery(accessPoint.Device, EntityType.Reader, ValidFlags.Name | ValidFlags.Control);
						}
					}
				}
				Proxy.EntityManager.ExecuteEntityQuery(entityGuidQuery);
				Proxy.EntityManager.BeginEntityQuery(entityGuidQuery);
				// With no resolved doors, no transaction is opened, yet the method still returns
				// true.
				if (doorGuids.Count > 0)
				{
					// Every ForceOpenDoor call below shares this transaction id until
					// EndEventTransaction closes it.
					int transactionId = Proxy.EventManager.BeginEventTransaction();
					foreach (Guid doorGuid in doorGuids)
					{
						IBODoor door = Proxy.GetSecureEntity<IBODoor>(doorGuid, context.Provider.UserToImpersonate);
						if (door != null)
						{
							door.ForceOpenDoor(transactionId);
						}
					}
					Proxy.EventManager.EndEventTransaction(transactionId);
					// When the system configuration demands it, DoorHelper is asked for an
					// incident report on the explicit-unlock event covering all resolved doors.
					if (Proxy.EntityManager.SystemConfiguration.ForceIncidentToOverrideDoor)
					{
						DoorHelper.ForceUserToWriteIndicentReport(Workspace, EventType.ExplicitDoorUnlocked, doorGuids);
					}
				}
				return true;
			}
			return false;
		}
	}
}
