// Written from its callers in 049 and 048 (Tile, TileLayout): the state of one tile of a monitoring page.
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Interfaces.Remoting;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>The state of a tile: its content and history, and its selection, expansion, tracking and arming.</summary>
    public interface ITileState
    {
        /// <summary>Gets or sets the content group shown in the tile, or null when the tile is empty.</summary>
        ITileContentGroup Content { get; set; }

        /// <summary>Gets or sets the content the tile goes back to with Home.</summary>
        ITileContentGroup HomeContent { get; set; }

        /// <summary>Gets or sets the content shown before an event or alarm replaced it.</summary>
        ITileContentGroup PreviousContent { get; set; }

        /// <summary>Gets or sets the event content shown before an alarm replaced it.</summary>
        ITileContentGroup PreviousEventContent { get; set; }

        /// <summary>Gets the contents shown so far, oldest first (when IsHistoryEnabled).</summary>
        IList<ITileContentGroup> History { get; }

        /// <summary>Gets when the content was last set; null while the tile never had one.</summary>
        DateTime? Timestamp { get; }

        bool IsHistoryEnabled { get; set; }

        bool IsSelected { get; set; }

        bool IsExpanded { get; set; }

        bool ShouldExpand { get; set; }

        /// <summary>Gets or sets whether new events are shown in the tile.</summary>
        bool IsTracking { get; set; }

        /// <summary>Gets or sets whether new alarms are shown in the tile.</summary>
        bool IsAlarmArmed { get; set; }

        bool IsLocked { get; set; }

        bool IsRecordingIncident { get; set; }

        /// <summary>Gets or sets whether the tile cycles through the contents of its group.</summary>
        bool IsContentCycling { get; set; }

        /// <summary>Gets whether the state is saved with the page.</summary>
        bool IsSerializable { get; }

        event EventHandler<CoerceContentEventArgs> CoerceContent;

        event EventHandler ContentChanged;

        event EventHandler<CommandExecutedEventArgs> CommandExecuted;

        event EventHandler<ModifiedEventArgs> Modified;

        event EventHandler IsSelectedChanged;

        event EventHandler IsExpandedChanged;

        event EventHandler IsTrackingChanged;

        event EventHandler IsAlarmArmedChanged;

        event EventHandler IsTailingChanged;

        /// <summary>Ends an incident recording started in the tile.</summary>
        void CompleteIncidentRecording();

        /// <summary>Empties the tile and its history.</summary>
        void ClearTileState();

        /// <summary>Shows the content again (a new instance of the same content).</summary>
        void ReloadContent(ITileContentGroup content);

        /// <summary>Starts the history again from the content (none with null).</summary>
        void ResetHistory(ITileContentGroup content);

        void GotoNextContentInTileCycle();

        void GotoPrevContentInTileCycle();

        void StopTileCycling();

        void ToggleStartStopTileCycling();

        ITileState Clone();

        /// <summary>Gets or sets whether the tile follows the live end of its video.</summary>
        bool IsTailing { get; set; }

        /// <summary>Gets whether the tile stands alone, outside of a page of tiles.</summary>
        bool IsStandalone { get; }

        /// <summary>Gets the size the tile was last drawn at.</summary>
        System.Windows.Size Size { get; }

        event EventHandler SizeChanged;

        event EventHandler IsContentCyclingChanged;
    }
}
