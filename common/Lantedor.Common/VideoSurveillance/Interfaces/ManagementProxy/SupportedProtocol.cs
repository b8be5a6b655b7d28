// Written from its callers in 054 (the camera hardware page lists the analog PTZ protocols a protocol builder
// supports, sorted, and stores the chosen one's legacy id on the camera).
using System;

namespace Lantedor.VideoSurveillance.Interfaces.ManagementProxy
{
    /// <summary>An analog PTZ protocol a protocol builder supports: its legacy id and name. Protocols sort by id.</summary>
    public class SupportedProtocol : IComparable<SupportedProtocol>, IComparable
    {
        public int LegacyProtocolId { get; set; }

        public string ProtocolName { get; set; }

        public int CompareTo(SupportedProtocol other)
        {
            return other == null ? 1 : LegacyProtocolId.CompareTo(other.LegacyProtocolId);
        }

        int IComparable.CompareTo(object obj)
        {
            return CompareTo(obj as SupportedProtocol);
        }

        public override string ToString()
        {
            return ProtocolName;
        }
    }
}
