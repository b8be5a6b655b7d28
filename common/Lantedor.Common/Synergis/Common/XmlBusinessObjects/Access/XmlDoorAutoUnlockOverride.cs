using System;
using Lantedor.Synergis.Common.Interfaces.AccessManager;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.Access
{
    /// <summary>A door's unlock schedule override as the Directory stores it.</summary>
    [Serializable]
    public class XmlDoorAutoUnlockOverride : IDoorAutoUnlockOverride
    {
        public bool IsUnlocking { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
    }
}
