// Written from its callers in 054 (the analog monitor controller drives the content of a monitor: what it shows, its
// sequencing, and the commands it passes on to the source shown).
using System;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>An analog monitor shown in a tile, and the source it shows.</summary>
    public interface IAnalogMonitorContent : ITileContentGroup
    {
        Guid AnalogMonitor { get; }

        /// <summary>The content of the source the monitor shows, or null.</summary>
        ITileContent SourceContent { get; set; }

        bool SequencingStarted { get; set; }

        event EventHandler StartSequencingEvent;

        event EventHandler StopSequencingEvent;

        event EventHandler NextContentEvent;

        event EventHandler PreviousContentEvent;

        /// <summary>Raised when another content is shown.</summary>
        event EventHandler CurrentChanged;

        void ClearSubContents();

        void AddEmptySubContent();

        /// <summary>The entity the monitor was last connected to, kept with the tile to connect it again.</summary>
        Guid ConnectedEntity { get; set; }
    }
}
