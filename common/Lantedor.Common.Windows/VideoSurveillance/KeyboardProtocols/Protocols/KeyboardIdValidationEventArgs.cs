// Written from its callers in 054 (CctvExternalKeyboard asks, CctvKeyboardService answers in IsValid).
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.VideoSurveillance.KeyboardProtocols.Protocols
{
    /// <summary>Asks whether a number keyed in names an entity of the type.</summary>
    public class KeyboardIdValidationEventArgs : EventArgs
    {
        public KeyboardIdValidationEventArgs(uint id, EntityType typeOfIdToCheck)
        {
            Id = id;
            TypeOfIdToCheck = typeOfIdToCheck;
        }

        public uint Id { get; }

        public EntityType TypeOfIdToCheck { get; }

        /// <summary>Set by the handler: true when an entity of that type has that number.</summary>
        public bool IsValid { get; set; }
    }
}
