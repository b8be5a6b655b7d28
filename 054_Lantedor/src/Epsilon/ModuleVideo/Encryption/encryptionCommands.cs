using System.Windows.Input;

namespace Lantedor.Epsilon.ModuleVideo.Encryption
{
    /// <summary>
    /// Encryption command class
    /// </summary>
    public sealed class EncryptionCommands
    {

/******************************************************************************
 * STATIC
 ******************************************************************************/
#region Static

        static readonly RoutedUICommand s_cancelRemainingCommand;
        /// <summary>
        /// The constructor gives each command its display text, so the context menu items bound to
        /// these commands need no header of their own.
        /// </summary>
        static readonly RoutedUICommand s_cancelSelectionCommand;
        /// <summary>
        /// Command to cancel remaining encryption items
        /// </summary>
        public static RoutedUICommand CancelRemaining { get { return s_cancelRemainingCommand; } }
        /// <summary>
        /// Command to cancel selected encryptions
        /// </summary>
        public static RoutedUICommand CancelSelection { get { return s_cancelSelectionCommand; } }

        /// <summary>
        /// EncryptionCommands static construction
        /// </summary>
        static EncryptionCommands()
        {
            // create commands with command text
            s_cancelSelectionCommand = new RoutedUICommand("Cancel selection", "CancelSelection", typeof(EncryptionCommands));
            // Both commands are owned by EncryptionCommands. The dialog supplies their CanExecute
            // and Executed handlers through its command bindings.
            s_cancelRemainingCommand = new RoutedUICommand("Cancel remaining", "CancelRemaining", typeof(EncryptionCommands));
        } // EncryptionCommands

#endregion
    } // EncryptionCommands
} // Lantedor.Epsilon.ModuleVideo.Encryption
