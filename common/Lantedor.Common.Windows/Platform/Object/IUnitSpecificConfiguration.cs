// Written from its callers in 054 (the video unit's property page hands it on as the unit extension's configuration).
using System;
using Lantedor.Synergis.Common.Interfaces.Unit;

namespace Lantedor.Platform.Object
{
    /// <summary>A unit extension's settings of one unit: the unit's id and capabilities are given before its XML.</summary>
    public interface IUnitSpecificConfiguration : IUnitExtensionConfiguration
    {
        Guid UnitGuid { get; set; }
        string SpecificCapabilitiesXml { get; set; }
    }
}
