using System;
using System.Linq;
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Windows.Controls;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
	/// <summary>
	/// Helper class for unit synchronization
	/// </summary>
	public static class UnitSynchronizationHelper
	{
		/// <summary>
		/// Asks the user confirmation.
		/// </summary>
		/// <returns>
		/// If yes, returns true; otherwise false.
		/// </returns>
		public static bool AskUserConfirmation()
		{
			// Returns true only when the user picks the Ok answer; any other choice returns false.
			return EmoMessageBox.Show(TLanguage.GetString(8092),
				string.Empty,
				TLanguage.GetString(25),
				TLanguage.GetString(18),
				EmoMessageBoxImage.Warning,
				EmoMessageBoxInput.Ok).Input == EmoMessageBoxInput.Ok;
		}

		/// <summary>
		/// Validates the scheduled unit restart.
		/// </summary>
		/// <param name="doorId">The door identifier.</param>
		/// <param name="proxy">The proxy.</param>
		/// <returns>True if validated</returns>
		public static bool ValidateUnitTaskRestart(Guid doorId, IDatastoreProxy proxy)
		{			
			// With no door guid, or a door that cannot be found, nothing needs confirming and true
			// is returned.
			if (doorId == Guid.Empty)
			{
				return true;
			}

			IBODoor door = proxy.EntityManager.GetEntity<IBODoor>(doorId);
			if (door == null)
			{
				return true;
			}
			return ValidateUnitTaskRestart(door, proxy);
		}

		/// <summary>
		/// Validates the unit restart due to a schedule modification.
		/// </summary>
		/// <param name="schedule">The schedule.</param>
		/// <param name="proxy">The proxy.</param>
		/// <returns>True if validated</returns>
		public static bool ValidateUnitTaskRestart(IBOSchedule schedule, IDatastoreProxy proxy)
		{			
			Guard.NotNull(schedule, "schedule");
			Guard.NotNull(proxy, "proxy");

			WFEntityQueryResult result;

			bool needToWarnUser;

			EntityTypeQuery query = new EntityTypeQuery();
			query.QueryTypeData.Add(new EntityTypeQueryData(EntityType.AccessPointGroup));
			result = proxy.EntityManager.ExecuteEntityQuery(query);
			if (!result.Successful)
			{
				//If something is wrong with executing entity query, reestart the unit
				needToWarnUser = true;
			}
			else
			{
				EntityGuidQuery guidQuery = new EntityGuidQuery();
				result.Results.ForEach(guid => guidQuery.AddQuery(guid, EntityType.AccessPointGroup, ValidFlags.Units));

				proxy.EntityManager.ExecuteEntityQuery(guidQuery);

				needToWarnUser = result.Results.Select(groupId => proxy.EntityManager.GetEntity<IBOAccessPointGroup>(groupId)).
					Any(group => group == null || group.Units.Select(unitId => proxy.EntityManager.GetEntity<IBOAccessControlUnit>(unitId)).
						Any(unit => unit == null || unit.OfflineSyncMode == OfflineSynchronizationMode.None));
			}
			if (!needToWarnUser)
			{
				return true;
			}

			return AskUserConfirmation();
		}

		/// <summary>
		/// Validates the unit restart due to door modification.
		/// </summary>
		/// <param name="door">The door.</param>
		/// <param name="proxy">The proxy.</param>
		public static bool ValidateUnitTaskRestart(IBOAccessPointGroup door, IDatastoreProxy proxy)
		{			
			Guard.NotNull(door, "doorId");
			Guard.NotNull(proxy, "proxy");

			if (door.Units.Select(unitId => proxy.EntityManager.GetEntity<IBOAccessControlUnit>(unitId)).
				All(unit => unit != null && unit.OfflineSyncMode != OfflineSynchronizationMode.None))
			{
				//No need to warn the user if we don't need to restart the unit.
				return true;
			}

			return AskUserConfirmation();
		}
	}
}
