// Written from its callers in 054 (the video unit enroller opens its manual add dialog filled from it).
using System;
using System.Net;
using Lantedor.Synergis.Common.Interfaces.Unit;

namespace Lantedor.VideoSurveillance.UnitDiscovery
{
    /// <summary>What a manual add of a video unit starts from: the maker, where the unit is, and the archiver and area.</summary>
    public class AddVideoUnitConfig : AddUnitConfig
    {
        public string ManufacturerName { get; set; }

        public IPAddress IpAddress { get; set; }

        public int DiscoveryPort { get; set; }

        public int CommandPort { get; set; }

        /// <summary>The archiver the unit is added to.</summary>
        public Guid Role { get; set; }

        /// <summary>The area the unit is added in.</summary>
        public Guid Area { get; set; }

        /// <summary>True when the dialog must show the unit's own settings (a discovered unit's).</summary>
        public bool ForceSpecificUnitConfig { get; set; }
    }
}
