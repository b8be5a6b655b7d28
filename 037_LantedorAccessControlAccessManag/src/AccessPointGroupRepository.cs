/*
 * Resolves a GUID to an access point group by asking the door, zone, area and elevator
 * repositories in that order and returning the first one that knows it. The asynchronous interface
 * method wraps this same synchronous lookup.
 */
#pragma warning disable CA1062 // Validate arguments of public methods
using Lantedor.AccessControl.Domain.Interfaces;
using System;
using System.Threading.Tasks;

namespace Lantedor.AccessControl.AccessManager
{
	/// <summary>
	/// Class that manages all operations on Access Point Groups.
	/// </summary>
	public class AccessPointGroupRepository : IAccessPointGroupRepository
	{
		private readonly IAreaRepository m_areaRepository;
		private readonly IDoorRepository m_doorRepository;
		private readonly IElevatorRepository m_elevatorRepository;
		private readonly IZoneRepository m_zoneRepository;

		/// <summary>
		/// Initializes a new instance of the <see cref="AccessPointGroupRepository"/> class.
		/// </summary>
		/// <param name="areaRepository">Area repository.</param>
		/// <param name="doorRepository">Door repository.</param>
		/// <param name="elevatorRepository">Elevator repository.</param>
		/// <param name="zoneRepository">Zone repository.</param>
		public AccessPointGroupRepository(IAreaRepository areaRepository, IDoorRepository doorRepository, IElevatorRepository elevatorRepository, IZoneRepository zoneRepository)
		{
			m_areaRepository = areaRepository;
			m_doorRepository = doorRepository;
			m_elevatorRepository = elevatorRepository;
			m_zoneRepository = zoneRepository;
		}

		/// <inheritdoc />
		public IAccessPointGroup GetAccessPointGroupByGuidUnsafe(Guid guid)
		{
			// The order of the checks sets priority: if a GUID were known to more than one
			// repository, the door would win over the zone, the zone over the area, and so on.
			var door = m_doorRepository.GetDoorByGuidUnsafe(guid);
			if (door is not null)
			{
				return door;
			}

			var zone = m_zoneRepository.GetZoneByGuidUnsafe(guid);
			if (zone is not null)
			{
				return zone;
			}

			var area = m_areaRepository.GetAreaByGuidUnsafe(guid);
			if (area is not null)
			{
				return area;
			}

			var elevator = m_elevatorRepository.GetElevatorByGuidUnsafe(guid);
			if (elevator is not null)
			{
				return elevator;
			}

			// No repository matched, so callers must handle a null group.
			return null;
		}
		/// <summary>
		/// Task.FromResult returns a task that has already completed, so the lookup runs
		/// synchronously on the caller's thread.
		/// </summary>
		Task<IAccessPointGroup> IAccessPointGroupRepository.GetAccessPointGroupByGuid(Guid guid) => Task.FromResult(GetAccessPointGroupByGuidUnsafe(guid));
	}
}
