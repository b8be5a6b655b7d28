using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using SunapiCommon.Http;
using UnitDriverBase;
using UnitDriverCommon;

namespace SunapiCommon
{
    /// <summary>
    /// Defines a client for a Sunapi event
    /// </summary>
    public class SunapiEventClient : IDisposable
    {
        /// <summary>
        /// A regex to match the event line
        /// </summary>
        private const string EventLinePattern = @"([a-zA-Z0-9\.]+)=(True|False)";

        /// <summary>
        /// The size of the buffer
        /// </summary>
        private const int BufferSize = 2048;

        /// <summary>
        /// A dictionary of event/last state to check for state changes
        /// </summary>
        private readonly Dictionary<string, string> m_eventState;

        /// <summary>
        /// The connection parameters for the unit
        /// </summary>
        private readonly SunapiUnitInfo m_unitInfo;

        /// <summary>
        /// The Sunapi Web client to use to get events
        /// </summary>
        private SunapiWebClient m_client;

        /// <summary>
        /// The stream object to read data from
        /// </summary>
        private Stream m_stream;

        /// <summary>
        /// The data received from the unit
        /// </summary>
        private string m_data;

        /// <summary>
        /// The uri to use to GET events
        /// </summary>
        private Uri m_uri;

        /// <summary>
        /// Gets or sets the channel events supported
        /// </summary>
        private SunapiChannelEvent ChannelEventsSupported { get; set; }

        /// <summary>
        /// Gets a value indicating whether alarm input events are supported or not
        /// </summary>
        private bool IsAlarmInputEventSupported { get; set; }

        /// <summary>
        /// Gets or sets the event's Entity Caps associated with the unit
        /// </summary>
        public EntityCaps EntityCaps { get; set; }

        /// <summary>
        /// An event that is triggered when the event stream expiry time is updated
        /// </summary>
        public event EventHandler<SunapiEventArgs> ExpiryTimeUpdated;

        /// <summary>
        /// An event that is triggered when an event is received
        /// </summary>
        public event EventHandler<SunapiEventArgs> EventTriggered;

        /// <summary>
        /// Gets a value indicating whether we can raise errors
        /// </summary>
        public bool CanRaiseError { get; private set; }

        /// <summary>
        /// An event that is triggered when there is an error
        /// </summary>
        public event EventHandler<SunapiEventArgs> Error;

        /// <summary>
        /// Gets a value indicating whether this client supports events or not -
        /// if at least one event is supported by events, return true
        /// </summary>
        public bool AreEventsSupported => ChannelEventsSupported != SunapiChannelEvent.None || IsAlarmInputEventSupported;

        /// <summary>
        /// Gets or sets the frequency of events from the unit
        /// </summary>
        public int Frequency { get; set; }

        // Maximum frequency allowed from Sunapi
        private const int MaxFrequency = 60;

        // Minimum frequency allowed from Sunapi
        private const int MinFrequency = 1;

        /// <summary>
        /// The disposed flag
        /// </summary>
        private bool m_disposed;

        /// <summary>
        /// The event network lock object
        /// </summary>
        private readonly object m_networkLock = new object();

        /// <summary>
        /// Set by a read callback that handled its data, so that a loop whose read completed
        /// synchronously issues the next one; read and written under the network lock
        /// </summary>
        private bool m_readNext;

        /// <summary>
        /// Initializes a new instance of the SunapiEventClient class
        /// </summary>
        /// <param name="unitInfo">The information for the unit to create the client for</param>
        /// <param name="updateFrequency">The frequency of the events</param>
        public SunapiEventClient(SunapiUnitInfo unitInfo, int updateFrequency)
        {
            m_unitInfo = unitInfo;
            m_eventState = new Dictionary<string, string>();
            m_data = string.Empty;
            // Clamps the requested frequency to 1..60 seconds; for example 0 becomes 1 and 120
            // becomes 60. The same value sets the periodicity request parameter and the expiry
            // offset.
            Frequency = Math.Max(MinFrequency, Math.Min(updateFrequency, MaxFrequency));
        }

        #region IDisposable Implementation

