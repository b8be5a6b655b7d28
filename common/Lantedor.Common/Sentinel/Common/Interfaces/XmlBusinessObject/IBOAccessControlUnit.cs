using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Lantedor.Sentinel.Common.XmlBusinessObjects.Unit;
using Lantedor.Synergis.Common.Interfaces.AccessManager;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Sentinel.Common.Interfaces.XmlBusinessObject
{
    /// <summary>An access-control unit entity (a door controller) as its extension reads and updates it.</summary>
    public interface IBOAccessControlUnit : IBOEntity
    {
        IEnumerable<Guid> Doors { get; }

        IEnumerable<Guid> Elevators { get; }

        IEnumerable<Guid> InterfaceModules { get; }

        ReadOnlyCollection<IZoneLinkingMapping> ZoneLinkingMappings { get; }

        /// <summary>Sets the unit's statistic of that number.</summary>
        void UpdateStats(int statistic, UnitStatisticsEntry entry);
    }
}
