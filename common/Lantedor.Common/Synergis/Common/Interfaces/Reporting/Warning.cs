// Written from its callers (040's visitor filter warns of a visitor that no longer exists; 049's filters hold their
// warnings as these).
namespace Lantedor.Synergis.Common.Interfaces.Reporting
{
    /// <summary>A warning a report filter shows under its title.</summary>
    public class Warning
    {
        public Warning(string title, string message, bool isBlocking)
        {
            Title = title;
            Message = message;
            IsBlocking = isBlocking;
        }

        public string Title { get; private set; }

        public string Message { get; private set; }

        /// <summary>True when the report cannot run while the warning stands.</summary>
        public bool IsBlocking { get; private set; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Title) ? Message : Title + ": " + Message;
        }
    }
}
