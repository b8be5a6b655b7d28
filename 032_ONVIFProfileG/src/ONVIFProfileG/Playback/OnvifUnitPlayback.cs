/*
 * Runs ONVIF recording search and playback setup for one unit on a CCR dispatcher queue. Search
 * builds a SearchSession from the command's parameters and runs the search through SearchManager;
 * each result batch updates the TrackCache and is then reported through the IProfileGCallbacks
 * callback. A 5-second timer on the session's KeepAlivePort sends empty keep-alive batches while
 * the session runs. SearchSession.SessionLock makes result posting and keep-alives take turns, and
 * once the search completes, ResultSent and Running stop both. SetupRecording looks a track up in
 * the TrackCache and reports its RTSP URI together with replay headers.
 */
using Cameras.Common.Parameters;
using Microsoft.Ccr.Core;
using ONVIFCommunicationLayer.Replay;
using ONVIFCommunicationLayer.Search;
using OnvifServicesLatest;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnitDriverBase;
using UnitDriverCommon;

namespace ONVIFProfileG.Playback
{
    public class OnvifUnitPlayback
    {
        /// <summary>
        /// InitializeRecording sends only this Require header, while the play request built in
        /// GetRecordingStreamUri carries both headers.
        /// </summary>
        const string OnvifRequireHeader = "Require: onvif-replay";
        const string OnvifRateControlHeader = "Rate-Control: no";

        const string TrackIdFormat = "x-onvif-track:{0}";

        /// <summary>
        /// Appended after every header, the last one included, so the play request value is
        /// "Require: onvif-replay|Rate-Control: no|".
        /// </summary>
        const string CustomRequestHeaderSplit = "|";

        private readonly DispatcherQueue m_dispatcherQueue;
        private readonly Guid m_unitGuid;
        private readonly SearchManager m_searchManager;
        private IProfileGCallbacks m_callback;
        /// <summary>
        /// Rebuilt from every search batch together with the session's video source token, and read
        /// by GetRecordingStreamUri.
        /// </summary>
        private readonly TrackCache m_TrackCache = new TrackCache();

        public OnvifUnitPlayback(SearchPortClientCcr searchService, ReplayPortClientCcr replayService, Guid unitGuid, DispatcherQueue dispatcherQueue, IProfileGCallbacks callback)
        {
            m_dispatcherQueue = dispatcherQueue;
            m_unitGuid = unitGuid;
            m_searchManager = new SearchManager(searchService, replayService);
            m_callback = callback;
        }

        /// <summary>
        /// Does nothing when the command has no session ID; results go out through the callback,
        /// not through responseMsg.
        /// </summary>
        public IEnumerator<ITask> Search(ResponseMsg responseMsg, Command sendCommandParams, string videoSourceToken)
        {
            if (sendCommandParams.Params.TryGetValue(ParameterAndTypesDefinition.SessionIDParameterType, out ParamValuePair prmValPairSessionId))
            {
                SearchSession searchSession = new SearchSession(prmValPairSessionId.Value, sendCommandParams.EntityGuid, videoSourceToken);
                // A failed TryParse also sets the out value to DateTime.MinValue, so an unparsable
                // start becomes MinValue.
                DateTime startTime = DateTime.MinValue;
                searchSession.ValidTimeRange = true;
                if (!sendCommandParams.Params.TryGetValue(ParameterAndTypesDefinition.RecordingTimeRangeStart, out ParamValuePair prmValPairStartTime) || (!DateTime.TryParse(prmValPairStartTime?.Value, out startTime)))
                    searchSession.ValidTimeRange = false;
                // StartTime is stored even when the range is invalid, which gives MinValue
                // converted to UTC in that case.
                searchSession.StartTime = startTime.ToUniversalTime();
                // The start local is reused for the end value, so when the end parameter is absent
                // TryParse never runs and EndTime takes the start value; an end earlier than the
                // start marks the range invalid but is still stored.
                if (!sendCommandParams.Params.TryGetValue(ParameterAndTypesDefinition.RecordingTimeRangeEnd, out ParamValuePair prmValPairEndTime) || (!DateTime.TryParse(prmValPairEndTime?.Value, out startTime)) || (startTime < searchSession.StartTime))
                    searchSession.ValidTimeRange = false;
                searchSession.EndTime = startTime.ToUniversalTime();

                Arbiter.ExecuteToCompletion(m_dispatcherQueue, new SafeIterativeTask(()=> RetrieveRecordings(searchSession)));
                // The receiver is persistent, so every message the one-shot timer posts to
                // KeepAlivePort runs one keep-alive, and KeepSearchSessionAlive re-arms the timer
                // itself.
                Arbiter.Activate(m_dispatcherQueue, Arbiter.Receive(true, searchSession.KeepAlivePort, time => Arbiter.ExecuteToCompletion(m_dispatcherQueue, new SafeIterativeTask(() => KeepSearchSessionAlive(searchSession)))));
                m_dispatcherQueue.EnqueueTimer(TimeSpan.FromSeconds(5), searchSession.KeepAlivePort);
            }
            yield break;
        }

