// Written from its caller in 039 (the antipassback exemption's action handler checks who may send it).
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Routables.Actions
{
    /// <summary>Exempts one entity (a cardholder or group), or everyone, from antipassback.</summary>
    public class AntipassbackExemptionAction : Action
    {
        public AntipassbackExemptionAction()
        {
            ActionType = ActionType.InitiateAntiPassbackExemption;
        }

        public Guid EntityToExempt { get; set; }

        public bool ExemptEveryone { get; set; }
    }
}
