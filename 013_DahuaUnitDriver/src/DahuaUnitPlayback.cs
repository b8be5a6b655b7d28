/*
 * Handles playback commands for one DahuaUnit. DoSendCommand routes sequence queries, query
 * cancellation and sequence opening to private iterators, and routes replay commands to
 * DahuaUnitPlaybackEntity objects keyed by entity guid. A running query and CancelQuery share a
 * CancellationTokenSource stored under the query guid. Raw SDK callbacks arrive with a play
 * handle, which m_playbackHandles maps to an entity guid and m_playbackEntities maps to the
 * entity. OpenReplay must come before the start, pause and stop commands for an entity, because
 * those commands only act on entities already in the map.
 */
namespace DahuaUnitDriver
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Threading;

    using DahuaPacketizer;

    using Microsoft.Ccr.Core;

    using UnitDriverBase;

    using UnitDriverCommon;

    using Sequence = global::DahuaUnitDriver.DahuaSdk.Sequence;

    public class DahuaUnitPlayback
    {
        public DahuaUnit DahuaUnit { get { return m_unit; } }

        public DahuaPacketizer Packetizer { get { return m_packetizer; } }

        /// <summary>
        /// The callbacks in this class only read this handle-to-guid map; no code in this class
        /// adds entries to it.
        /// </summary>
        public ThreadSafeDualDictionary<Guid, int> PlaybackHandles { get { return m_playbackHandles; } }

        private readonly DahuaPacketizer m_packetizer;

        /// <summary>
        /// An entry is added on OpenReplay and removed on OnPlaybackStop.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, DahuaUnitPlaybackEntity> m_playbackEntities;

        /// <summary>
        /// Each entry is keyed by query guid and lives from the start of QuerySequence until
        /// CancelQuery removes it or the query ends.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, CancellationTokenSource> m_cancellationTokenSources;

        private readonly ThreadSafeDualDictionary<Guid, int> m_playbackHandles;

        private readonly DahuaUnit m_unit;

        /// <summary>
        /// Handlers are attached to the unit's SdkClient, so playback events from that client reach
        /// this object from construction on.
        /// </summary>
        public DahuaUnitPlayback(DahuaUnit unit)
        {
            m_packetizer = new DahuaPacketizer();
            m_cancellationTokenSources = new ConcurrentDictionary<Guid, CancellationTokenSource>();
            m_playbackHandles = new ThreadSafeDualDictionary<Guid, int>();
            m_playbackEntities = new ConcurrentDictionary<Guid, DahuaUnitPlaybackEntity>();
            m_unit = unit;

            m_unit.SdkClient.DownloadProgress += OnDownloadProgress;
            m_unit.SdkClient.PlaybackDataReceived += OnDataReceived;
        }

        /// <summary>
        /// Detaches the handlers attached in the constructor from the same SdkClient.
        /// </summary>
        ~DahuaUnitPlayback()
        {
            m_unit.SdkClient.DownloadProgress -= OnDownloadProgress;
            m_unit.SdkClient.PlaybackDataReceived -= OnDataReceived;
        }

        /// <summary>
        /// Command types not listed here fall through without touching responseMsg. The three query
        /// command types all share QuerySequence.
        /// </summary>
        public IEnumerator<ITask> DoSendCommand(ResponseMsg responseMsg, Command sendCommandParams)
        {
            DahuaUnitPlaybackEntity playbackEntity = null;

            switch (sendCommandParams.CommandType)
            {
                case CommandType.InitReverseQuerySequenceCmd:
                case CommandType.QueryReverseSequenceCmd:
                case CommandType.QuerySequence:
                    yield return new SafeIterativeTask(() => { return QuerySequence(responseMsg, sendCommandParams); });
                    break;

                case CommandType.AbortSequence:
                    yield return new SafeIterativeTask(() => { return CancelQuery(responseMsg, sendCommandParams); });
                    break;

                case CommandType.OpenSequence:
                    yield return new SafeIterativeTask(() => { return OpenSequence(responseMsg, sendCommandParams); });
                    break;

                case CommandType.OpenReplay:
                    // The entity is created before the add; if the entity guid already has an
                    // entity, TryAdd fails, the new one is dropped and no initialisation runs.
                    playbackEntity = new DahuaUnitPlaybackEntity(this);
                    if(m_playbackEntities.TryAdd(sendCommandParams.EntityGuid, playbackEntity))
                        yield return new SafeIterativeTask(() => { return playbackEntity.InitializeReplay(responseMsg, sendCommandParams); });
                    break;

                case CommandType.OnPlaybackStart:
                    // Start and pause for an entity guid that is not in the map are ignored
                    // silently.
                    if (m_playbackEntities.TryGetValue(sendCommandParams.EntityGuid, out playbackEntity))
                        yield return new SafeIterativeTask(() => { return playbackEntity.StartReplay(responseMsg, sendCommandParams); });
                    break;

                case CommandType.OnPlaybackPause:
                    if (m_playbackEntities.TryGetValue(sendCommandParams.EntityGuid, out playbackEntity))
                        yield return new SafeIterativeTask(() => { return playbackEntity.PauseReplay(responseMsg, sendCommandParams); });
                    break;

                case CommandType.OnPlaybackStop:
                    // The entity is removed before StopReplay, so progress or data callbacks
                    // arriving during the stop no longer find it.
                    if (m_playbackEntities.TryRemove(sendCommandParams.EntityGuid, out playbackEntity))
                        yield return new SafeIterativeTask(() => { return playbackEntity.StopReplay(responseMsg, sendCommandParams); });
                    break;
            }
        }

        /// <summary>
        /// Requires the stream guid and a parseable query guid; without them it sets
        /// InvalidParameter and sends no event.
        /// </summary>
        private IEnumerator<ITask> QuerySequence(ResponseMsg responseMsg, Command sendCommandParams)
        {
            Guid queryGuid;

            ParamValuePair sequenceQueryStreamGuidParam;
            ParamValuePair sequenceQueryGuidParam;
            CancellationTokenSource cancellationTokenSource;

            if (sendCommandParams.Params.TryGetValue(ParameterType.SequenceQueryStreamGuid, out sequenceQueryStreamGuidParam) &&
                sendCommandParams.Params.TryGetValue(ParameterType.SequenceQueryGuid, out sequenceQueryGuidParam) &&
                Guid.TryParse(sequenceQueryGuidParam.Value, out queryGuid))
            {
                cancellationTokenSource = new CancellationTokenSource();
                var cancellationToken = cancellationTokenSource.Token;
                // The indexer replaces any earlier source stored under the same query guid.
                m_cancellationTokenSources[queryGuid] = cancellationTokenSource;

                ParamValuePair startTimeParam;
                // The start time is read from the RBSSchedulePlayEndDate parameter; a missing or
                // unparseable value becomes DateTime.MinValue. AssumeUniversal reads a value
                // without a zone as UTC and returns it as local time, and ToUniversalTime below
                // turns it back into UTC.
                sendCommandParams.Params.TryGetValue(ParameterType.RBSSchedulePlayEndDate, out startTimeParam);
                DateTime startTime;
                if (startTimeParam == null || !DateTime.TryParse(startTimeParam.Value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out startTime))
                {
                    startTime = DateTime.MinValue;
                }

                ParamValuePair endTimeParam;
                sendCommandParams.Params.TryGetValue(ParameterType.RBSSchedulePlayEndTime, out endTimeParam);
                DateTime endTime;
                if (endTimeParam == null || !DateTime.TryParse(endTimeParam.Value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out endTime))
                {
                    // A missing or unparseable end time defaults to the current UTC time, so the
                    // query runs up to now.
                    endTime = DateTime.UtcNow;
                }

                // The reply echoes both guids so the receiver can match it to its request.
                var sequenceResponse = new OnEvent(EventType.SendSequenceData, sendCommandParams.EntityGuid);
                sequenceResponse.Params.Add(new ParamValuePair(ParameterType.SequenceQueryStreamGuid, sequenceQueryStreamGuidParam.Value));
                sequenceResponse.Params.Add(new ParamValuePair(ParameterType.SequenceQueryGuid, sequenceQueryGuidParam.Value));

                var channel = m_unit.GetEntityNumberZeroBased(sendCommandParams.EntityGuid);

                List<Sequence> sequences = null;
                yield return new SafeIterativeTask(() =>
                {
                    // The token lets CancelQuery stop the SDK query while it runs.
                    return AsyncAction.Execute(responseMsg, () => { sequences = m_unit.SdkClient.QuerySequence(startTime.ToUniversalTime(), endTime.ToUniversalTime(), channel, cancellationToken); });
                });

                // After cancellation no event is sent. CancelQuery has already removed the source,
                // so skipping the removal below leaves nothing behind.
                if (cancellationToken.IsCancellationRequested)
                {
                    DebugTrace.Info(DahuaUnitDriver.UnitDriverName, m_unit.UnitGuid, "Sequence query cancelled.");
                    yield break;
                }

                if (responseMsg.IsOk() && sequences != null)
                {
                    // Indexes start at 1 and each sequence adds one start and end pair. Two
                    // sequences give pairs 1 and 2 followed by EndOfTransfer; an empty list sends
                    // only the echoed guids and EndOfTransfer.
                    int i = 1;
                    foreach (var sequence in sequences)
                    {
                        sequenceResponse.Params.Add(new ParamValuePair(ParameterType.RBSSchedulePlayEndDate, i, DahuaHelpers.ConvertToOmnicastPlaybackFormat(sequence.StartTime)));
                        sequenceResponse.Params.Add(new ParamValuePair(ParameterType.RBSSchedulePlayEndTime, i, DahuaHelpers.ConvertToOmnicastPlaybackFormat(sequence.EndTime)));
                        ++i;
                    }

                    sequenceResponse.Params.Add(new ParamValuePair(ParameterType.EndOfTransfer, true));
                    m_unit.DriverCallbacks.SendBackEvent(m_unit.UnitGuid, sequenceResponse);
                }
                else
                {
                    // On failure or a null list no event is sent, and the token source is still
                    // removed below.
                    DebugTrace.Warning(DahuaUnitDriver.UnitDriverName, m_unit.UnitGuid, "Sequence query failed.");
                }

                // Runs after both success and failure, so a finished query can no longer be
                // cancelled.
                m_cancellationTokenSources.TryRemove(queryGuid, out cancellationTokenSource);
            }
            else
            {
                responseMsg.SetErrorInfo(StatusCode.InvalidParameter, "Missing parameters for sequence query.");
            }
        }

        /// <summary>
        /// Parses the same parameters as QuerySequence. The query guid is only validated, and no
        /// token source is created, so CancelQuery cannot stop this call.
        /// </summary>
        private IEnumerator<ITask> OpenSequence(ResponseMsg responseMsg, Command sendCommandParams)
        {
            ParamValuePair sequenceQueryStreamGuidParam;
            ParamValuePair sequenceQueryGuidParam;
            Guid queryGuid;

            if (sendCommandParams.Params.TryGetValue(ParameterType.SequenceQueryStreamGuid, out sequenceQueryStreamGuidParam) &&
                sendCommandParams.Params.TryGetValue(ParameterType.SequenceQueryGuid, out sequenceQueryGuidParam) &&
                Guid.TryParse(sequenceQueryGuidParam.Value, out queryGuid))
            {
                ParamValuePair startTimeParam;
                sendCommandParams.Params.TryGetValue(ParameterType.RBSSchedulePlayEndDate, out startTimeParam);
                DateTime startTime;
                if (startTimeParam == null || !DateTime.TryParse(startTimeParam.Value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out startTime))
                {
                    startTime = DateTime.MinValue;
                }

                ParamValuePair endTimeParam;
                sendCommandParams.Params.TryGetValue(ParameterType.RBSSchedulePlayEndTime, out endTimeParam);
                DateTime endTime;
                if (endTimeParam == null || !DateTime.TryParse(endTimeParam.Value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out endTime))
                {
                    endTime = DateTime.UtcNow;
                }

                var sequenceResponse = new OnEvent(EventType.SendSequenceData, sendCommandParams.EntityGuid);
                sequenceResponse.Params.Add(new ParamValuePair(ParameterType.SequenceQueryStreamGuid, sequenceQueryStreamGuidParam.Value));
                sequenceResponse.Params.Add(new ParamValuePair(ParameterType.SequenceQueryGuid, sequenceQueryGuidParam.Value));

                var channel = m_unit.GetEntityNumberZeroBased(sendCommandParams.EntityGuid);

                var result = false;
                yield return new SafeIterativeTask(() =>
                {
                    return AsyncAction.Execute(responseMsg, () => { result = m_unit.SdkClient.QueryRecordByTime(startTime.ToUniversalTime(), endTime.ToUniversalTime(), channel); });
                });

                // If the SDK finds no recording or the call fails, nothing is sent and responseMsg
                // keeps any error set by the action.
                if (!responseMsg.IsOk() || !result)
                {
                    DebugTrace.Warning(DahuaUnitDriver.UnitDriverName, m_unit.UnitGuid, "Open sequence failed.");
                    yield break;
                }
                    
                // Instead of listing recorded ranges, the reply reports a single sequence at index
                // 1 spanning the requested start and end times.
                sequenceResponse.Params.Add(new ParamValuePair(ParameterType.RBSSchedulePlayEndDate, 1, DahuaHelpers.ConvertToOmnicastPlaybackFormat(startTime.ToUniversalTime())));
                sequenceResponse.Params.Add(new ParamValuePair(ParameterType.RBSSchedulePlayEndTime, 1, DahuaHelpers.ConvertToOmnicastPlaybackFormat(endTime.ToUniversalTime())));

                sequenceResponse.Params.Add(new ParamValuePair(ParameterType.EndOfTransfer, true));

                m_unit.DriverCallbacks.SendBackEvent(m_unit.UnitGuid, sequenceResponse);
            }
            else
            {
                // A missing stream guid, a missing query guid or an unparseable query guid all end
                // here.
                responseMsg.SetErrorInfo(StatusCode.InvalidParameter, "Missing parameters for playback.");
            }
        }

        /// <summary>
        /// Removes the query's source before cancelling it, so the running QuerySequence skips its
        /// own removal. A missing or unknown query guid does nothing, and responseMsg is never
        /// changed.
        /// </summary>
        private IEnumerator<ITask> CancelQuery(ResponseMsg responseMsg, Command sendCommandParams)
        {
            Guid queryGuid;

            CancellationTokenSource cancellationTokenSource;
            ParamValuePair sequenceQueryGuidParam;

            if (sendCommandParams.Params.TryGetValue(ParameterType.SequenceQueryGuid, out sequenceQueryGuidParam) &&
                Guid.TryParse(sequenceQueryGuidParam.Value, out queryGuid))
            {
                if (m_cancellationTokenSources.TryRemove(queryGuid, out cancellationTokenSource))
                {
                    cancellationTokenSource.Cancel();
                }
            }

            yield break;
        }

        /// <summary>
        /// Called by the SDK client with its play handle. Handles with no guid, or guids with no
        /// live entity, are dropped.
        /// </summary>
        private void OnDownloadProgress(int playHandle, uint totalSize, uint downloadedSize)
        {
            Guid guid;
            DahuaUnitPlaybackEntity dahuaUnitPlaybackEntity;

            if(m_playbackHandles.TryGetValue(playHandle, out guid) && m_playbackEntities.TryGetValue(guid, out dahuaUnitPlaybackEntity))
                dahuaUnitPlaybackEntity.OnDownloadProgress(totalSize, downloadedSize);
        }

        /// <summary>
        /// Passes the raw buffer pointer and size through unchanged to the entity found through the
        /// same handle-to-guid-to-entity lookup as progress events.
        /// </summary>
        private void OnDataReceived(int playHandle, IntPtr buffer, uint bufferSize)
        {
            Guid guid;
            DahuaUnitPlaybackEntity dahuaUnitPlaybackEntity;

            if (m_playbackHandles.TryGetValue(playHandle, out guid) && m_playbackEntities.TryGetValue(guid, out dahuaUnitPlaybackEntity))
                dahuaUnitPlaybackEntity.OnDataReceived(buffer, bufferSize);
        }
    }
}