        public IEnumerator<ITask> CancelSearch(ResponseMsg responseMsg, Command sendCommandParams)
        {
            yield return
                new SafeIterativeTask(() => m_searchManager.CancelSearch(responseMsg, sendCommandParams));
        }

        public IEnumerator<ITask> SetupRecording(ResponseMsg responseMsg, Command sendCommandParams, string videoSourceToken)
        {
            Track.TrackKey trackKey = null;
            if (sendCommandParams.Params.TryGetValue(ParameterAndTypesDefinition.RecordingTrackIdParameterType, out ParamValuePair prmValPairTrackId))
            {
                var trackText = prmValPairTrackId.Value;
                // The value must contain ";", because with none LastIndexOf returns -1 and
                // Substring throws; "T1;x" gives the key "T1".
                trackKey = new Track.TrackKey(trackText.Substring(0, trackText.LastIndexOf(";", StringComparison.InvariantCultureIgnoreCase)));
            }
            // trackKey stays null when the command carries no track ID parameter.
            Arbiter.ExecuteToCompletion(m_dispatcherQueue, new SafeIterativeTask(() => GetRecordingStreamUri(responseMsg, trackKey, sendCommandParams.EntityGuid, videoSourceToken)));
            yield break;
        }

        public IEnumerator<ITask> InitializeRecording(ResponseMsg responseMsg)
        {
            // The Require header is added only when the response parameters are an OnCommand; any
            // other type leaves the response unchanged.
            var command = responseMsg.ResponseParams as OnCommand;
            if (command != null)
                command.Params.Add(new ParamValuePairResponse(ParameterAndTypesDefinition.CustomRequestHeaderParameterType, OnvifRequireHeader));
            yield break;
        }

        private IEnumerator<ITask> RetrieveRecordings(SearchSession searchSession)
        {
            ResponseMsg responseMsg = new ResponseMsg();
            // The inner lambda ignores its session argument and forwards the captured
            // searchSession.
            yield return
                    new SafeIterativeTask(() =>
                        GetRecordings(responseMsg, searchSession,
                        (RecordingSequence[] sequences, SearchSession session) => ProcessRecordingSequences(sequences, searchSession)));
        }

        private void ProcessRecordingSequences(RecordingSequence[] sequences, SearchSession searchSession)
        {
            Arbiter.ExecuteToCompletion(m_dispatcherQueue, new SafeIterativeTask(() => PostAndCompleteSequence(searchSession, sequences)));
        }
        
