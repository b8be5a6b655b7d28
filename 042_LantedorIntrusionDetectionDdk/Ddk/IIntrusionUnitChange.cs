/*
 * Contract for panel-level changes: read-only identifier, time and unique id, plus settable
 * AlarmPanel and IBOIntrusionUnit references on the same change.
 */
using System;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>A change of the alarm panel itself.</summary>
    public interface IIntrusionUnitChange : IChange
    {
        AlarmPanel AlarmPanel { get; set; }
        IBOIntrusionUnit BoIntrusionUnit { get; set; }
        string IntrusionUnitIdentifier { get; }
        DateTime Timestamp { get; }
        string UniqueId { get; }
    }
}
