/*
 * Runs archive playback streams and timeline (recording sequence) queries for one unit. Playback
 * commands are keyed by entity Guid. InitializePlayback opens an HTTP stream through the client
 * and wraps it in a paused depacketizer that forwards to the archiver. StartPlayback either
 * unpauses it or re-sends the request with new direction, key-frame and start-time settings, then
 * resumes it. PausePlayback and StopPlayback pause it or cancel and tear it down. Timeline data
 * flows through an async read loop: BeginReadTimeline and TimelineReadCallback fill a buffer of at
 * most 4096 bytes and post it to m_sequencePort, and ParseSequenceResponse turns 4-byte markers
 * into start/end sequence pairs before requesting the next chunk.
 */
using Microsoft.Ccr.Core;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using GalbeTro;
using UnitDriverBase;

namespace BoschDivar700UnitDriver
{
    class BoschDivar700PlaybackEngine : IDisposable
    {
        public const int ClockRate = 90000;

        /// <summary>
        /// Timeline queries in flight, keyed by query context id. This class only removes entries,
        /// when a query ends or a read fails; other code reaches the dictionary through
        /// LiveSequenceQueries.
        /// </summary>
        private ThreadSafeDictionary<string, BoschDivar700SequenceList> m_liveSequenceQueries;
        public ThreadSafeDictionary<string, BoschDivar700SequenceList> LiveSequenceQueries { get => m_liveSequenceQueries; }

        private DispatcherQueue m_dispatcherQueue;
        /// <summary>
        /// Each filled timeline buffer is posted here, and the receiver activated in the
        /// constructor hands it to ParseSequenceResponse on the dispatcher queue.
        /// </summary>
        private Port<BoschDivar700SequenceList> m_sequencePort;
        private BoschDivar700Client m_client;
        private IUnitDriverCallbacks m_callbackInterface;
        /// <summary>
        /// One entry per playback entity Guid. It is added only after InitializePlayback has
        /// succeeded and removed by the stop paths.
        /// </summary>
        private ThreadSafeDictionary<Guid, BoschDivar700PlaybackUnit> m_runningPlaybackStreams;
        private BoschDivar700Unit m_unit;
        private bool m_isDisposed;

        public BoschDivar700PlaybackEngine(DispatcherQueue dispatcherQueue, BoschDivar700Client client, BoschDivar700Unit unit, IUnitDriverCallbacks callbackInterface)
        {
            m_dispatcherQueue = dispatcherQueue;
            m_sequencePort = new Port<BoschDivar700SequenceList>();
            m_liveSequenceQueries = new ThreadSafeDictionary<string, BoschDivar700SequenceList>();
            m_runningPlaybackStreams = new ThreadSafeDictionary<Guid, BoschDivar700PlaybackUnit>();
            
            // The receiver is persistent (first argument true), so it handles every chunk posted
            // during a query, not just the first one.
            Arbiter.Activate(m_dispatcherQueue, Arbiter.Receive(true, m_sequencePort, ParseSequenceResponse));

            m_client = client;
            m_unit = unit;
            m_callbackInterface = callbackInterface;
        }