        private IEnumerator<ITask> PostAndCompleteSequence(SearchSession searchSession, RecordingSequence[] sequences)
        {
            using (CcrLock ccrLock = new CcrLock(searchSession.SessionLock))
            {
                yield return ccrLock.Lock();

                bool searchEnded = false;

                // The first batch that sees the search completed sets ResultSent, so any later
                // batch for the session is dropped.
                if (searchSession.ResultSent)
                    yield break;

                if (searchSession.SearchState == SearchState.Completed)
                {
                    searchEnded = true;
                    searchSession.ResultSent = true;
                    // Clearing Running stops the keep-alive chain on its next tick.
                    searchSession.Running = false;
                }

                // Null and empty batches are treated the same.
                bool hasSequences = sequences != null && sequences.Any();
                if (hasSequences)
                    searchSession.LastResultSent = DateTime.UtcNow;

                // A completed search is always reported with searchEnded true, even with no
                // sequences, so the consumer learns the search is over.
                if (hasSequences || searchEnded)
                    m_callback.SendBackSequences(searchSession, searchEnded, sequences);
            }
        }

        private IEnumerator<ITask> GetRecordingStreamUri(ResponseMsg responseMsg, Track.TrackKey trackKey, Guid entityGuid, string videoSourceToken)
        {
            string recordingStreamUri="";
            string recordingStreamTrack = "";
            bool fIsOk = false;
            StringBuilder customPlayRequestBuilder = new StringBuilder();
            Track track=null;
            // The callback assigns track; it stays null when the cache finds nothing for the key.
            yield return 
                new SafeIterativeTask(()=> m_TrackCache.TryGetTrackWithRtspStreamUri(m_searchManager, responseMsg, trackKey, trackRead => {track = trackRead; }));
            if (track != null)
            {
                fIsOk = true;
                recordingStreamUri = track.RtspStreamUri.ToString();
                if (!string.IsNullOrEmpty(track.TrackToken))
                {
                    recordingStreamTrack = string.Format(TrackIdFormat, track.TrackToken);
                }
                customPlayRequestBuilder.Append(OnvifRequireHeader).Append(CustomRequestHeaderSplit);
                customPlayRequestBuilder.Append(OnvifRateControlHeader).Append(CustomRequestHeaderSplit);
            }
            // Called on every path: on a miss the URI, track and headers are empty strings and
            // fIsOk is false.
            m_callback.SendBackRecordingStreamUri(entityGuid, recordingStreamUri, recordingStreamTrack, customPlayRequestBuilder.ToString(), fIsOk);
        }

        private IEnumerator<ITask> KeepSearchSessionAlive(SearchSession searchSession)
        {
            using (CcrLock ccrLock = new CcrLock(searchSession.SessionLock))
            {
                yield return ccrLock.Lock();

                // Returning without re-arming the timer ends the keep-alive chain for this
                // session.
                if (!searchSession.Running)
                    yield break;

                // An empty, non-final batch that only signals the search is still alive.
                m_callback.SendBackSequences(searchSession, false, new RecordingSequence[] { });

                // With the last result 90 s ago the timer is re-armed; at 130 s it is not, so
                // keep-alives stop even though Running is still true.
                if (DateTime.UtcNow - searchSession.LastResultSent < TimeSpan.FromMinutes(2))
                    m_dispatcherQueue.EnqueueTimer(TimeSpan.FromSeconds(5), searchSession.KeepAlivePort);
            }
        }

        public IEnumerator<ITask> GetRecordings(ResponseMsg responseMsg, SearchSession searchSession, SearchManager.ProcessRecordingSequencesDelegate processRecordingSequences)
        {
            // Without a consumer no search is started and responseMsg is left untouched.
            if (processRecordingSequences == null)
                yield break;

            yield return
                new SafeIterativeTask(() => 
                        m_searchManager.Search(searchSession ,responseMsg,
                        (RecordingSequence[] recordingSequences, SearchSession session) => 
                        {
                            // The cache is rebuilt before the batch is passed on, so a
                            // SetupRecording that follows a reported batch can resolve its track.
                            m_TrackCache.Build(searchSession.VideoSourceToken, recordingSequences);
                            processRecordingSequences(recordingSequences, searchSession); 
                        }));

            // Runs once the search task has finished.
            responseMsg.ResetToOkStatus();
        }
    }
}
