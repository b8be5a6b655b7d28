// Written from their callers (IOmnicastArchiver, ArchiveTransferManager, ArchiverAgent).
using Lantedor.Archiver.Common.HeathMonitoring;

namespace Lantedor.Archiver.Common.Interfaces
{
    /// <summary>A health event of the recording engine or the transfers, under its context name.</summary>
    public class OmnicastArchiverHealthEventArgs : System.EventArgs
    {
        public OmnicastArchiverHealthEventArgs(string healthEvent, string title, string description, HealthMessageType type)
        {
            HealthEvent = healthEvent;
            Title = title;
            Description = description;
            Type = type;
        }

        public string HealthEvent { get; private set; }
        public string Title { get; private set; }
        public string Description { get; private set; }
        public HealthMessageType Type { get; private set; }
    }

    /// <summary>Clears the health messages whose context contains the text.</summary>
    public class OmnicastArchiverClearHealthEventArgs : System.EventArgs
    {
        public OmnicastArchiverClearHealthEventArgs(string containing)
        {
            Containing = containing;
        }

        public string Containing { get; private set; }
    }
}
