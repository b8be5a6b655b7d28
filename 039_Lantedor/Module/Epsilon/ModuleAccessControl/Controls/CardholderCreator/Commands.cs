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
    }
}
