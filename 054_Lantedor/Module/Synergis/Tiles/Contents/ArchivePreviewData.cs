// Written from its callers in 054 (VideoContent plays an event longer than its longest sequence from the first
// archived chunk): a content's "ArchivePreview" field, the chunks of video archived for the event.
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Tiles.Contents
{
    public class ArchivePreviewData
    {
        /// <summary>The archived chunks, each its start and end time (UTC), earliest first.</summary>
        public List<KeyValuePair<DateTime, DateTime>> Sequences { get; } = new List<KeyValuePair<DateTime, DateTime>>();
    }
}
