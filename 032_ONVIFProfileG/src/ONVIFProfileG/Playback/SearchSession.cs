/*
 * Holds the state of one search query for one entity and video source. The constructor starts each
 * session running, in the Unknown state, at recording number zero, with no result sent and no
 * valid time range. It also gives the session its own CCR lock port and keep-alive port.
 * GetFirstRecordingInRange reads StartTime and EndTime and sets ResultSent.
 */
using System;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using OnvifServicesLatest;


namespace ONVIFProfileG.Playback
{
    public class SearchSession
    {
        public string SearchToken { get; set; }
        public string SearchEventsToken { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public bool ValidTimeRange { get; set; }
        public string QueryContextId { get; set; }
        public Guid EntityGuid { get; set; }
        public int RecordingNumber { get; set; }
        public SearchState SearchState { get; set; }
        public string VideoSourceToken { get; set; }
        public bool ResultSent { get; set; }

        public ILockPort SessionLock { get; private set; }

        public Port<DateTime> KeepAlivePort { get; private set; }

        public bool Running { get; set; }
        public DateTime LastResultSent { get; set; }

        public SearchSession(string queryContextId, Guid entityGuid, string videoSourceToken)
        {
            RecordingNumber = 0;
            SearchState = SearchState.Unknown;
            QueryContextId = queryContextId;
            EntityGuid = entityGuid;
            VideoSourceToken = videoSourceToken;
            ResultSent = false;

            SessionLock = CcrLock.BuildLockPort();
            KeepAlivePort = new Port<DateTime>();
            Running = true;
            // Set to the creation time in UTC rather than left at DateTime.MinValue.
            LastResultSent = DateTime.UtcNow;
            ValidTimeRange = false;
        }
    }
}
