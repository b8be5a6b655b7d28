// Written from its callers in 054 (the event-to-action editor sets the entity shown; the client's action handler checks
// the user may see it and the analog monitor it goes to, the recipient).
using System;

namespace Lantedor.Synergis.Routables.Actions
{
    public class DisplayOnAnalogMonitorAction : Lantedor.Synergis.Routables.Actions.Action
    {
        /// <summary>The entity (a camera) the analog monitor shows; Guid.Empty for none.</summary>
        public Guid EntityId { get; set; }
    }
}
