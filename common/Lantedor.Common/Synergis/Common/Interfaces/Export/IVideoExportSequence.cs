// Written from its callers in 054.
using Lantedor.Directory.Proxy.Helpers;
using Lantedor.Platform.Interfaces.Video;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Export;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.VideoSurveillance.Common;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.VideoSurveillance.Interfaces.Contents;
using Lantedor.VideoSurveillance.Interfaces.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
namespace Lantedor.Synergis.Common.Interfaces.Export
{
    /// <summary>
    /// Every member is a property. HasError and IsStarted are get-only, so callers can read them
    /// but only the implementation decides their values.
    /// </summary>
    public interface IVideoExportSequence
    {

        // As its implementation in 054 declares it:
        string Duration { get; set; }
        string ExportFileName { get; set; }
        string FilePath { get; set; }
        bool HasError { get; }
        bool IsStarted { get; }
        double Progress { get; set; }
        VideoExportState State { get; set; }
        string Status { get; set; }
        /// <summary>
        /// The list can be set and holds the interface type itself, so sequences can nest to any
        /// depth. The type allows null, and code that walks the list has to deal with that.
        /// </summary>
        List<IVideoExportSequence> SubSequences { get; set; }
        VideoConversionState VideoConversionState { get; set; }
        VideoEncryptionStatus VideoEncryptionStatus { get; set; }
        /// <summary>
        /// State and VideoExportState share the type VideoExportState, but they are separate
        /// properties, and the interface doesn't tie one to the other.
        /// </summary>
        VideoExportState VideoExportState { get; set; }
        /// <summary>The tile the sequence was exported from, counted from 0 (054's export of all tiles).</summary>
        int TileId { get; set; }
    }
}
