/*
 * Serves playback commands for one channel of a device reached through HTTP CGI requests, and
 * reports results as events through the unit driver callbacks. Sequence queries and opens run
 * GetSequences, which asks the Recording Timeline view for a date range, groups the returned items
 * by their second format item and sends the start and end times in one SendSequenceData event
 * ending with EndOfItems. StartReplay first reads the channel's record profile and then asks for
 * that profile's stream URI, which it sends as a PlaybackStreamInfo event. Event queries and
 * exports reply at once with an EndOfItems notification and no items. Running sequence queries are
 * kept by query context id in a shared dictionary, so CancelQuery can cancel their pending
 * request.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Microsoft.Ccr.Core;
using SunapiCommon.Http;
using UnitDriverBase;
using UnitDriverCommon;

namespace SunapiCommon
{
    /// <summary>
    /// One instance serves a single channel number, and every device request goes through the
    /// shared page retriever using the unit's connection parameters.
    /// </summary>
    public class SunapiPlayback
    {
        private readonly DispatcherQueue m_dispatcherQueue;
        private readonly IUnitDriverCallbacks m_callbacks;
        private readonly SunapiUnitInfo m_unitInfo;
        private readonly SunapiHttpPageRetriever m_pageRetriever;
        private readonly int m_channelNumber;
        /// <summary>
        /// Maps a query context id to the token source of the sequence query running under it.
        /// GetSequences adds entries and removes them after replying, and CancelQuery removes them.
        /// An empty id is a valid key here, so queries without an id share the "" entry.
        /// </summary>
        private readonly ConcurrentDictionary<string, CancellationTokenSource> m_queries;

        /// <summary>
        /// Request date format for the timeline view. The trailing Z is copied as a literal
        /// character and is not computed from the value, so values must already be in UTC, which is
        /// why GetSequences calls ToUniversalTime before formatting.
        /// </summary>
        private const string DateTimeFormat_Timeline = "yyyy-MM-dd HH:mm:ssZ";
        /// <summary>
        /// Reply format for recording times, with a T separator and milliseconds. The Z is again
        /// literal, and it matches because the parsed recording times are adjusted to UTC.
        /// </summary>
        private const string DateTimeFormat_Extension = "yyyy-MM-ddTHH:mm:ss.fffZ";

        /// <summary>
        /// The defaults are factories so the end time is read fresh for each query rather than once
        /// when the type loads. The start default has Kind Unspecified, so ToUniversalTime treats
        /// it as local time and shifts it by the local offset.
        /// </summary>
        private static readonly Func<DateTime> defaultStartTime = () => new DateTime(2000, 1, 1);
        private static readonly Func<DateTime> defaultEndTime = () => System.DateTime.UtcNow;

        public SunapiPlayback(DispatcherQueue dispatcherQueue, IUnitDriverCallbacks callbacks, SunapiUnitInfo unitInfo,
            SunapiHttpPageRetriever pageRetriever, int channelNumber)
        {
            m_dispatcherQueue = dispatcherQueue;
            m_callbacks = callbacks;
            m_unitInfo = unitInfo;
            m_pageRetriever = pageRetriever;
            m_channelNumber = channelNumber;
            m_queries = new ConcurrentDictionary<string, CancellationTokenSource>();
        }

        /// <summary>
        /// Does not contact the device: it echoes the start timestamp and query context id in a
        /// SendSequenceData event flagged EndOfItems, so the caller sees a finished query with no
        /// results.
        /// </summary>
        public void QueryEvent(ResponseMsg responseMsg, Command sendCommandParams)
        {
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPlayback::QueryEvent: Enter.");
            ParamValuePair pvp;
            string startTimestamp = string.Empty;
            string queryContextId = string.Empty;
            bool withResult = true;
            if (sendCommandParams.Params.TryGetValue(ParameterType.StartTimestamp, out pvp))
            {
                startTimestamp = pvp.Value;
            }
            if (sendCommandParams.Params.TryGetValue(ParameterType.UnitPlayback_Sequence_QueryContextId, out pvp))
            {
                queryContextId = pvp.Value;
            }
            if (sendCommandParams.Params.TryGetValue(ParameterType.WithResult, out pvp))
            {
                bool.TryParse(pvp.Value, out withResult);
            }
            var assetUpdateNfy = new OnEvent(EventType.SendSequenceData, sendCommandParams.EntityGuid);
            assetUpdateNfy.Params.Add( new ParamValuePair(ParameterType.StartTimestamp, startTimestamp));
            assetUpdateNfy.Params.Add(new ParamValuePair(ParameterType.UnitPlayback_Sequence_QueryContextId, queryContextId));
            assetUpdateNfy.Params.Add(new ParamValuePair(ParameterType.EndOfItems, true));       // No assets will be returned, just a notification
            m_callbacks.SendBackEvent(m_unitInfo.Guid, assetUpdateNfy);
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPlayback::QueryEvent: Exit.");
        }

        public void QuerySequence(ResponseMsg responseMsg, Command sendCommandParams)
        {
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPlayback::QuerySequence: Enter.");
            // Wraps GetSequences, with eventSearch false, in a SafeIterativeTask for the
            // dispatcher queue, so the device is asked for recordings of type All and every
            // recording type is reported.
            Arbiter.ExecuteToCompletion(m_dispatcherQueue, new SafeIterativeTask(() => GetSequences(responseMsg, sendCommandParams, false)));
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPlayback::QuerySequence: Exit.");
        }

        /// <summary>
        /// Handled like QueryEvent: the device is not asked, and the reply is an empty
        /// SendSequenceData event carrying the echoed start timestamp and query context id.
        /// </summary>
        public void ExportSequence(ResponseMsg responseMsg, Command sendCommandParams)
        {
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPlayback::ExportSequence: Enter.");
            ParamValuePair pvp;
            string startTimestamp = string.Empty;
            string queryContextId = string.Empty;
            if (sendCommandParams.Params.TryGetValue(ParameterType.StartTimestamp, out pvp))
            {
                startTimestamp = pvp.Value;
            }
            if (sendCommandParams.Params.TryGetValue(ParameterType.UnitPlayback_Sequence_QueryContextId, out pvp))
            {
                queryContextId = pvp.Value;
            }
            var assetUpdateNfy = new OnEvent(EventType.SendSequenceData, sendCommandParams.EntityGuid);
            assetUpdateNfy.Params.Add(new ParamValuePair(ParameterType.StartTimestamp, startTimestamp));
            assetUpdateNfy.Params.Add(new ParamValuePair(ParameterType.UnitPlayback_Sequence_QueryContextId, queryContextId));
            assetUpdateNfy.Params.Add(new ParamValuePair(ParameterType.EndOfItems, true));
            m_callbacks.SendBackEvent(m_unitInfo.Guid, assetUpdateNfy);
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPlayback::ExportSequence: Exit.");
        }

        public void OpenSequence(ResponseMsg responseMsg, Command sendCommandParams)
        {
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPlayback::OpenSequence: Enter.");
            // Does the same work as QuerySequence, so opening a sequence reports the recordings of
            // the default or requested time range.
            Arbiter.ExecuteToCompletion(m_dispatcherQueue, new SafeIterativeTask(() => GetSequences(responseMsg, sendCommandParams, false)));
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPlayback::OpenSequence: Exit.");
        }

        /// <summary>
        /// No device request is needed before replay. StartReplay does all the work.
        /// </summary>
        public void InitializeReplay(ResponseMsg responseMsg, Command sendCommandParams)
        {
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPlayback::InitializeReplay: Enter.");
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPlayback::InitializeReplay: Nothing to do.");
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPlayback::InitializeReplay: Exit.");
        }

        /// <summary>
        /// Makes two device requests in order, and each yield resumes once GetWebPage has filled
        /// responseMsg and the internal response. Any failure sets UnitConnectionFailure on
        /// responseMsg and stops before an event is sent.
        /// </summary>
        public IEnumerator<ITask> StartReplay(ResponseMsg responseMsg, Command sendCommandParams, List<SunapiProfile> profiles)
        {
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPlayback::StartReplay: Enter.");

            // Find the record profile index
            var request = new SunapiCgiRequestMsg(m_unitInfo.ConnectParams, SunapiMsgCgi.Media,
                SunapiMsgSubmenu.VideoProfilePolicy, SunapiMsgAction.View, null);
            var internalResponseMsg = new SunapiHttpResponseMsg();
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(request, responseMsg, internalResponseMsg));
            // The device can report an error through an ErrorCode parameter even when the HTTP
            // exchange succeeds, so both conditions are checked.
            if (!responseMsg.IsOk() || internalResponseMsg.Contains(SunapiMsgParam.ErrorCode))
            {
                DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPlayback::StartReplay: Could not request record profile.");
                responseMsg.SetErrorInfo(StatusCode.UnitConnectionFailure, "Could not request record profile.");
                yield break;
            }
            int recordProfileNumber = 0;
            // Picks the Channel_X_RecordProfile entry whose first format item equals this channel
            // number as a string. For example, channel 2 matches an entry whose first item is "2".
            // If there is no match, recordProfileNumber stays 0.
            var recordProfilesParam = internalResponseMsg.Params.FirstOrDefault(p =>
                p.Param == SunapiMsgParam.Channel_X_RecordProfile && p.FormatItemValues != null &&
                ((object[])p.FormatItemValues)[0].Equals(m_channelNumber.ToString()));
            if (recordProfilesParam != null)
            {
                int.TryParse(recordProfilesParam.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out recordProfileNumber);
            }
            // The profile number is used directly as an index into profiles, so it must be at
            // least 1 and below Count. With three profiles, only 1 and 2 pass. A missing or
            // unparsable number is left at 0 and is rejected here.
            if (recordProfileNumber < 1 || recordProfileNumber >= profiles.Count)
            {
                DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPlayback::StartReplay: record profile number is out of bound..");
                responseMsg.SetErrorInfo(StatusCode.UnitConnectionFailure, "Record profile not found.");
                yield break;
            }

            // Get the stream URI for the record profile
            var uriParams =
                SunapiHelpers.GetStreamUriParamsList(m_unitInfo, m_channelNumber, recordProfileNumber, "rtsp_tcp", false);
            request = new SunapiCgiRequestMsg(m_unitInfo.ConnectParams, SunapiMsgCgi.Media,
                SunapiMsgSubmenu.StreamUri, SunapiMsgAction.View, uriParams);
            // A fresh response object keeps the first request's parameters out of the URI lookup.
            internalResponseMsg = new SunapiHttpResponseMsg();
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(request, responseMsg, internalResponseMsg));
            // Success needs both an OK status and a Uri parameter. An OK response without a Uri is
            // treated as a failure.
            if (responseMsg.IsOk() && internalResponseMsg.Params.Contains(SunapiMsgParam.Uri))
            {
                var uri = internalResponseMsg.Params.GetValue(SunapiMsgParam.Uri);
                var replayData = new OnEvent(EventType.PlaybackStreamInfo, sendCommandParams.EntityGuid);
                replayData.Params.UpdateOrAdd(ParameterType.IsReplayStream, true);
                // The codec comes from the same profiles entry that the record profile number
                // selected.
                replayData.Params.UpdateOrAdd(ParameterType.VideoCodecType, XmlInterfaceHelpers.ConvertCodecTypeToXmlCodec(profiles[recordProfileNumber].Codec));
                replayData.Params.UpdateOrAdd(ParameterType.StreamUrl, uri);
                m_callbacks.SendBackEvent(m_unitInfo.Guid, replayData);
            }
            else
            {
                DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPlayback::StartReplay: Could not obtain stream URI for playback stream.");
                responseMsg.SetErrorInfo(StatusCode.UnitConnectionFailure, "Could not obtain stream URI for playback stream.");
            }
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPlayback::StartReplay: Exit.");
        }

        public void PauseReplay(ResponseMsg responseMsg, Command sendCommandParams)
        {
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPlayback::PauseReplay: Enter.");
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPlayback::PauseReplay: Nothing to do.");
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPlayback::PauseReplay: Exit.");
        }

        public void StopReplay(ResponseMsg responseMsg, Command sendCommandParams)
        {
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPlayback::StopReplay: Enter.");
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPlayback::StopReplay: Nothing to do.");
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPlayback::StopReplay: Exit.");
        }

        /// <summary>
        /// Cancelling signals the token that GetSequences passed to GetWebPage, and the entry is
        /// then dropped. An empty or unknown id does nothing.
        /// </summary>
        public void CancelQuery(ResponseMsg responseMsg, Command sendCommandParams)
        {
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPlayback::CancelQuery: Enter.");
            var queryContextId = string.Empty;
            ParamValuePair pvp;
            if (sendCommandParams.Params.TryGetValue(ParameterType.UnitPlayback_Sequence_QueryContextId, out pvp))
            {
                queryContextId = pvp.Value;
            }
            CancellationTokenSource cts;
            if (!string.IsNullOrEmpty(queryContextId) && m_queries.TryGetValue(queryContextId, out cts))
            {
                cts.Cancel();
                m_queries.TryRemove(queryContextId, out cts);
            }
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPlayback::CancelQuery: Exit.");
        }

        /// <summary>
        /// Runs as an iterator on the dispatcher queue. eventSearch narrows the request to
        /// MotionDetection and keeps only recordings of that type.
        /// </summary>
        private IEnumerator<ITask> GetSequences(ResponseMsg responseMsg, Command sendCommandParams, bool eventSearch)
        {
            // Parse command parameters
            ParamValuePair pvp;
            var contextId = string.Empty;
            var queryContextId = string.Empty;
            var withResult = true;
            var startTime = defaultStartTime();
            var endTime = defaultEndTime();
            if (sendCommandParams.Params.TryGetValue(ParameterType.StartTimestamp, out pvp))
            {
                // The StartTimestamp parameter is not used as a time. It is echoed back unchanged
                // in the reply, as a context value.
                contextId = pvp.Value;
            }
            if (sendCommandParams.Params.TryGetValue(ParameterType.UnitPlayback_Sequence_QueryContextId, out pvp))
            {
                queryContextId = pvp.Value;
            }
            if (sendCommandParams.Params.TryGetValue(ParameterType.WithResult, out pvp))
            {
                bool.TryParse(pvp.Value, out withResult);
            }
            // If the parameter is missing, the default stays. If it is present but cannot be
            // parsed, TryParse sets startTime to MinValue, so it is reset to the default. The end
            // time below follows the same rule.
            if (sendCommandParams.Params.TryGetValue(ParameterType.EventSearchStartTime, out pvp) &&
                !DateTime.TryParse(pvp.Value, out startTime))
            {
                startTime = defaultStartTime();
            }
            if (sendCommandParams.Params.TryGetValue(ParameterType.EventSearchEndTime, out pvp) &&
                !DateTime.TryParse(pvp.Value, out endTime))
            {
                endTime = defaultEndTime();
            }

            var cts = new CancellationTokenSource();
            // A new query under an id that is already registered replaces the older token source.
            // The older query then keeps running but can no longer be reached by CancelQuery.
            m_queries.AddOrUpdate(queryContextId, cts, (s, c) => cts);

            // The reply is built before the request so that the failure path can send it with no
            // items.
            var response = new OnEvent(EventType.SendSequenceData, sendCommandParams.EntityGuid);
            response.Params.Add(new ParamValuePair(ParameterType.StartTimestamp, contextId));
            response.Params.Add(new ParamValuePair(ParameterType.UnitPlayback_Sequence_QueryContextId, queryContextId));

            // Build request parameters
            var requestParams = new SunapiValuePairList
            {
                // Major event type
                ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Type, eventSearch ? "MotionDetection" : "All"),
                // Start and end dates (UTC)
                ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.FromDate, startTime.ToUniversalTime().ToString(DateTimeFormat_Timeline)),
                ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.ToDate, endTime.ToUniversalTime().ToString(DateTimeFormat_Timeline)),
                // Channel
                ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.ChannelIDList, m_channelNumber)
            };

            var request = new SunapiCgiRequestMsg(m_unitInfo.ConnectParams, SunapiMsgCgi.Recording,
                SunapiMsgSubmenu.Timeline, SunapiMsgAction.View, requestParams);
            var internalResponseMsg = new SunapiHttpResponseMsg();
            // Passing the token lets CancelQuery abort the timeline request while it is in flight.
            yield return new SafeIterativeTask(() => m_pageRetriever.GetWebPage(request, responseMsg, internalResponseMsg, cts.Token));
            if (!responseMsg.IsOk() || internalResponseMsg.Contains(SunapiMsgParam.ErrorCode))
            {
                DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiPlayback::GetSequences: Failed to query sequences from device.");
                // A device failure is reported to the caller as an empty result: the status is
                // reset to OK and the reply is sent with EndOfItems.
                responseMsg.ResetToOkStatus();
                response.Params.Add(new ParamValuePair(ParameterType.EndOfItems, true));
                m_callbacks.SendBackEvent(m_unitInfo.Guid, response);
                yield break;
            }

            // Log just for debugging
            int total;
            // TotalCount is only logged. The items sent back come from the loop below.
            if (int.TryParse(internalResponseMsg.Params.GetValue(SunapiMsgParam.TotalCount), NumberStyles.Integer, CultureInfo.InvariantCulture, out total))
            {
                DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, $"SunapiPlayback::QuerySequence: Device indicated that {total} sequence exists from {startTime.ToString(DateTimeFormat_Timeline)} to {endTime.ToString(DateTimeFormat_Timeline)}.");
            }

            // Only parameters with exactly two format items are considered, and they are grouped
            // by the second item. In a group, a later value of a field overwrites an earlier one,
            // so each group yields at most one start and end pair.
            foreach (var grouping in internalResponseMsg.Params.Where(p => p.FormatItemValues != null && ((object[])p.FormatItemValues).Length == 2).GroupBy(p => ((object[])p.FormatItemValues)[1]))
            {
                DateTime? startTimestamp = null;
                DateTime? endTimestamp = null;
                string recordingType = string.Empty;
                int videoChannel = 0;
                foreach (var item in grouping.ToList())
                {
                    if (item == null)
                    {
                        continue;
                    }
                    switch (item.Param)
                    {
                        case SunapiMsgParam.Recording_StartTime:
                            DateTime start;
                            // AssumeUniversal treats a time with no zone as UTC, and
                            // AdjustToUniversal keeps the result in UTC. This lets the Z in the
                            // reply format hold true.
                            if (DateTime.TryParse(item.Value, CultureInfo.InvariantCulture,
                                DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out start))
                            {
                                startTimestamp = start;
                            }

                            // The video channel is read from the same second format item that keys
                            // the group, so every item in the group gives the same channel.
                            if (((object[])item.FormatItemValues).Length == 2)
                            {
                                int.TryParse(((object[])item.FormatItemValues)[1].ToString(), NumberStyles.Integer,
                                    CultureInfo.InvariantCulture, out videoChannel);
                            }
                            break;
                        case SunapiMsgParam.Recording_EndTime:
                            DateTime end;
                            if (DateTime.TryParse(item.Value, CultureInfo.InvariantCulture,
                                DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out end))
                            {
                                endTimestamp = end;
                            }
                            break;
                        case SunapiMsgParam.Recording_Type:
                            recordingType = item.Value;
                            break;
                    }
                }
                // A group is reported only when it has a start, an end, a type and a channel. A
                // channel of 0 means the value was missing or unparsable, so that group is
                // dropped.
                if (startTimestamp.HasValue && endTimestamp.HasValue &&
                    !string.IsNullOrEmpty(recordingType) && videoChannel != 0)
                {
                    if (!eventSearch || recordingType == "MotionDetection")
                    {
                        // Each start and end pair is indexed by its video channel, so one reply
                        // can carry times for several channels.
                        response.Params.Add(new ParamValuePair(ParameterType.EventSearchStartTime, videoChannel,
                            startTimestamp.Value.ToString(DateTimeFormat_Extension)));
                        response.Params.Add(new ParamValuePair(ParameterType.EventSearchEndTime, videoChannel,
                            endTimestamp.Value.ToString(DateTimeFormat_Extension)));
                    }
                }
            }

            response.Params.Add(new ParamValuePair(ParameterType.EndOfItems, true));
            // A cancelled query sends no reply and leaves the dictionary to CancelQuery, which has
            // already removed the entry.
            if (!cts.Token.IsCancellationRequested)
            {
                m_callbacks.SendBackEvent(m_unitInfo.Guid, response);
                m_queries.TryRemove(queryContextId, out cts);
            }
        }
    }
}