        /// <summary>
        /// The dispose method
        /// </summary>
        public void Dispose()
        {
            if (!m_disposed)
            {
                // Stopping before the flag is set means a second Dispose call does nothing, while
                // the first call still closes the client and the stream.
                StopEventStream();
                m_disposed = true;
            }
        }

        #endregion

        /// <summary>
        /// Method to call when a network connection is opened
        /// </summary>
        /// <param name="sender">The sending object</param>
        /// <param name="args">The event arguments</param>
        public void OnConnectionOpen(object sender, OpenReadCompletedEventArgs args)
        {
            try
            {
                lock (m_networkLock)
                {
                    // Result throws if the open failed or was cancelled, and the catch below only
                    // traces it, so no error is raised and a restart depends on the manager's
                    // expiry timer.
                    var stream = args.Result;
                    if (stream != null)
                    {
                        m_stream = stream;
                        DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiEvent::OnConnectionOpen: Starting reading data.");
                        var state = new SunapiEventState
                        {
                            Stream = stream,
                            Buffer = new byte[BufferSize],
                            Client = sender as SunapiWebClient,
                        };

                        // Reports a fresh expiry as soon as the stream opens, so the manager does
                        // not judge a just-opened stream dead before any data arrives.
                        RaiseExpiryTimeUpdated();

                        IAsyncResult result;
                        // A read that completes synchronously has already run OnReceiveEvents
                        // inline, and that callback does not issue the next read in that case;
                        // this loop issues it instead, unless the callback ended the chain (the
                        // stream closed, no EntityCaps, an error).
                        do
                        {
                            m_readNext = false;
                            result = m_stream.BeginRead(state.Buffer, 0, state.Buffer.Length, OnReceiveEvents, state);
                        } while (result.CompletedSynchronously && m_readNext);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid,
                                 $"SunapiEvent::OnConnectionOpen: Exception occurred: {ex.Message}{Environment.NewLine}{ex.StackTrace}");
            }
        }

        /// <summary>
        /// Method to call when events are received from the unit
        /// </summary>
        /// <param name="result">Async result</param>
        public void OnReceiveEvents(IAsyncResult result)
        {
            var eventState = result.AsyncState as SunapiEventState;
            if (eventState == null || eventState.Stream == null || eventState.Buffer == null)
            {
                DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid,
                                 "SunapiEvent::OnReceiveEvents: Something is null.");
                return;
            }

            // Without EntityCaps no line can be mapped to an entity. Returning before EndRead also
            // ends the read chain for this stream, so only the expiry timer can restart it.
            if (EntityCaps == null)
            {
                DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid,
                                 "SunapiEvent::OnReceiveEvents: EntityCaps is null. Cannot match event to the right entity.");
                return;
            }

