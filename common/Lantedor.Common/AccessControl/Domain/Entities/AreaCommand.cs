using System;

namespace Lantedor.AccessControl.Domain.Entities
{
    /// <summary>A command to an area's people count (antipassback).</summary>
    public abstract class AreaCommand
    {
        public sealed class ResetPeopleCount : AreaCommand
        {
        }

        /// <summary>Counts the cardholder in the area (true) or takes them out.</summary>
        public sealed class ModifyPeopleCount : AreaCommand
        {
            public ModifyPeopleCount(Guid cardholder, bool inAccess)
            {
                Cardholder = cardholder;
                InAccess = inAccess;
            }

            public Guid Cardholder { get; }
            public bool InAccess { get; }
        }
    }
}
