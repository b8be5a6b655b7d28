// Written from its callers in 054.
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Serialization;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.IO;
using Lantedor.Platform;
using Lantedor.Platform.Interfaces.Video;
using Lantedor.Platform.Windows.Controls.Timeline.Events;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.Export;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.PlaybackTimeline;
using Lantedor.Synergis.Common.Interfaces.Remoting;
using Lantedor.Synergis.Common.Interfaces.Serialization.DragDrop;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Video.IO;
using Lantedor.VideoSurveillance.Common;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.VideoSurveillance.Interfaces.Video;
using Lantedor.VideoSurveillance.Windows.Controls.Bookmarks;
using Lantedor.Workspace;
using Lantedor.Workspace.Commands;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    /// <summary>
    /// Adds three read-only members to IVideoContent. Anything that implements it is also an
    /// IVideoContent, ITileContent and IPlaybackContent, so tiles, viewers and commands that take
    /// those accept it as they are. Callers reach the three members added here only by casting to
    /// this interface or testing for it.
    /// </summary>
    public interface IVideoFileContent : IVideoContent
    {

        // As its implementation in 054 declares it:
        bool CanConvertVideo { get; }
        /// <summary>
        /// Declared get-only, like the other two members here, so holders of this interface can
        /// read the value but never change it through the interface.
        /// </summary>
        Guid Collection { get; }
        /// <summary>
        /// Unlike IVideoContent's Camera and PlaybackSource, which have setters, the file is
        /// exposed only for reading here; swapping the file needs the implementation itself.
        /// </summary>
        IVideoFile VideoFile { get; }
    }
}
