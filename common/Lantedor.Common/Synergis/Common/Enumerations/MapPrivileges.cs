using System;

namespace Lantedor.Synergis.Common.Enumerations
{
    // The privileges that 047's map items and field-of-view adorner check, written from those callers.
    public partial struct Privilege
    {
        /// <summary>Moving PTZ cameras.</summary>
        public static readonly Privilege BasicPtzOperations = new Privilege(new Guid("e86c846e-a176-4539-827a-64dc468a303e"));
        /// <summary>Changing the layers a map shows.</summary>
        public static readonly Privilege MapEditLayers = new Privilege(new Guid("c8e1583d-f2ba-4d05-a798-30cf0a631ad1"));
        /// <summary>Triggering alarms.</summary>
        public static readonly Privilege TriggerAlarm = new Privilege(new Guid("7be9b566-cc45-46e4-acf5-4804563a4cbc"));
    }
}
