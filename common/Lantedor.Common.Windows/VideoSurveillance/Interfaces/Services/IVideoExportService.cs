// Written from its callers in 054 (the vault, the export dialog and the vault's video items follow the
// exports of the session through it).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using Lantedor.Synergis.Common.Interfaces.Export;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.VideoSurveillance.Interfaces.Services
{
    public interface IVideoExportService
    {
        /// <summary>Some export format is available.</summary>
        bool HasExportFormats { get; }

        bool IsExportInProgress { get; }

        /// <summary>The exports of the session.</summary>
        ReadOnlyObservableCollection<IVideoExportSequence> Sequences { get; }

        /// <summary>An export started writing its file.</summary>
        event EventHandler<VideoExportStartedEventArgs> ExportStarted;

        /// <summary>An export ended.</summary>
        event EventHandler<VideoExportCompletedEventArgs> ExportCompleted;

        /// <summary>The exports asked together all ended.</summary>
        event EventHandler ExportProcessCompleted;

        /// <summary>The copy of the portable player beside the exported files.</summary>
        event DirectoryCopyStartedEventHandler PortableAPCopyStarted;

        event DirectoryCopyCompletedEventHandler PortableAPCopyCompleted;

        event DirectoryCopyStatisticsReceivedEventHandler PortableAPCopyStatisticsReceived;

        /// <summary>Cancels the exports of those indexes in Sequences, deleting what they wrote when asked.</summary>
        void CancelExports(IList<int> exports, bool deleteFiles);

        /// <summary>Removes ended exports from Sequences.</summary>
        void ClearExports(IList<IVideoExportSequence> sequences);

        /// <summary>An export of what the tile shows (its camera and time), the snapshot as its preview; null when the tile cannot be exported.</summary>
        IVideoExportSequence BuildVideoExportSequence(IVideoContent content, BitmapSource snapshot);

        /// <summary>An export of the camera's video between the times from the archive source (empty for any).</summary>
        IVideoExportSequence BuildVideoExportSequence(Guid camera, Guid archiveSource, DateTime startTime, DateTime endTime);

        /// <summary>Asks how to export the sequences, then exports them.</summary>
        void ShowVideoExportDialog(IList<IVideoExportSequence> sequences);

        void ShowVideoExportDialog(IList<IVideoExportSequence> sequences, string title);

        /// <summary>As an incident's export calls it: its title, true and an empty text.</summary>
        void ShowVideoExportDialog(IList<IVideoExportSequence> sequences, string title, bool isIncident, string description);
    }
}