        ~BoschDivar700PlaybackEngine()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A finalizer call (disposing false) only sets the flag. An explicit Dispose also stops
        /// every depacketizer, but it neither cancels device jobs nor clears the dictionary.
        /// Repeated calls do nothing after the first.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    if (m_runningPlaybackStreams != null)
                    {
                        foreach (var playbackStream in m_runningPlaybackStreams.Values)
                        {
                            var depacketizer = playbackStream.PlaybackDepacketizer;
                            if (depacketizer != null)
                                depacketizer.Stop();
                        }
                    }
                }
                m_isDisposed = true;
            }
        }

        /// <summary>
        /// Builds a new stream for the entity. Any existing stream is stopped and removed first,
        /// then the port and channel are read, the device stream is opened, and a paused
        /// depacketizer is set up. A missing or unparsable port ends the method without setting
        /// error info; a missing channel sets an error. No entry is stored unless every step
        /// succeeds.
        /// </summary>
        public IEnumerator<ITask> InitializePlayback(ResponseMsg responseMsg, UnitDriverCommon.Command sendCommandParams)
        {
            var responseMsgDivar = responseMsg;

            BoschDivar700PlaybackUnit playbackUnitDivar;
            Guid unitPlaybackGuid = sendCommandParams.EntityGuid;

            // If playback thread is already initialized, then stop it
            if (m_runningPlaybackStreams.TryGetValue(unitPlaybackGuid, out playbackUnitDivar))
            {
                // Uses the private overload, which cancels the device job and stops the
                // depacketizer. The entry is removed only after that task completes.
                yield return new SafeIterativeTask(() => StopPlayback(responseMsgDivar, playbackUnitDivar));
                m_runningPlaybackStreams.RemoveSafe(unitPlaybackGuid);
            }

            var playbackUnit = new BoschDivar700PlaybackUnit();

            // Obtain the port number
            int portNumber;
            int camNumber;

            if (sendCommandParams.Params.TryGetValue(UnitDriverCommon.ParameterType.PortNumber, out UnitDriverCommon.ParamValuePair param))
            {
                // This early exit leaves responseMsg untouched, so the caller sees no error for a
                // bad port.
                if (param == null || !int.TryParse(param.Value, out portNumber))
                    yield break;
            }
            else
            {
                yield break;
            }

            // Obtain the channel number
            if (sendCommandParams.Params.TryGetValue(UnitDriverCommon.ParameterType.RecordChannelIds, out UnitDriverCommon.ParamValuePair recordChannelId))
            {
                // The channel id from the Guid is 1-based, while the depacketizer camera number is
                // 0-based. For example, channel 3 gives camera 2. Guid.Parse throws if the value
                // is not a Guid.
                int recordChannelNumber = CommonGuidHelpers.GetChannelIdFromExGuid(Guid.Parse(recordChannelId.Value)) - 1;
                camNumber = recordChannelNumber;
                playbackUnit.CamNumber = recordChannelNumber;
            }
            else
            {
                responseMsg.SetErrorInfo(UnitDriverCommon.StatusCode.UnknownError, "Playback request for unknown encoder.");
                yield break;
            }
            playbackUnit.Paused = false;

            BoschDivar700ClientMsg clientMsg = new BoschDivar700ClientMsg();
            HttpWebResponseContainer divarStream = new HttpWebResponseContainer();

            // StartPlaybackStream reports failure through responseMsgDivar and fills
            // clientMsg.Result and divarStream.response on success. Both are read below.
            yield return new SafeIterativeTask(() => m_client.StartPlaybackStream(responseMsgDivar, clientMsg, divarStream));

            if (!responseMsg.IsOk())
                yield break;

            playbackUnit.PlaybackDepacketizer = new Depacketizer(32);

            // The depacketizer is paused before Start, so nothing is forwarded until StartPlayback
            // calls Resume.
            playbackUnit.PlaybackDepacketizer.Pause();
            // The job id from the device is kept so the stop paths can cancel the job with
            // CancelJob.
            playbackUnit.PlaybackDepacketizer.JobId = clientMsg.Result;

            // Packets for this camera go to the archiver address of the unit on the port given in
            // the command.
            playbackUnit.PlaybackDepacketizer.Attach(camNumber, new PacketForwarder.Forwarder(
                m_unit.ConnectParameters.ArchiverIPv4, portNumber));
            playbackUnit.PlaybackDepacketizer.Start(divarStream.response);

            m_runningPlaybackStreams.MergeSafe(unitPlaybackGuid, playbackUnit);
        }

        /// <summary>
        /// Requires a stream that InitializePlayback has created and that is still running. A
        /// paused stream is resumed with its previous settings and no device request. Otherwise,
        /// reverse, key-frame-only and start time are read again and sent with
        /// ModifyPlaybackRequest. Every path that gets past these checks installs fresh callbacks
        /// and resumes the depacketizer.
        /// </summary>
        public IEnumerator<ITask> StartPlayback(ResponseMsg responseMsg, UnitDriverCommon.Command sendCommandParams)
        {
            var responseMsgDivar = responseMsg;

            BoschDivar700PlaybackUnit playbackUnit;
            Guid unitPlaybackGuid = sendCommandParams.EntityGuid;

            if (!m_runningPlaybackStreams.TryGetValue(unitPlaybackGuid, out playbackUnit))
            {
                responseMsg.SetErrorInfo(UnitDriverCommon.StatusCode.InvalidParameter, "Stream needs to be initialized before playback start.");
                yield break;
            }

            // Trying to resume an inactive stream that has no depacketizer
            if (playbackUnit.PlaybackDepacketizer == null || playbackUnit.PlaybackDepacketizer.IsStopped())
            {
                responseMsg.SetErrorInfo(UnitDriverCommon.StatusCode.UnknownError, "Cannot resume the given stream. Reinitialize required.");
                yield break;
            }
            // Skip reinit request, when resuming a paused instance
            else if (playbackUnit.Paused)
            {
                // Clearing Paused means the next StartPlayback without an intervening pause takes
                // the re-request branch.
                playbackUnit.Paused = false;
            }
            // Reinit. request
            else
            {
                if (sendCommandParams.Params.TryGetValue(UnitDriverCommon.ParameterType.IsReverse, out UnitDriverCommon.ParamValuePair param))
                {
                    // Boolean.Parse throws unless the value is "True" or "False"
                    // (case-insensitive).
                    playbackUnit.ReverseFlag = Boolean.Parse(param.Value);
                }
                else
                {
                    playbackUnit.ReverseFlag = false;
                }

                if (sendCommandParams.Params.TryGetValue(UnitDriverCommon.ParameterType.PlaybackKeyFrameOnly, out param))
                {
                    playbackUnit.KeyFrameOnlyFlag = Boolean.Parse(param.Value);
                }
                else
                {
                    playbackUnit.KeyFrameOnlyFlag = false;
                }

                if (sendCommandParams.Params.TryGetValue(UnitDriverCommon.ParameterType.PlaybackStartTime, out param))
                {
                    // The start time is mandatory on a re-request. Without it the method exits
                    // with an error and the depacketizer stays paused.
                    playbackUnit.StartTime = DateTime.Parse(param.Value);
                }
                else
                {
                    responseMsgDivar.SetErrorInfo(UnitDriverCommon.StatusCode.UnknownError, "Playback request without start time.");
                    yield break;
                }

                BoschDivar700ClientMsg clientMsg = new BoschDivar700ClientMsg();
                // MakeRequest builds the device parameters from ReverseFlag, KeyFrameOnlyFlag and
                // StartTime, which are set just above.
                clientMsg.Parameters = playbackUnit.MakeRequest();
                yield return new SafeIterativeTask(() => m_client.ModifyPlaybackRequest(responseMsgDivar, clientMsg));

                if (!responseMsg.IsOk())
                    yield break;
            }

            var playbackCallBackHelper = new PlaybackCallbackHelper(unitPlaybackGuid, m_unit.UnitGuid, m_callbackInterface, this);

            bool startTimeParsed = false;
            UnitDriverCommon.ParamValuePair sequenceParam;

            // The stop boundary depends on direction. Reverse playback ends at
            // SequenceNumberStarts, forward playback at SequenceNumberEnds. The flag only records
            // whether that parameter was present.
            if (playbackUnit.ReverseFlag)
            {
                startTimeParsed = sendCommandParams.Params.TryGetValue(UnitDriverCommon.ParameterType.SequenceNumberStarts, out sequenceParam);
            }
            else
            {
                startTimeParsed = sendCommandParams.Params.TryGetValue(UnitDriverCommon.ParameterType.SequenceNumberEnds, out sequenceParam);
            }
            if (startTimeParsed)
            {
                DateTime startTimeDateTime = DateTime.Parse(sequenceParam.Value);
                // Schedules a detach of the camera at the boundary time, with StartTimeCallback as
                // notification. The last argument is true for forward playback.
                playbackUnit.PlaybackDepacketizer.DelayDetach(playbackUnit.CamNumber, startTimeDateTime, playbackCallBackHelper.StartTimeCallback,
                    !playbackUnit.ReverseFlag);
            }

            // StartReplayCallback is registered on each start, so every resume gets a fresh
            // PlaybackCallbackHelper for this entity.
            playbackUnit.PlaybackDepacketizer.DateTimeUpdate(playbackCallBackHelper.StartReplayCallback);

            playbackUnit.PlaybackDepacketizer.Resume();
        }

        /// <summary>
        /// Does nothing for an unknown entity or one without a depacketizer. Setting Paused makes
        /// the next StartPlayback skip the device re-request.
        /// </summary>
        public IEnumerator<ITask> PausePlayback(ResponseMsg responseMsg, UnitDriverCommon.Command sendCommandParams)
        {
            BoschDivar700PlaybackUnit playbackUnit;
            Guid unitPlaybackGuid = sendCommandParams.EntityGuid;
            if (m_runningPlaybackStreams.TryGetValue(unitPlaybackGuid, out playbackUnit))
            {
                if (playbackUnit.PlaybackDepacketizer != null)
                {
                    playbackUnit.PlaybackDepacketizer.Pause();
                    playbackUnit.Paused = true;
                }
            }
            yield break;
        }

        /// <summary>
        /// Does nothing for an unknown entity. Otherwise the entry is removed only after the
        /// private stop has finished.
        /// </summary>
        public IEnumerator<ITask> StopPlayback(ResponseMsg responseMsg, UnitDriverCommon.Command sendCommandParams)
        {
            BoschDivar700PlaybackUnit playbackUnit;
            Guid unitPlaybackGuid = sendCommandParams.EntityGuid;
            if (m_runningPlaybackStreams.TryGetValue(unitPlaybackGuid, out playbackUnit))
            {
                yield return new SafeIterativeTask(() => StopPlayback(responseMsg, playbackUnit));
                m_runningPlaybackStreams.RemoveSafe(unitPlaybackGuid);
            }
        }

        /// <summary>
        /// Cancels the device job when a job id exists, with the result written into responseMsg.
        /// It then detaches the camera and stops the depacketizer. The result of the cancel is not
        /// checked, so the local teardown runs in either case.
        /// </summary>
        private IEnumerator<ITask> StopPlayback(ResponseMsg responseMsg, BoschDivar700PlaybackUnit playbackUnit)
        {
            if (playbackUnit != null)
            {
                if (playbackUnit.PlaybackDepacketizer != null && !String.IsNullOrEmpty(playbackUnit.PlaybackDepacketizer.JobId))
                {
                    BoschDivar700ClientMsg clientMsg = new BoschDivar700ClientMsg();
                    clientMsg.Parameters = new string[] { playbackUnit.PlaybackDepacketizer.JobId };
                    yield return new SafeIterativeTask(()
                        => m_client.CancelJob(responseMsg, clientMsg));
                }

                if (playbackUnit.PlaybackDepacketizer != null)
                {
                    playbackUnit.PlaybackDepacketizer.Detach(playbackUnit.CamNumber);
                    playbackUnit.PlaybackDepacketizer.Stop();
                }
            }
        }

        /// <summary>
        /// Starts the read loop for a timeline query. Each read asks for the smaller of
        /// DataRemaining and 4096 bytes, so Buffer must hold at least 4096 bytes. The callback
        /// takes over from here.
        /// </summary>
        public void BeginReadTimeline(BoschDivar700SequenceList sequenceList)
        {
            int countToRead = Math.Min(sequenceList.DataRemaining, 4096);
            sequenceList.SequenceStream.BeginRead(sequenceList.Buffer, 0, countToRead, TimelineReadCallback, sequenceList);
        }

        /// <summary>
        /// Runs on I/O completion. On success, the bytes read are subtracted from DataRemaining and
        /// the buffer is posted for parsing on the dispatcher queue. On failure, the query is
        /// dropped, the stream is closed, and a final event with HasEndOfQuery is sent unless the
        /// query was cancelled.
        /// </summary>
        private void TimelineReadCallback(IAsyncResult result)
        {
            bool dataOk = false;

            BoschDivar700SequenceList sequenceList = (BoschDivar700SequenceList)result.AsyncState;

            try
            {
                sequenceList.BufferUsed = sequenceList.SequenceStream.EndRead(result);
                dataOk = true;
            }
            catch (Exception)
            {
                var onEvent = new UnitDriverCommon.OnEvent(UnitDriverCommon.EventType.SendSequenceData, Guid.Parse(sequenceList.EntityGuid));
                m_liveSequenceQueries.RemoveSafe(sequenceList.QueryContextId);

                onEvent.Params.Add(new UnitDriverCommon.ParamValuePair(UnitDriverCommon.ParameterType.SessionId, sequenceList.SessionId));
                onEvent.Params.Add(new UnitDriverCommon.ParamValuePair(UnitDriverCommon.ParameterType.ContextId, sequenceList.QueryContextId));
                // A sequence still open when the read fails is reported from OpenStartTime to the
                // last computed CurrentTime.
                if (sequenceList.OpenStartTime != DateTime.MinValue)
                {
                    onEvent.Params.Add(new UnitDriverCommon.ParamValuePair(UnitDriverCommon.ParameterType.SequenceNumberStarts, sequenceList.SequenceNumber, BoschDivar700MsgHelpers.ConvertDateTimeToOmnicastPlaybackFormat(sequenceList.OpenStartTime)));
                    onEvent.Params.Add(new UnitDriverCommon.ParamValuePair(UnitDriverCommon.ParameterType.SequenceNumberEnds, sequenceList.SequenceNumber, BoschDivar700MsgHelpers.ConvertDateTimeToOmnicastPlaybackFormat(sequenceList.CurrentTime)));
                }
                onEvent.Params.Add(new UnitDriverCommon.ParamValuePair(UnitDriverCommon.ParameterType.HasEndOfQuery, "True"));
                if (!sequenceList.Cancel)
                {
                    sequenceList.Callback.SendBackEvent(Guid.Parse(sequenceList.EntityGuid), onEvent);
                }
                
                sequenceList.SequenceStream.Close();
            }

            if (dataOk)
            {
                sequenceList.DataRemaining -= sequenceList.BufferUsed;
                m_sequencePort.Post(sequenceList);
            }
        }

        /// <summary>
        /// Each marker is 4 bytes and covers TimelineGranularity seconds, and only its first byte
        /// is inspected. Worked example with 60-second granularity starting at time T: record at T
        /// opens a block; record adds to elapsedTime; gap closes it as [T, T+120]. After the loop,
        /// CurrentTime is advanced by the one pending marker to T+180.
        /// </summary>
        private void ParseSequenceResponse(BoschDivar700SequenceList sequenceList)
        {
            // An open block carries across chunks through OpenStartTime, so a recording that spans
            // two buffers is reported once.
            bool openBlock = (sequenceList.OpenStartTime != DateTime.MinValue);
            bool recordFound;
            int elapsedTime = 0;
            // Parsing starts at the offset left by the previous chunk when a marker straddled the
            // buffer boundary.
            int lastTimeStamp = sequenceList.AlignmentOffset;

            var onEvent = new UnitDriverCommon.OnEvent(UnitDriverCommon.EventType.SendSequenceData, Guid.Parse(sequenceList.EntityGuid));
            onEvent.Params.Add(new UnitDriverCommon.ParamValuePair(UnitDriverCommon.ParameterType.SessionId, sequenceList.SessionId));
            onEvent.Params.Add(new UnitDriverCommon.ParamValuePair(UnitDriverCommon.ParameterType.ContextId, sequenceList.QueryContextId));

            while (lastTimeStamp < sequenceList.BufferUsed)
            {
                recordFound = ((uint)sequenceList.Buffer[lastTimeStamp] & 0x01) > 0 && (((int)sequenceList.Buffer[lastTimeStamp] & 0x40) == 0 || sequenceList.TimelineGranularity == (60 * 60 * 24)); // the first bit determines whether current granularity indicates any records, the 7th bit determines whether the granularity indicates a gap to be skipped, except when the granularity is one day, which means that marker is an end-of-day marker, also indicating a record !
                lastTimeStamp += 4;

                if (recordFound && !openBlock)
                {
                    // CurrentTime is advanced only at transitions. elapsedTime counts the markers
                    // since the last advance and restarts at 1 to include the marker just read.
                    sequenceList.CurrentTime = sequenceList.CurrentTime.AddSeconds(elapsedTime * sequenceList.TimelineGranularity);
                    elapsedTime = 1;
                    sequenceList.OpenStartTime = sequenceList.CurrentTime;
                    openBlock = true;
                }
                else if (!recordFound && openBlock)
                {
                    var previousSequenceTime = sequenceList.OpenStartTime;
                    sequenceList.CurrentTime = sequenceList.CurrentTime.AddSeconds(elapsedTime * sequenceList.TimelineGranularity);
                    elapsedTime = 1;
                    var currentTime = sequenceList.CurrentTime;
                    sequenceList.OpenStartTime = DateTime.MinValue;
                    openBlock = false;

                    sequenceList.SequenceNumber++;
                    onEvent.Params.Add(new UnitDriverCommon.ParamValuePair(UnitDriverCommon.ParameterType.SequenceNumberStarts, sequenceList.SequenceNumber, BoschDivar700MsgHelpers.ConvertDateTimeToOmnicastPlaybackFormat(previousSequenceTime)));
                    onEvent.Params.Add(new UnitDriverCommon.ParamValuePair(UnitDriverCommon.ParameterType.SequenceNumberEnds, sequenceList.SequenceNumber, BoschDivar700MsgHelpers.ConvertDateTimeToOmnicastPlaybackFormat(currentTime)));
                }
                else
                {
                    elapsedTime++;
                }
            }

            // Adds the markers left over since the last transition. With one-day granularity, one
            // second is taken off, so the time ends on the last second of the day rather than
            // midnight.
            sequenceList.CurrentTime = sequenceList.CurrentTime.AddSeconds((elapsedTime * sequenceList.TimelineGranularity) - ((sequenceList.TimelineGranularity == (60 * 60 * 24)) ? 1 : 0));

            // The query ends when no data remains or a read returned zero bytes. A block still
            // open at that point is closed at CurrentTime in the final event.
            if (sequenceList.DataRemaining <= 0 || sequenceList.BufferUsed == 0)
            {
                m_liveSequenceQueries.RemoveSafe(sequenceList.QueryContextId);
                sequenceList.SequenceStream.Close();

                onEvent.Params.Add(new UnitDriverCommon.ParamValuePair(UnitDriverCommon.ParameterType.HasEndOfQuery, true));

                if (openBlock)
                {
                    sequenceList.SequenceNumber++;
                    onEvent.Params.Add(new UnitDriverCommon.ParamValuePair(UnitDriverCommon.ParameterType.SequenceNumberStarts, sequenceList.SequenceNumber, BoschDivar700MsgHelpers.ConvertDateTimeToOmnicastPlaybackFormat(sequenceList.OpenStartTime)));
                    onEvent.Params.Add(new UnitDriverCommon.ParamValuePair(UnitDriverCommon.ParameterType.SequenceNumberEnds, sequenceList.SequenceNumber, BoschDivar700MsgHelpers.ConvertDateTimeToOmnicastPlaybackFormat(sequenceList.CurrentTime)));
                }
            }

            bool cancelled = false;
            // The read lock keeps the Cancel check and the event send consistent with code that
            // sets Cancel under the write lock.
            sequenceList.SequenceQueryLock.EnterReadLock();
            if (!sequenceList.Cancel)
            {
                sequenceList.Callback.SendBackEvent(Guid.Parse(sequenceList.UnitGuid), onEvent);
            }
            else
            {
                cancelled = true;
            }
            
            sequenceList.SequenceQueryLock.ExitReadLock();

            // For a cancelled query, the device job is cancelled with a throwaway response, and
            // the stream is closed without another read being started.
            if (cancelled)
            {
                BoschDivar700ClientMsg cancelMessage = new BoschDivar700ClientMsg();
                cancelMessage.Parameters = new string[] { sequenceList.JobId };

                var cancelResponse = new ResponseMsg();

                Arbiter.Activate(m_dispatcherQueue, new SafeIterativeTask(
                    () => m_client.CancelJob(cancelResponse, cancelMessage)));
                sequenceList.SequenceStream.Close();
            }
            else if (sequenceList.DataRemaining > 0)
            {
                // The negative of how far the last marker step ran past the buffer end. For
                // example, with BufferUsed 4094 the loop stops at 4096, so the offset is 2. The
                // next chunk then skips the two trailing bytes of the straddling marker.
                sequenceList.AlignmentOffset = lastTimeStamp - sequenceList.BufferUsed;
                int countToRead = Math.Min(sequenceList.DataRemaining, 4096);
                sequenceList.SequenceStream.BeginRead(sequenceList.Buffer, 0, countToRead, TimelineReadCallback, sequenceList);
            }
        }

        /// <summary>
        /// Stops an entity outside the command path. The throwaway response discards the cancel
        /// status, and the entry is removed once ExecuteNow returns.
        /// </summary>
        public void StopPlaybackEntity(Guid unitPlaybackGuid)
        {
            BoschDivar700PlaybackUnit playbackUnitDivar;
            if (m_runningPlaybackStreams != null && m_runningPlaybackStreams.TryGetValue(unitPlaybackGuid, out playbackUnitDivar))
            {
                var dummyResponse = new ResponseMsg();
                Arbiter.ExecuteNow(m_dispatcherQueue, new SafeIterativeTask(
                    () => StopPlayback(dummyResponse, playbackUnitDivar)));
                m_runningPlaybackStreams.RemoveSafe(unitPlaybackGuid);
            }
        }
    }
}
