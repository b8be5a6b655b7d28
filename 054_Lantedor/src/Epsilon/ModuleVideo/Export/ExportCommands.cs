/*
 * Defines six WPF routed UI commands for video export, each created once in the static constructor
 * and exposed through a read-only static property. Every command gets a display text, a name and
 * ExportCommands as its owner type. The class executes nothing itself, so each command only does
 * something where a CommandBinding for it is attached.
 */
using System.Windows.Input;

namespace Lantedor.Epsilon.ModuleVideo.Export
{
    /// <summary>
    /// Export Video commands
    /// </summary>
    public sealed class ExportCommands
    {
        #region Private fields

        /// <summary>
        /// These fields are readonly and are set only in the static constructor, so every property
        /// always returns the same instance.
        /// </summary>
        private static readonly RoutedUICommand s_cancelAPCopyCommand;

        private static readonly RoutedUICommand s_cancelRemainingCommand;
        private static readonly RoutedUICommand s_cancelSelectionCommand;

        private static readonly RoutedUICommand s_clearSelectedCommand;

        private static readonly RoutedUICommand s_clearAllCommand;

        private static readonly RoutedUICommand s_showSubsequencesResults;

        #endregion

        #region Properties

        /// <summary>
        /// Cancel archive player copy command
        /// </summary>
        public static RoutedUICommand CancelAPCopy => s_cancelAPCopyCommand;

        /// <summary>
        /// Cancel remaining camera being exported command
        /// </summary>
        public static RoutedUICommand CancelRemaining => s_cancelRemainingCommand;

        /// <summary>
        /// Cancel camera being exported command
        /// </summary>
        public static RoutedUICommand CancelSelection => s_cancelSelectionCommand;

        /// <summary>
        /// Clear selected cameras command
        /// </summary>
        public static RoutedUICommand ClearSelected => s_clearSelectedCommand;

        /// <summary>
        /// Clear all cameras command
        /// </summary>
        public static RoutedUICommand ClearAll => s_clearAllCommand;

        /// <summary>
        /// Show subsequences results
        /// </summary>
        public static RoutedUICommand ShowSubsequencesResults => s_showSubsequencesResults;

        #endregion

        /// <summary>
        /// Runs once, before the first access to any static member. Command bindings match on the
        /// command instance, so sharing one instance per command lets a binding in one place catch
        /// an invocation from another.
        /// </summary>
        static ExportCommands()
        {
            // The first argument is the display text, which WPF shows, for example, as the header
            // of a MenuItem bound to the command that has no header of its own.
            s_cancelAPCopyCommand = new RoutedUICommand("Cancel archive player copy", "CancelAPCopy",
                                                        typeof(ExportCommands));
            s_cancelSelectionCommand = new RoutedUICommand("Cancel selection", "CancelSelection", typeof(ExportCommands));
            s_cancelRemainingCommand = new RoutedUICommand("Cancel remaining", "CancelRemaining", typeof(ExportCommands));

            s_clearSelectedCommand = new RoutedUICommand("Clear selected", "ClearSelected", typeof(ExportCommands));
            s_clearAllCommand = new RoutedUICommand("Clear all ", "ClearAll", typeof(ExportCommands));

            s_showSubsequencesResults = new RoutedUICommand("Show subsequences results", "ShowSubsequencesResults",
                                                            typeof(ExportCommands));
        }
    }
}
