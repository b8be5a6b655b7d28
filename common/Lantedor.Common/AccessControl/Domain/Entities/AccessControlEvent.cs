// Written from its callers in 037 (the Access Manager role's own events, applied to its state).
using System;

namespace Lantedor.AccessControl.Domain.Entities
{
    /// <summary>Something that happened to an access control entity, and when (UTC).</summary>
    public abstract class AccessControlEvent
    {
        protected AccessControlEvent(Guid entity, DateTime timestampUtc)
        {
            Entity = entity;
            TimestampUtc = timestampUtc;
        }

        /// <summary>The entity the event is about.</summary>
        public Guid Entity { get; }

        public DateTime TimestampUtc { get; }
    }
}
