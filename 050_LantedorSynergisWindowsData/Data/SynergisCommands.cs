// Written from its callers in 039 (the credential creation menu and the cardholder creator's commands).
using System.Windows.Input;

namespace Lantedor.Synergis.Windows.Data
{
    /// <summary>The client's routed commands, by the task group they serve.</summary>
    public static class SynergisCommands
    {
        public static class General
        {
            /// <summary>Shows the control whose type is the command's parameter.</summary>
            public static readonly RoutedCommand DisplayControl = new RoutedCommand(nameof(DisplayControl), typeof(General));
        }

        public static class SecurityDesk
        {
            /// <summary>Prints a paper badge of the cardholder.</summary>
            public static readonly RoutedCommand PrintPaperBadge = new RoutedCommand(nameof(PrintPaperBadge), typeof(SecurityDesk));
        }
    }
}
