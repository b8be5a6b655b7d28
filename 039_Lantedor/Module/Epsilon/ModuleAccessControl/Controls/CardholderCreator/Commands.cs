// Written from its callers (the cardholder creator's XAML command bindings and buttons, and its code-behind): the
// creator's own routed commands, which its command bindings handle.
using System.Windows.Input;

namespace Lantedor.Epsilon.ModuleAccessControl.Controls.CardholderCreator
{
    public static class Commands
    {
        /// <summary>Saves the cardholder (the creator's OnCommandSaveExecuted).</summary>
        public static readonly RoutedUICommand Save = new RoutedUICommand(nameof(Save), nameof(Save), typeof(Commands));

        /// <summary>Closes the creator, asking first about unsaved changes unless the parameter is true.</summary>
        public static readonly RoutedUICommand Close = new RoutedUICommand(nameof(Close), nameof(Close), typeof(Commands));

        /// <summary>Edits the credential given as parameter.</summary>
        public static readonly RoutedUICommand EditCredential = new RoutedUICommand(nameof(EditCredential), nameof(EditCredential), typeof(Commands));

        /// <summary>Adds a credential to the cardholder (the parameter names how: new, existing, manual...).</summary>
        public static readonly RoutedUICommand AddCredential = new RoutedUICommand(nameof(AddCredential), nameof(AddCredential), typeof(Commands));

        /// <summary>Assigns a temporary credential to the cardholder.</summary>
        public static readonly RoutedUICommand AssignTemporaryCredential = new RoutedUICommand(nameof(AssignTemporaryCredential), nameof(AssignTemporaryCredential), typeof(Commands));

        /// <summary>Removes the credential given as parameter from the cardholder.</summary>
        public static readonly RoutedUICommand RemoveCredential = new RoutedUICommand(nameof(RemoveCredential), nameof(RemoveCredential), typeof(Commands));

        /// <summary>Saves the cardholder, then closes the creator.</summary>
        public static readonly RoutedUICommand SaveAndClose = new RoutedUICommand(nameof(SaveAndClose), nameof(SaveAndClose), typeof(Commands));

        /// <summary>Saves the cardholder, then shows the next one.</summary>
        public static readonly RoutedUICommand SaveAndNext = new RoutedUICommand(nameof(SaveAndNext), nameof(SaveAndNext), typeof(Commands));

        /// <summary>Saves the cardholder, then shows the previous one.</summary>
        public static readonly RoutedUICommand SaveAndPrevious = new RoutedUICommand(nameof(SaveAndPrevious), nameof(SaveAndPrevious), typeof(Commands));

        /// <summary>Fills the visitor from an archived visitor that matches.</summary>
        public static readonly RoutedUICommand MatchWithArchivedVisitor = new RoutedUICommand(nameof(MatchWithArchivedVisitor), nameof(MatchWithArchivedVisitor), typeof(Commands));
    }
}
