using System;

namespace Lantedor.Synergis.Common.Interfaces.AccessManager
{
    /// <summary>A unit's IO linker event (by message id) that tells a zone's state, and the event logged for it.</summary>
    public interface IZoneLinkingMapping
    {
        string MessageId { get; }

        Guid ZoneGuid { get; }

        int EventId { get; }
    }
}
