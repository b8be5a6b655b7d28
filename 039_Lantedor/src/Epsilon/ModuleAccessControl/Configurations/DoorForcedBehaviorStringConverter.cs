namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    using Lantedor.Sentinel.Resources;
    using Synergis.Common.Interfaces.DatastoreProxy.Entities;

    /// <summary>
    /// Converts a door forced behavior to and from its display name.
    /// </summary>
    public class DoorForcedBehaviorStringConverter : IValueConverter
    {
        /// <summary>
        /// Converts a <see cref="DoorForcedBehavior"/> to string.
        /// </summary>
        /// <param name="value">Value to convert. Must be a <see cref="DoorForcedBehavior"/>.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Parameter</param>
        /// <param name="culture">Culture.</param>
        /// <returns>Name of door forced behavior.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a DoorForcedBehavior, including null, shows as an empty label.
            if (!(value is DoorForcedBehavior))
            {
                return string.Empty;
            }

            // The stored value is reduced to its buzzer part before matching. The ToggleFormC
            // check below only matches if that reduction keeps the value.
            DoorForcedBehavior desiredDoorForcedBehaviorValue = ((DoorForcedBehavior)value).GetReaderBuzzerBehavior();
            if (desiredDoorForcedBehaviorValue == DoorForcedBehavior.SoundLocalBuzzer)
            {
                return TLanguage.GetString(9958);
            }
            
            if (desiredDoorForcedBehaviorValue == DoorForcedBehavior.SoundInterfaceModuleBuzzer)
            {
                return TLanguage.GetString(9959);
            }

            if (desiredDoorForcedBehaviorValue == DoorForcedBehavior.ToggleFormC)
            {
                // The output toggle label is the only one here that is not shared with the door
                // held converter.
                return TLanguage.GetString(10039);
            }

            return string.Empty;
        }

        /// <summary>
        /// Converts a string to <see cref="DoorForcedBehavior"/>.
        /// </summary>
        /// <param name="value">String to convert.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Parameter</param>
        /// <param name="culture">Culture.</param>
        /// <returns>The door forced behavior.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-string value gives None, unlike the door held converter, which falls back to
            // the local buzzer.
            if (!(value is string))
            {
                return DoorForcedBehavior.None;
            }
            
            string desiredSecurityLevel = value as string;
            // The labels are compared against the current language's text, so a label made under
            // another language converts to None.
            if (desiredSecurityLevel == TLanguage.GetString(9958))
            {
                return DoorForcedBehavior.SoundLocalBuzzer;
            }

            if (desiredSecurityLevel == TLanguage.GetString(9959))
            {
                return DoorForcedBehavior.SoundInterfaceModuleBuzzer;
            }

            if (desiredSecurityLevel == TLanguage.GetString(10039))
            {
                return DoorForcedBehavior.ToggleFormC;
            }

            // Text that matches no label clears the behaviour to None.
            return DoorForcedBehavior.None;
        }
    }
}
