// Written from 039's callers (the door's property page and its converters): what a door does when it is
// forced open. Flags: the reader buzzer behaviors, and Disabled when the door sends no event. Only distinct
// bits are needed; the numbers are not known.
using System;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    [Flags]
    public enum DoorForcedBehavior
    {
        None = 0,

        /// <summary>The door sends no event.</summary>
        Disabled = 1,

        SoundLocalBuzzer = 2,

        SoundInterfaceModuleBuzzer = 4,
        /// <summary>Toggles the door's form C output.</summary>
        ToggleFormC = 8,
    }
}
