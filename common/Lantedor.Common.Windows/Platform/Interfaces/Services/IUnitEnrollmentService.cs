using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Lantedor.Platform.UnitDiscovery;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Routables.Actions.Unit;

namespace Lantedor.Platform.Interfaces.Services
{
    /// <summary>
    /// The workspace's unit enrolment service: the units discovery found, the extensions (drivers) of each unit type, and
    /// the enrolments the enrollers start. The client application registers it in the workspace's services.
    /// </summary>
    public interface IUnitEnrollmentService
    {
        IEnumerable<DiscoveredUnit> DiscoveredUnits { get; }
        /// <summary>The enrollers the modules registered, one a unit type.</summary>
        IEnumerable<Lantedor.Platform.Interfaces.UnitDiscovery.IUnitEnroller> UnitEnrollers { get; }
        event NotifyCollectionChangedEventHandler DiscoveredUnitsChanged;
        /// <summary>The extensions of the unit type that implement T.</summary>
        IEnumerable<T> GetExtensions<T>(UnitType unitType) where T : class;
        /// <summary>Tells the service an enroller sent the role an enrolment (to show it among the pending ones).</summary>
        void NotifyAddUnitAction(IBORole role, AddUnitInfo unitInfo, Guid partition, Guid user, Guid application, bool isManualAdd);

        /// <summary>The maker whose extension this is; null when none is installed.</summary>
        string GetManufacturerName(Guid extensionId);

        /// <summary>Whether the unit's firmware may be upgraded from here (its extension, address and port, and whether it says it can).</summary>
        bool CanUpgrade(Guid unitId, Guid extensionId, System.Net.IPAddress address, int commandPort, bool firmwareUpgradeSupported);

        /// <summary>Whether the discovered unit may be restarted from here.</summary>
        bool CanRebootUnit(DiscoveredUnit unit);
    }
}
