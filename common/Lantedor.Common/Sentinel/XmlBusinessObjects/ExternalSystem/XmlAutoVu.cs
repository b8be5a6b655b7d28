// Written from its callers in 045 (the LPR role's configuration).
using System;

namespace Lantedor.Sentinel.Common.XmlBusinessObjects.ExternalSystem
{
    [Serializable]
    public class XmlAutoVu
    {
        public XmlModulesSettings ModulesSettings { get; set; } = new XmlModulesSettings();

        /// <summary>How long parking events and sessions are kept.</summary>
        public TimeSpan ParkingZoneDataRetention { get; set; } = TimeSpan.FromDays(30);

        /// <summary>How long occupancy samples are kept.</summary>
        public TimeSpan OccupancyRetention { get; set; } = TimeSpan.FromDays(30);
    }
}
