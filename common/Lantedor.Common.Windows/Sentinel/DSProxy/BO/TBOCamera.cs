// Written from its callers in 054 (the recording and tailing pages and the tailing viewer read the proxy's camera
// business object). In the WPF common library because its tailing settings are a type of it.
using System;
using System.Collections.Generic;
using Lantedor.VideoSurveillance.BusinessObjects;

namespace Lantedor.Sentinel.DSProxy.BO
{
    /// <summary>The directory proxy's business object of a camera; the proxy makes the concrete one.</summary>
    public abstract class TBOCamera : TBOEntity
    {
        /// <summary>The camera's archived streams (one per auxiliary archiver recording it).</summary>
        public abstract List<Guid> ArchivedStreams { get; }

        /// <summary>The camera's tailing settings (the cameras next to each zone of its view).</summary>
        public abstract VisualTrackingXml VisualTrackingXml { get; set; }

        /// <summary>The tailing settings as text, as stored.</summary>
        public abstract string Tailing { get; }

        public abstract bool IsPtz { get; }
        public abstract bool IsSequence { get; }
        public abstract bool IsGhostCamera { get; }
        public abstract bool IsWearableCamera { get; }
    }
}
