/*
 * Coordinates ONVIF recording search and replay on a device through CCR iterator tasks. Search
 * registers a session under its QueryContextId, reads the device's recording summary, narrows the
 * session's time window to the recorded span, then runs FindRecordings followed by
 * FindRecordingEvents, which turns track-state events for the recordings it found into
 * RecordingSequence objects for the caller's callback. The m_searchSessions dictionary is state
 * shared by all calls: Search adds and removes entries, CancelSearch removes them, and the
 * retrieve stages check for an entry before polling. Device faults are recorded on ResponseMsg and
 * reset to OK after each stage, so the next stage and the cleanup still run. GetRecordingStreamUri
 * stands apart and only asks the replay service for a stream URI.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Microsoft.Ccr.Core;
using ONVIFCommunicationLayer.Replay;
using ONVIFCommunicationLayer.Search;
using ONVIFCommunicationLayer.ServiceWrappers;
using OnvifServicesLatest;
using OnvifServicesLatest.Replay;
using OnvifServicesLatest.Search;
using UnitDriverBase;
using UnitDriverCommon;
using CcrServiceBase = Microsoft.Ccr.Core.CcrServiceBase;

namespace ONVIFProfileG.Playback
{
    /// <summary>
    /// Manages operations dealing with searching and replaying recordings on an ONVIF device as per the ONVIF Profile G specification
    /// </summary>
    public class SearchManager
    {
        public delegate void GetRecordingStreamUriReturnDelegate(string recordingStreamUri);
        /// <summary>
        /// Receives the finished sequences together with the session they belong to; Search passes
        /// an empty array when the summary shows nothing to search.
        /// </summary>
        public delegate void ProcessRecordingSequencesDelegate(RecordingSequence[] recordings, SearchSession searchSession);
        public delegate void ProcessRecordingsDelegate(RecordingInformation[] recordings);

        private readonly SearchPortClientCcr m_searchService;
        private readonly ReplayPortClientCcr m_replayService;
        /// <summary>
        /// Keyed by QueryContextId; an entry means a search is in progress. The retrieve stages
        /// check for the entry before polling, so a search removed by CancelSearch does not start
        /// another polling stage.
        /// </summary>
        private readonly ThreadSafeDictionary<string, SearchSession> m_searchSessions = new ThreadSafeDictionary<string, SearchSession>();

        /// <summary>
        /// Constructor for SearchManager
        /// </summary>
        public SearchManager(SearchPortClientCcr searchService, ReplayPortClientCcr replayService)
        {
            this.m_searchService = searchService;
            this.m_replayService = replayService;
        }

        /// <summary>
        /// Begins the recording search sequence
        /// </summary>
        /// <param name="searchSession">Current search session object</param>
        /// <param name="responseMsg">ResponseMsg object</param>
        /// <param name="processRecordingSequences">Callback function to handle resulting recording sequences</param>
        /// <returns>Iterator used by CCR</returns>
        public IEnumerator<ITask> Search(SearchSession searchSession, ResponseMsg responseMsg, ProcessRecordingSequencesDelegate processRecordingSequences)
        {
            // A second Search with the same QueryContextId returns at once without calling the
            // callback, while the first search carries on.
            if (m_searchSessions.ContainsKey(searchSession.QueryContextId))
            {
                yield break;
            }
            m_searchSessions.Add(searchSession.QueryContextId, searchSession);

            //check the recording summary to eliminate searches where there are no recordings present
            RecordingSummary recordingSummary = null;
            // A failed call is ignored by the empty handler, which leaves recordingSummary null;
            // that is then handled the same way as a device with no recordings.
            yield return m_searchService.GetRecordingSummaryCcr(new GetRecordingSummary())
                .Choice(result => recordingSummary = result?.Summary,
                CcrServiceBase.EmptyHandler);

            // No summary, an empty or inverted data span, or a zero recording count completes the
            // search at once with an empty result and no further device calls.
            if (recordingSummary == null ||
                recordingSummary.DataFrom >= recordingSummary.DataUntil ||
                recordingSummary.NumberRecordings <= 0)
            {
                searchSession.SearchState = SearchState.Completed;
                processRecordingSequences(new RecordingSequence[0], searchSession);
            }
            else
            {
                // A requested window is intersected with the recorded span. Example: requested
                // 08:00–12:00 against data from 10:00 to 20:00 gives 10:00–12:00.
                if (searchSession.ValidTimeRange)
                {
                    //shrink search session time range to times within recording range
                    var earliestRecordingTime = recordingSummary.DataFrom.ToUniversalTime();
                    searchSession.StartTime = searchSession.StartTime > earliestRecordingTime ? searchSession.StartTime : earliestRecordingTime;
                    // If the window lies wholly before the recorded data, for example 06:00–09:00
                    // against data from 10:00, the raised start passes the end and the window is
                    // marked invalid, so no device search is made.
                    if (searchSession.StartTime >= searchSession.EndTime)
                    {
                        searchSession.ValidTimeRange = false;
                    }
                    else
                    {
                        var latestRecordingTime = recordingSummary.DataUntil.ToUniversalTime();
                        searchSession.EndTime = searchSession.EndTime < latestRecordingTime ? searchSession.EndTime : latestRecordingTime;
                    }
                }
                else
                {
                    // Without a requested window the whole recorded span, converted to UTC,
                    // becomes the search window.
                    searchSession.StartTime = recordingSummary.DataFrom.ToUniversalTime();
                    searchSession.EndTime = recordingSummary.DataUntil.ToUniversalTime();
                    searchSession.ValidTimeRange = true;
                }

                if (searchSession.ValidTimeRange)
                {
                    var recordingInformations = new List<RecordingInformation>();
                    // The two stages run in order: FindRecordings fills recordingInformations
                    // through AddRange, and FindRecordingEvents needs that list to limit its scope
                    // to those recording tokens.
                    yield return new SafeIterativeTask(() => FindRecordings(searchSession, responseMsg, recordingInformations.AddRange));
                    yield return new SafeIterativeTask(() => FindRecordingEvents(searchSession, recordingInformations, responseMsg, processRecordingSequences));
                }
            }

            //clean out dictionary if search is finished
            m_searchSessions.RemoveSafe(searchSession.QueryContextId);
        }

        /// <summary>
        /// Cancels an in-progress recording search
        /// </summary>
        /// <param name="responseMsg">ResponseMsg object</param>
        /// <param name="sendCommandParams">Command that contains search to be cancelled</param>
        /// <returns>Iterator used by CCR</returns>
        public IEnumerator<ITask> CancelSearch(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // Extract search session token from CommandMsg.
            ParamValuePair contextPvp;
            // The RecordingSearchToken parameter is used as the QueryContextId key, not as a
            // device search token.
            if (sendCommandParams.Params.TryGetValue(ParameterType.RecordingSearchToken, out contextPvp) &&
                m_searchSessions.ContainsKey(contextPvp.Value))
            {
                var searchSession = m_searchSessions[contextPvp.Value];
                // Clearing Running and ending both device searches stops the work on the device.
                // EndSearchSession skips empty tokens, so a stage that has not started or has
                // already cleared its token is not ended again.
                if (searchSession != null && searchSession.SearchState != SearchState.Completed)
                {
                    searchSession.Running = false;
                    yield return new SafeIterativeTask(() => EndSearchSession(responseMsg, searchSession.SearchToken));
                    yield return new SafeIterativeTask(() => EndSearchSession(responseMsg, searchSession.SearchEventsToken));
                }
                // The entry is removed even for a completed search, so a later Search can reuse
                // the QueryContextId.
                m_searchSessions.RemoveSafe(searchSession.QueryContextId);
            }
        }

        /// <summary>
        /// Requests and returns a recording stream URI for a given recording token
        /// </summary>
        /// <param name="recordingToken">Token of interest representing the recording</param>
        /// <param name="responseMsg">ResponseMsg object</param>
        /// <param name="returnDelegate">Callback for returning stream URI</param>
        /// <returns>Iterator used by CCR</returns>
        public IEnumerator<ITask> GetRecordingStreamUri(string recordingToken, ResponseMsg responseMsg, GetRecordingStreamUriReturnDelegate returnDelegate)
        {
            // Without a callback the URI could not be delivered, so no request is sent.
            if (returnDelegate == null)
            {
                yield break;
            }

            // Asks for RTP unicast carried over RTSP.
            var sSetup  = new StreamSetup
            {
                Stream = StreamType.RTPUnicast,
                Transport = new Transport
                {
                    Protocol = TransportProtocol.RTSP
                }
            };

            // A reply without a result passes null to the callback. A fault is recorded on
            // responseMsg and the callback is not invoked.
            yield return m_replayService.GetReplayUriCcr(new GetReplayUri {StreamSetup = sSetup, RecordingToken = recordingToken})
                .Choice(result => returnDelegate(result?.Uri),
                        exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));
        }

        private IEnumerator<ITask> FindRecordings(SearchSession searchSession, ResponseMsg responseMsg, ProcessRecordingsDelegate processRecordings)
        {
            // The state is reset to Unknown so the polling loop in RetrieveRecordings runs; the
            // event stage resets the same shared field again later.
            searchSession.SearchState = SearchState.Unknown;
            // An empty list means the scope carries the video-track filter and no recording
            // tokens.
            var searchScope = BuildSearchScope(searchSession, new RecordingInformation[0]);

            // Caps matches at MaxNumberOfRecordings and asks the device to keep the search alive
            // for SearchKeepAlive between requests.
            var findRecordingsRequest = new FindRecordings
            {
                Scope = searchScope,
                MaxMatches = MaxNumberOfRecordings,
                MaxMatchesSpecified = true,
                KeepAliveTime = SearchKeepAlive
            };

            yield return m_searchService.FindRecordingsCcr(findRecordingsRequest)
                .Choice(result => searchSession.SearchToken = result?.SearchToken,
                    exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            // When FindRecordings fails, the token is cleared and the status reset before
            // returning. The callback is never invoked, so the list stays empty and Search still
            // goes on to the event stage.
            if (!responseMsg.IsOk())
            {
                searchSession.SearchToken = string.Empty;
                responseMsg.ResetToOkStatus();
                yield break;
            }

            yield return new SafeIterativeTask(() => RetrieveRecordings(searchSession, responseMsg, processRecordings));

            // A search that did not reach Completed, after a fault or a cancellation, is ended
            // explicitly so the device can release it. The token is then cleared so CancelSearch
            // will not end it again.
            if (searchSession.SearchState != SearchState.Completed)
            {
                yield return new SafeIterativeTask(() => EndSearchSession(responseMsg, searchSession.SearchToken));
            }
            searchSession.SearchToken = string.Empty;
            responseMsg.ResetToOkStatus();
        }

        private IEnumerator<ITask> RetrieveRecordings(SearchSession searchSession, ResponseMsg responseMsg, ProcessRecordingsDelegate processRecordings)
        {
            if (!m_searchSessions.ContainsKey(searchSession.QueryContextId))
            {
                yield break;
            }

            // Polls until the device reports Completed or a fault is recorded. Each call asks for
            // 1 to 32 results and lets the device wait up to RetrieveRecordingsWaitTime for them.
            while (searchSession.SearchState != SearchState.Completed && responseMsg.IsOk())
            {
                FindRecordingResultList findRecordingResultList = null;
                var searchResult = m_searchService.GetRecordingSearchResultsCcr(new GetRecordingSearchResults
                {
                    SearchToken = searchSession.SearchToken,
                    MinResults = 1,
                    MinResultsSpecified = true,
                    MaxResults = MaxNumberOfRecordings,
                    MaxResultsSpecified = true,
                    WaitTime = RetrieveRecordingsWaitTime
                });

                yield return searchResult.Choice(result => findRecordingResultList = result?.ResultList,
                    exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                if (findRecordingResultList != null)
                {
                    // The device's reported state drives the loop, so a result list in the
                    // Completed state ends polling after this page is handled.
                    searchSession.SearchState = findRecordingResultList.SearchState;
                    if (findRecordingResultList.RecordingInformation != null)
                    {
                        // Recordings that are removed or being removed, or that lack either the
                        // earliest or the latest recording time, are dropped. The callback runs
                        // once for each page and may get an empty array.
                        var recordings = findRecordingResultList.RecordingInformation
                            .Where(recordingInformation => recordingInformation != null &&
                                                           //Recording status "Removed" and "Removing" do not have valid recordings.
                                                           recordingInformation.RecordingStatus != RecordingStatus.Removed &&
                                                           recordingInformation.RecordingStatus != RecordingStatus.Removing &&
                                                           recordingInformation.EarliestRecordingSpecified &&
                                                           recordingInformation.LatestRecordingSpecified).ToList();
                        processRecordings?.Invoke(recordings.ToArray());
                    }
                }
            }
        }

        private IEnumerator<ITask> FindRecordingEvents(SearchSession searchSession, IEnumerable<RecordingInformation> recordingInformations, ResponseMsg responseMsg, ProcessRecordingSequencesDelegate processRecordingSequences)
        {
            searchSession.SearchState = SearchState.Unknown;
            var searchScope = BuildSearchScope(searchSession, recordingInformations);

            // Builds a wsnt:TopicExpression in the Concrete dialect and declares the tns1 prefix
            // on it, so the topic string resolves to the ONVIF topics namespace.
            var topicExpression = new XmlDocument().CreateElement("wsnt", "TopicExpression", "http://docs.oasis-open.org/wsn/b-2");
            topicExpression.SetAttribute("Dialect", "http://docs.oasis-open.org/wsn/t-1/TopicExpression/Concrete");
            topicExpression.SetAttribute("xmlns:tns1", "http://www.onvif.org/ver10/topics");
            topicExpression.InnerText = RecordingEventTopic;

            var eventFilter = new EventFilter {Any = new XmlElement[] {topicExpression}};

            // Cuts each bound to whole seconds by removing the sub-second ticks while keeping its
            // Kind. Example: 10:00:05.750 becomes 10:00:05.000.
            var startTime = new DateTime(searchSession.StartTime.Ticks - (searchSession.StartTime.Ticks % TimeSpan.TicksPerSecond), searchSession.StartTime.Kind);
            var endTime = new DateTime(searchSession.EndTime.Ticks - (searchSession.EndTime.Ticks % TimeSpan.TicksPerSecond), searchSession.EndTime.Kind);

            // IncludeStartState asks the device to also report each track's state at the start
            // point. MaxMatches is left unspecified, so no match cap is sent.
            var findEventsRequest = new FindEvents
            {
                StartPoint = startTime,
                EndPoint = endTime,
                EndPointSpecified = true,
                Scope = searchScope,
                SearchFilter = eventFilter,
                IncludeStartState = true,
                MaxMatchesSpecified = false,
                KeepAliveTime = SearchKeepAlive
            };

            yield return m_searchService.FindEventsCcr(findEventsRequest)
                .Choice(result => searchSession.SearchEventsToken = result?.SearchToken,
                    exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

            // On a failed FindEvents the sequence callback is never invoked, and Search's cleanup
            // still runs.
            if (!responseMsg.IsOk())
            {
                searchSession.SearchEventsToken = string.Empty;
                responseMsg.ResetToOkStatus();
                yield break;
            }

            yield return new SafeIterativeTask(() => RetrieveRecordingEvents(searchSession, responseMsg, processRecordingSequences));

            if (searchSession.SearchState != SearchState.Completed)
            {
                yield return new SafeIterativeTask(() => EndSearchSession(responseMsg, searchSession.SearchEventsToken));
            }
            searchSession.SearchEventsToken = string.Empty;
            responseMsg.ResetToOkStatus();
        }

        private IEnumerator<ITask> RetrieveRecordingEvents(SearchSession searchSession, ResponseMsg responseMsg, ProcessRecordingSequencesDelegate processRecordingSequences)
        {
            if (!m_searchSessions.ContainsKey(searchSession.QueryContextId))
            {
                yield break;
            }

            // One builder is used for every page, and the sequences from all pages are gathered
            // before the caller is told.
            var sequenceBuilder = new RecordingSequenceBuilder();
            var recordingSequences = new List<RecordingSequence>();

            while (searchSession.SearchState != SearchState.Completed && responseMsg.IsOk())
            {
                FindEventResultList findEventResultList = null;

                var searchResult = m_searchService.GetEventSearchResultsCcr(new GetEventSearchResults
                {
                    SearchToken = searchSession.SearchEventsToken,
                    MinResults = 1,
                    MinResultsSpecified = true,
                    MaxResults = MaxNumberOfRecordings,
                    MaxResultsSpecified = true,
                    WaitTime = RetrieveRecordingsWaitTime
                });

                yield return searchResult.Choice(result => findEventResultList = result?.ResultList,
                    exception => SoapFaultHelper.HandleServiceException(responseMsg, exception));

                if (findEventResultList != null)
                {
                    searchSession.SearchState = findEventResultList.SearchState;
                    if (findEventResultList.Result != null)
                    {
                        // Events without a track token or a recording token are dropped before
                        // sequences are built.
                        var recordingEvents = findEventResultList.Result.Where(recordingEvent => recordingEvent != null && !string.IsNullOrEmpty(recordingEvent.TrackToken) && !string.IsNullOrEmpty(recordingEvent.RecordingToken)).ToList();
                        recordingSequences.AddRange(sequenceBuilder.BuildRecordingEvents(recordingEvents, searchSession));
                    }
                }
            }
            // The callback runs once after polling ends, whether it ended on Completed or on a
            // fault, and carries whatever sequences were gathered, possibly none.
            processRecordingSequences?.Invoke(recordingSequences.ToArray(), searchSession);
        }

        private SearchScope BuildSearchScope(SearchSession searchSession, IEnumerable<RecordingInformation> recordingsInformations)
        {
            var videoSourceRef = new SourceReference
            {
                Token = searchSession.VideoSourceToken
            };

            var searchScope = new SearchScope
            {
                RecordingInformationFilter = RecordingInformationfilter,
                IncludedRecordings = recordingsInformations.Select(recordingInformation => recordingInformation.RecordingToken).ToArray()
            };
            return searchScope;
        }

        private IEnumerator<ITask> EndSearchSession(ResponseMsg responseMsg, string searchSessionToken)
        {
            // Empty or null tokens mean no device search is open, so no EndSearch is sent.
            if (!string.IsNullOrEmpty(searchSessionToken))
            {
                yield return m_searchService.EndSearchCcr(new EndSearch { SearchToken = searchSessionToken })
                    .Choice(CcrServiceBase.EmptyHandler,
                        exception =>SoapFaultHelper.HandleServiceException(responseMsg, exception));

                // Any fault from EndSearch is reset so ending a search never leaves an error
                // status for the caller.
                responseMsg.ResetToOkStatus();
            }
        }

        #region Constants

        private const string RecordingInformationfilter = "boolean(//Track[TrackType = \"Video\"])";
        private const string RecordingEventTopic = @"tns1:RecordingHistory/Track/State";
        /// <summary>
        /// ISO 8601 duration of 10 seconds, the time the device keeps a search open between
        /// requests.
        /// </summary>
        private const string SearchKeepAlive = "PT10S";
        /// <summary>
        /// ISO 8601 duration of 5 seconds that each results request may wait for at least one
        /// result.
        /// </summary>
        private const string RetrieveRecordingsWaitTime = "PT5S";
        /// <summary>
        /// Used both as the FindRecordings match limit and as the page size for both results
        /// requests.
        /// </summary>
        private const int MaxNumberOfRecordings = 32;

        #endregion
    }
}
