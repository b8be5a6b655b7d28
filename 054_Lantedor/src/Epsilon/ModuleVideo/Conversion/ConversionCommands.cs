/*
 * Exposes two WPF routed UI commands for the conversion UI, cancel-selected and clear-selected, as
 * static read-only properties. Views and command bindings can refer to them. The static
 * constructor creates each command once with this type as owner, so every read of a property
 * returns the same instance.
 */
using System.Reflection;
using System.Windows.Input;

using Lantedor.VideoSurveillance.BusinessObjects;

namespace Lantedor.Epsilon.ModuleVideo.Conversion
{
    /// <summary>
    /// Groups commands related to the Conversion UI.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public sealed class ConversionCommands
    {
        #region Constructors
        static ConversionCommands()
        {
            // The first argument is the display text, the second is the command name, and the
            // third is the owning type. Command bindings match on the instance, not on these
            // strings.
            s_cmdCancelSelected = new RoutedUICommand("Cancel selected", "CancelSelected", typeof(ConversionCommands));
            s_cmdClearSelected = new RoutedUICommand("Clear selected", "ClearSelected", typeof(ConversionCommands));
        }
        #endregion

        #region Command Properties
        private static readonly RoutedUICommand s_cmdCancelSelected;
        /// <summary>
        /// Gets the CancelSelected command.
        /// </summary>
        public static RoutedUICommand CancelSelected
        {
            get { return s_cmdCancelSelected; }
        }

        private static readonly RoutedUICommand s_cmdClearSelected;
        /// <summary>
        /// Gets the ClearSelected (remove) command.
        /// </summary>
        public static RoutedUICommand ClearSelected
        {
            get { return s_cmdClearSelected; }
        }
        #endregion
    }
}
