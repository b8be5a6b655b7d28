using System;

namespace ONVIFUnitDriver.Events
{
    /// <summary>
    /// Describes the input pin state supported by the device
    /// </summary>
    [Flags]
    public enum InputPinStateType
    {
        /// <summary>
        /// Defines that device will not notify the unit driver about any kind of state
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Defines that device the device notifies only about it's active or normal state. It doesn't notify about inactive state separately
        /// </summary>
        ActiveNormal = 1,
        /// <summary>
        /// Defines that device notifies about it's active and inactive states explicitly
        /// </summary>
        OpenClose = 2,
        /// <summary>
        /// Defines that device supports both kinds of notification
        /// </summary>
        Both = 3,
    }
}