            try
            {
                lock (m_networkLock)
                {
                    var read = eventState.Stream.EndRead(result);
                    // A zero-byte read means the server closed the stream. The error carries
                    // the client that made the read so that RestartEventStream can ignore the
                    // report if a newer client has already replaced this one.
                    if (read == 0)
                    {
                        // There is a problem - either a bad client (not supporting HTTP 1.1 or sockets are closed?)
                        RaiseError(new SunapiEventException("Stream has been closed and should not have.", null, eventState.Client));
                        return;
                    }

                    // Each received chunk pushes the expiry forward, including chunks with no
                    // state change, so a steady periodic feed keeps the stream counted as alive.
                    RaiseExpiryTimeUpdated();

                    ProcessEvents(eventState.Buffer, read);

                    // When this callback ran synchronously, the caller's do/while loop issues the
                    // next read, so issuing one here as well would start two reads on the same
                    // stream.
                    m_readNext = true;
                    if (!result.CompletedSynchronously)
                    {
                        // Start reading
                        IAsyncResult asyncResult;
                        do
                        {
                            m_readNext = false;
                            asyncResult = eventState.Stream.BeginRead(eventState.Buffer, 0, eventState.Buffer.Length,
                                                                      OnReceiveEvents, eventState);
                        } while (asyncResult.CompletedSynchronously && m_readNext);
                    }
                }
            }
            catch (Exception ex)
            {
                DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid,
                                 $"SunapiEvent::OnReceiveEvents: Exception occurred: {ex.Message}{Environment.NewLine}{ex.StackTrace}");
                // RaiseError does nothing after StopEventStream clears CanRaiseError, and the
                // error carries the client that made the read, so an exception from a stream
                // that a restart has replaced does not trigger another restart.
                RaiseError(new SunapiEventException(ex.Message, ex, eventState.Client));
            }
        }

        /// <summary>
        /// Loads the event caps
        /// </summary>
        /// <param name="cgis">The sunapi xml cgi</param>
        public void GetEventCaps(SunapiXmlExplorer cgis)
        {
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiEvent::GetEventCaps: Enter.");

            if (cgis == null)
            {
                DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid,
                                   "SunapiEvent::GetEventCaps: Cannot attempt to retrieve supported events.");
                return;
            }

            // Some events disables others - therefore set the mask in this order - since they are flags
            var eventCaps = cgis.GetElements("./cgi[@name='eventstatus']/submenu[@name='eventstatus']/" +
                                              "action[@name='monitor']/parameter[@name='Channel.#.EventType']/dataType/csv/entry");
            // With no channel entries ChannelEventsSupported stays None; alarm input support alone
            // can still enable the stream.
            if (!eventCaps.Any())
            {
                DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid,
                                   "SunapiEvent::GetEventCaps: No supported events.");
            }
            else
            {
                foreach (var eventCap in eventCaps)
                {
                    string value;
                    if (eventCap != null && eventCap.GetAttributeValue(".", out value))
                    {
                        // Matches entries to enum names regardless of case and skips unknown
                        // names; the flags accumulate, so this call never clears a bit that is
                        // already set.
                        if (Enum.TryParse(value, true, out SunapiChannelEvent channelEvent))
                        {
                            ChannelEventsSupported |= channelEvent;
                        }
                    }
                }
            }

            // When the unit reports motion detection events, enable motion detection
            // on the video profiles that expose that capability
            if ((ChannelEventsSupported & SunapiChannelEvent.MotionDetection) == SunapiChannelEvent.MotionDetection)
            {
                var videoProfileCaps = m_unitInfo.CapsBuilder.Configuration.GetSubEntityCapsConfigurationList(EntityType.VideoEncoder);
                // Only profiles that already list the motion-detection capability are switched on;
                // no profile gains a capability it did not list.
                foreach (var videoProfileCap in videoProfileCaps.Where(v => v.Capabilities.Contains(ParameterType.VideoProfileMotionDetection)))
                {
                    videoProfileCap.Capabilities.UpdateOrAdd(ParameterType.VideoProfileMotionDetection, true);
                }
            }

            var alarmInputEventCaps = cgis.GetElements("./cgi[@name='eventstatus']/submenu[@name='eventstatus']/" +
                                             "action[@name='monitor']/parameter[@name='AlarmInput']/dataType/csv/entry");
            IsAlarmInputEventSupported = alarmInputEventCaps.Any();

            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiEvent::GetEventCaps: Exit.");
        }

        /// <summary>
        /// Restarts the event stream. The exception can be optional
        /// </summary>
        /// <param name="exception">The optional exception</param>
        public void RestartEventStream(Exception exception)
        {
            var seex = exception as SunapiEventException;
            // A null exception, as the timer passes, always restarts. A client-tagged exception
            // restarts only when it comes from the current web client, so an error from a replaced
            // client cannot tear down its successor.
            if (seex == null || ReferenceEquals(seex.Client, m_client))
            {
                StopEventStream();
                StartEventStream();
            }
        }

        /// <summary>
        /// Starts the connection to the event stream
        /// </summary>
        public void StartEventStream()
        {
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiEvent::StartEventStream: Enter.");
            // Errors are re-enabled before the early return, so a client with no supported events
            // still allows RaiseError afterwards.
            CanRaiseError = true;
            if (!AreEventsSupported)
            {
                return;
            }

            try
            {
                lock (m_networkLock)
                {
                    var eventPvps = new SunapiValuePairList();
                    eventPvps.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(SunapiMsgParam.Periodicity,
                                                                                               Frequency));
                    var eventCall = new SunapiCgiRequestMsg(m_unitInfo.ConnectParams, SunapiMsgCgi.EventStatus,
                                                            SunapiMsgSubmenu.EventStatus, SunapiMsgAction.Monitor, eventPvps);
                    m_uri = eventCall.Uri;
                    ICredentials credentials = new NetworkCredential(m_unitInfo.ConnectParams.UserName,
                                                                           m_unitInfo.ConnectParams.Password);
                    // Registers the credential for the Digest scheme only, so the web client
                    // cannot fall back to Basic authentication on this URI.
                    if (m_unitInfo.ConnectParams.RefuseUnsecureAuth)
                    {
                        credentials = new CredentialCache
                        {
                            {m_uri, "Digest", (NetworkCredential) credentials},
                        };
                    }

                    m_client = new SunapiWebClient
                    {
                        Credentials = credentials,
                    };
                    // The connection opens asynchronously and OnConnectionOpen takes over from
                    // there; StopEventStream detaches this same handler.
                    m_client.OpenReadCompleted += OnConnectionOpen;
                    m_client.OpenReadAsync(m_uri);
                }
            }
            catch (Exception ex)
            {
                DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid, ex.Message);
            }
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiEvent::StartEventStream: Exit.");
        }

        /// <summary>
        /// Stops the event stream connection
        /// </summary>
        public void StopEventStream()
        {
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiEvent::StopEventStream: Enter.");
            // CanRaiseError is set to false prior to stopping to make sure errors that can be raised are not passed along
            CanRaiseError = false;
            lock (m_networkLock)
            {
                if (m_client != null)
                {
                    m_client.OpenReadCompleted -= OnConnectionOpen;
                    // CancelAsync comes before Dispose so that a pending open completes as
                    // cancelled; the handler has already been removed, so that completion is not
                    // processed.
                    m_client.CancelAsync();
                    m_client.Dispose();
                    m_client = null;
                }
                if (m_stream != null)
                {
                    m_stream.Close();
                    m_stream = null;
                }
            }
            // Clear the data
            m_data = string.Empty;
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiEvent::StopEventStream: Exit.");
        }

        #region Private Internal Methods

        /// <summary>
        /// Processes the event
        /// </summary>
        /// <param name="buffer">The buffer</param>
        /// <param name="nbOfBytes">The number of bytes to read</param>
        private void ProcessEvents(byte[] buffer, int nbOfBytes)
        {
            // Return the UTF8 byte data as string
            var data = Encoding.UTF8.GetString(buffer, 0, nbOfBytes);

            // Add the new data received to the old one
            if (!string.IsNullOrEmpty(data))
            {
                m_data += data;
            }

            // Split per lines
            var lines = m_data.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var line in lines)
            {
                OnEvent onEvent = null;
                var match = Regex.Match(line, EventLinePattern);
                if (match.Success)
                {
                    // Get the name of the event
                    var lineEvent = match.Groups[1].ToString(); // Event.# (Channel.0), Alarm.0
                    // Get if the value is true or false
                    var lineValue = match.Groups[2].ToString(); // True or False

                    // Update the dictionary if necessary - if the dictionary value is same, we don't need to process it
                    string previousValue;
                    // Only transitions are forwarded; for example,
                    // "Channel.0.MotionDetection=True" repeated every period produces a single
                    // event until the value turns False. State persists across restarts, so a
                    // repeat after reconnecting is also suppressed.
                    if (!m_eventState.TryGetValue(lineEvent, out previousValue) || previousValue != lineValue)
                    {
                        m_eventState[lineEvent] = lineValue;

                        // Parse event string
                        var lineParams = lineEvent.Split('.');
                        switch (lineParams[0])
                        {
                            case "Channel":
                                ParseChannelEvents(lineParams, lineValue, ref onEvent);
                                break;
                            case "AlarmInput":
                                ParseAlarmInput(lineParams, lineValue, ref onEvent);
                                break;
                        }

                        // Trigger the event
                        RaiseEventTriggered(onEvent);
                    }
                }
            }

            // Check the last line that is read - if it is not a complete event, it is partial data; keep it for the next read
            m_data = lines.Length > 0 && !Regex.Match(lines.Last(), EventLinePattern).Success ? lines.Last() : "";
        }

        /// <summary>
        /// Method to parse channel events - can be either main video or audio
        /// </summary>
        /// <param name="lineParams">The params of the event</param>
        /// <param name="lineValue">The value of the event</param>
        /// <param name="onEvent">The event to set</param>
        private void ParseChannelEvents(string[] lineParams, string lineValue, ref OnEvent onEvent)
        {
            // Needs at least "Channel", an index and a type, as in "Channel.0.MotionDetection";
            // shorter lines are dropped.
            if (lineParams.Length >= 3)
            {
                var type = lineParams[2];

                if (type == "AudioDetection")
                {
                    ParseAudioEncoderEvents(lineParams, lineValue, ref onEvent);
                }
                else
                {
                    ParseVideoEncoderEvents(lineParams, lineValue, ref onEvent);
                }
            }
        }

        /// <summary>
        /// Method to parse video encoder (aka video analytics) events - can be either main video or audio
        /// </summary>
        /// <param name="lineParams">The params of the event</param>
        /// <param name="lineValue">The value of the event</param>
        /// <param name="onEvent">The event to set</param>
        private void ParseVideoEncoderEvents(string[] lineParams, string lineValue, ref OnEvent onEvent)
        {
            // The channel index is compared as a string with each video encoder's internal channel
            // number (set by the channel); if no encoder matches, the line is ignored.
            var cameraStreamNumber = EntityCaps.GetSubEntityCapsList(EntityType.VideoEncoder).FirstOrDefault(e =>
                                                  e.InternalParams.TryGetValue(ParameterType.Internal_ChannelNumber,
                                                                               out var val) &&
                                                  val.Value.Equals(lineParams[1]));
            if (cameraStreamNumber == null)
            {
                return;
            }

            if (!bool.TryParse(lineValue, out var boolValue))
            {
                return;
            }

            switch (lineParams[2])
            {
                case "MotionDetection":
                    onEvent = new OnEvent(EventType.MotionDetected, cameraStreamNumber.Guid);
                    // Motion is the only channel type that reports both edges; the other types
                    // below raise an event only on True.
                    onEvent.Params.UpdateOrAdd(ParameterType.MotionEventState, boolValue ? "on" : "off");
                    onEvent.Params.UpdateOrAdd(ParameterType.MotionConfidenceLevel, boolValue ? 100 : 1);
                    onEvent.Params.UpdateOrAdd(ParameterType.ButtonEventSignalState, 1);
                    break;
                case "FaceDetection":
                    if (boolValue)
                    {
                        onEvent = new OnEvent(EventType.FaceDetection, cameraStreamNumber.Guid);
                    }
                    break;
                case "Tampering":
                    if (boolValue)
                    {
                        onEvent = new OnEvent(EventType.CameraTampering, cameraStreamNumber.Guid);
                    }
                    break;
                case "VideoAnalytics":
                    // Analytics lines need exactly four parts, as in
                    // "Channel.0.VideoAnalytics.Passing"; names not listed here produce no event.
                    if (lineParams.Length == 4 && boolValue)
                    {
                        switch (lineParams[3])
                        {
                            case "Passing":
                                onEvent = new OnEvent(EventType.LineCrossing, cameraStreamNumber.Guid);
                                break;
                            case "Entering":
                                onEvent = new OnEvent(EventType.ObjectEntered, cameraStreamNumber.Guid);
                                break;
                            case "Exiting":
                                onEvent = new OnEvent(EventType.ObjectExited, cameraStreamNumber.Guid);
                                break;
                            case "Appearing":
                                onEvent = new OnEvent(EventType.FieldAppear, cameraStreamNumber.Guid);
                                break;
                            // This label is compared as written, so only a line that carries this
                            // exact spelling maps to FieldDisappear.
                            case "Disappering":
                                onEvent = new OnEvent(EventType.FieldDisappear, cameraStreamNumber.Guid);
                                break;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Method to parse audio encoder events - can be either main video or audio
        /// </summary>
        /// <param name="lineParams">The params of the event</param>
        /// <param name="lineValue">The value of the event</param>
        /// <param name="onEvent">The event to set</param>
        private void ParseAudioEncoderEvents(string[] lineParams, string lineValue, ref OnEvent onEvent)
        {
            EntityCaps cameraStreamNumber = null;
            if (int.TryParse(lineParams[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out var parsedValue))
            {
                // Channel indexes from the unit start at 0 while audio input entities are looked
                // up from 1; for example, "Channel.0" maps to Audioin 1.
                parsedValue++;
                cameraStreamNumber = EntityCaps.GetSubEntityCaps(EntityType.AudioEncoder, parsedValue);
            }

            if (cameraStreamNumber == null)
            {
                return;
            }

            if (!bool.TryParse(lineValue, out var boolValue))
            {
                return;
            }

            if (boolValue)
            {
                onEvent = new OnEvent(EventType.AudioAlarm, cameraStreamNumber.Guid);
            }
        }

        /// <summary>
        /// Method to parse alarm inputs
        /// </summary>
        /// <param name="lineParams">The command parameters</param>
        /// <param name="eventValue">The event value</param>
        /// <param name="onEvent">The event to set</param>
        private void ParseAlarmInput(string[] lineParams, string eventValue, ref OnEvent onEvent)
        {
            // Alarm lines must be exactly two parts, such as "AlarmInput.1". Unlike audio, the
            // index is used without shifting it.
            if (lineParams.Length != 2)
            {
                return;
            }

            if (!int.TryParse(lineParams[1], NumberStyles.Any, CultureInfo.InvariantCulture, out var parsedValue))
            {
                return;
            }

            if (!bool.TryParse(eventValue, out var boolValue))
            {
                return;
            }

            var cameraStreamNumber = EntityCaps.GetSubEntityCaps(EntityType.InputPin, parsedValue);
            if (cameraStreamNumber != null)
            {
                onEvent = new OnEvent(EventType.AlarmInputPinChanged, cameraStreamNumber.Guid);
                onEvent.Params.UpdateOrAdd(ParameterType.DigitalIoMonitorLogic, boolValue ? "active" : "normal");
            }
        }

        #endregion

        #region Events
        /// <summary>
        /// Raise the expiry time event to inform new expiry time to the manager
        /// </summary>
        private void RaiseExpiryTimeUpdated()
        {
            var handler = this.ExpiryTimeUpdated;
            if (handler != null)
            {
                var args = new SunapiEventArgs
                {
                    Guid = m_unitInfo.Guid,
                    ExpiryTime = DateTime.UtcNow.AddSeconds(Frequency),
                };
                handler(this, args);
            }
        }

        /// <summary>
        /// Method the raise the error event
        /// </summary>
        /// <param name="e">The exception</param>
        protected virtual void RaiseError(Exception e)
        {
            var handler = Error;
            if (CanRaiseError && handler != null)
            {
                var args = new SunapiEventArgs
                {
                    Exception = e,
                    Guid = m_unitInfo.Guid,
                };
                handler(this, args);
            }
        }

        /// <summary>
        /// Method to raise the event triggered event
        /// </summary>
        /// <param name="onEvent">The event received</param>
        private void RaiseEventTriggered(OnEvent onEvent)
        {
            var handler = EventTriggered;
            if (handler != null && onEvent != null)
            {
                DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid,
                                string.Format("SunapiEvent::OnReceiveEvents: Sending {0} event for unit {1}", onEvent.EventType,
                                              m_unitInfo.Guid));
                var args = new SunapiEventArgs
                {
                    Event = onEvent,
                    Guid = m_unitInfo.Guid,
                };
                handler(this, args);
            }
        }
        #endregion

        #region Event Definitions
        /// <summary>
        /// Defines the supported channel event on this sunapi client
        /// </summary>
        [Flags]
        private enum SunapiChannelEvent
        {
            None = 0,
            MotionDetection = 1 << 0,
            VideoAnalytics = 1 << 1,
            FaceDetection = 1 << 2,
            AudioDetection = 1 << 3,
            Tracking = 1 << 4,
            Tampering = 1 << 5,
            UserInput = 1 << 6,
            PTZMotion = 1 << 7,
        }
        #endregion
    }
}
