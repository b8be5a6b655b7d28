using System;
using Lantedor.Synergis.Common.Interfaces.AccessManager;

namespace Lantedor.Sentinel.Common.XmlBusinessObjects.Unit
{
    /// <summary>The pieces of a unit entity's XML that its extension reads.</summary>
    public static class XmlUnit
    {
        public class ZoneLinkingMapping : IZoneLinkingMapping
        {
            public ZoneLinkingMapping(string messageId, Guid zoneGuid, int eventId, bool onlyActiveTransition)
            {
                MessageId = messageId;
                ZoneGuid = zoneGuid;
                EventId = eventId;
                OnlyActiveTransition = onlyActiveTransition;
            }

            public string MessageId { get; private set; }

            public Guid ZoneGuid { get; private set; }

            public int EventId { get; private set; }

            /// <summary>The zone reacts to its input becoming active only.</summary>
            public bool OnlyActiveTransition { get; private set; }
        }
    }
}
