// Written from its callers in 054 (the vault, the export dialog and the vault's video items follow the
// exports of the session through it).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Lantedor.Synergis.Common.Interfaces.Export;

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

        /// <summary>Cancels the exports of those indexes in Sequences, deleting what they wrote when asked.</summary>
        void CancelExports(IList<int> exports, bool deleteFiles);

        /// <summary>Removes ended exports from Sequences.</summary>
        void ClearExports(IList<IVideoExportSequence> sequences);
    }
}
