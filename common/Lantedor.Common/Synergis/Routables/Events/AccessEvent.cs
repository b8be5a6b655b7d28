// Written from its caller in 039 (the door credential reader takes the credential of an access granted or denied event
// at the door it watches).
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Routables.Events
{
    /// <summary>An access granted or denied at an access point (the event's source), with the credentials presented.</summary>
    public class AccessEvent : Event
    {
        /// <summary>The credential entities presented, first the one read.</summary>
        public List<Guid> Credentials { get; } = new List<Guid>();
    }
}
