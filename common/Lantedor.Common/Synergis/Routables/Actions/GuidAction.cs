// Written from its callers in 037 (the Access Manager carries it out).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Actions
{
    /// <summary>An action whose setting is one entity (the output behavior of a trigger-output, the unit of a synchronization).</summary>
    public class GuidAction : Action
    {
        public Guid GuidPayload { get; set; }
    }
}
