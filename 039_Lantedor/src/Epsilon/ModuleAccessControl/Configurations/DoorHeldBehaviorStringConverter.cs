namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    using Lantedor.Sentinel.Resources;
    using Synergis.Common.Interfaces.DatastoreProxy.Entities;

    /// <summary>
    /// Converts a door held behavior to and from its display name.
    /// </summary>
    public class DoorHeldBehaviorStringConverter : IValueConverter
    {
        /// <summary>
        /// Converts a <see cref="DoorHeldBehavior"/> to string.
        /// </summary>
        /// <param name="value">Value to convert. Must be a <see cref="DoorHeldBehavior"/>.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Parameter</param>
        /// <param name="culture">Culture.</param>
        /// <returns>Name of reader buzzer behavior.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a DoorHeldBehavior, including null, shows as an empty label.
            if (!(value is DoorHeldBehavior))
            {
                return string.Empty;
            }

            // The stored value is first reduced to its buzzer part, so only the buzzer choice
            // decides which label is shown.
            DoorHeldBehavior desiredDoorHeldBehaviorValue = ((DoorHeldBehavior)value).GetReaderBuzzerBehavior();
            if (desiredDoorHeldBehaviorValue == DoorHeldBehavior.SoundLocalBuzzer)
            {
                return TLanguage.GetString(9958);
            }
            
            if (desiredDoorHeldBehaviorValue == DoorHeldBehavior.SoundInterfaceModuleBuzzer)
            {
                return TLanguage.GetString(9959);
            }
            
            // Behaviours with no buzzer label show as empty rather than failing the binding.
            return string.Empty;
        }

        /// <summary>
        /// Converts a string to <see cref="DoorHeldBehavior"/>.
        /// </summary>
        /// <param name="value">String to convert.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Parameter</param>
        /// <param name="culture">Culture.</param>
        /// <returns>The door held behavior.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-string value falls back to the local buzzer, unlike an unmatched string, which
            // gives None.
            if (!(value is string))
            {
                return DoorHeldBehavior.SoundLocalBuzzer;
            }
            
            string desiredSecurityLevel = value as string;
            // Matching is against the label for the current language, so it only round-trips with
            // text produced by Convert under the same language.
            if (desiredSecurityLevel == TLanguage.GetString(9958))
            {
                return DoorHeldBehavior.SoundLocalBuzzer;
            }
            
            if (desiredSecurityLevel == TLanguage.GetString(9959))
            {
                return DoorHeldBehavior.SoundInterfaceModuleBuzzer;
            }
            
            return DoorHeldBehavior.None;
        }
    }
}
