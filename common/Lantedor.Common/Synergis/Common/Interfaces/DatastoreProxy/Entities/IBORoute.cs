using System;
using Lantedor.Sentinel.Common.Config.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>A network route between two networks: the transports it is configured with and those a test found, each way.</summary>
    public interface IBORoute : IBOEntity
    {
        Guid EndPoint1 { get; }

        Guid EndPoint2 { get; }

        NetworkTransports SupportedTransports { get; }

        NetworkTransports DetectedTransportsFrom1To2 { get; set; }

        NetworkTransports DetectedTransportsFrom2To1 { get; set; }
    }
}
