using UnitDriverCommon;
using Microsoft.Ccr.Core;
using System.Collections.Generic;
using System;
using System.Globalization;

namespace UnitDriverBase
{
    /// <summary>
    /// This is the base class of all driver units.
    /// It implements IDisposable to allow derived classes to cleanup resources.
    /// </summary>
    public abstract class AbstractUnit : IDisposable
    {
        protected Guid m_unitGuid = Guid.Empty;
        protected ConnectParams m_connectParams = null;
        protected EntityCapsBuilder m_capsBuilder = null;
        protected EntityCaps m_Caps = null;
        protected IUnitDriverCallbacks m_driverCallbacks;
        protected DispatcherQueue m_dispatcherQueue;
        protected bool m_isAuthSchemeHardcoded = false; //in some drivers, this is hardcoded to the appropriate AuthScheme in their DriverFactory class.

        #region Constructor & Destructor

        /// <summary>
        /// Constructs a unit wrapper
        /// </summary>
        /// <param name="connectParams">Connection parameters</param>
        /// <param name="driver">Driver holding the units</param>
        public AbstractUnit (ConnectParams connectParams, IUnitDriverCallbacks driver, DispatcherQueue dispatcherQueue)
        {
            m_connectParams = connectParams;
            m_driverCallbacks = driver;
            m_dispatcherQueue = dispatcherQueue;
            // It starts true, so the first check after construction reports activity.
            ReceivedCommandSinceLastCheck = true;
        }

        /// <summary>
        /// Destructor called during garbage collection
        /// </summary>
        ~AbstractUnit()
        {
            // Passing false marks the finalizer path, where other managed objects may already be
            // finalized, so overrides must not touch them here.
            Dispose(false);
        }

        #endregion


        #region Properties

        /// <summary>
        /// The name a unit's debug traces go under: the model name it was connected with.
        /// </summary>
        protected string UnitType
        {
            get { return m_connectParams != null ? m_connectParams.ModelName : GetType().Name; }
        }

        /// <summary>
        /// The unique identifier of this unit.
        /// </summary>
        public Guid UnitGuid
        {
            get { return m_unitGuid; }
            set { m_unitGuid = value; }
        }

        /// <summary>
        /// Exposes the capabilities of the driver.
        /// </summary>
        public EntityCaps Caps
        {
            get { return m_Caps; }
            set { m_Caps = value; }
        }

        /// <summary>
        /// Exposes the builder containing whatever information we obtained from the unit about its capabilities and hierarchical structure.
        /// </summary>
        public EntityCapsBuilder CapsBuilder
        {
            get { return m_capsBuilder; }
            set { m_capsBuilder = value; }
        }

        /// <summary>
        /// Set to true on construction and by every DoSendCommand call; this class never sets it
        /// back to false.
        /// </summary>
        public bool ReceivedCommandSinceLastCheck
        {
            get;
            set;
        }
        #endregion


        #region IDisposable overrides

        /// <summary>
        /// Releases resources held by this class instance
        /// </summary>
        public void Dispose()
        {
            // Dispose of unmanaged resources.
            Dispose(true);

            // Suppress finalization.
            GC.SuppressFinalize(this);
        }

        private bool m_isDisposed = false;
        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing once the flag is set. The base holds nothing to release,
            // so overrides release their own resources and then call the base.
            if (!m_isDisposed)
            {
                m_isDisposed = true;
            }
        }

        #endregion


        #region Functions called by DriverThread

        /// <summary>
        /// Executes the 'Stop' command for this unit.
        /// </summary>
        public virtual IEnumerator<ITask> Stop()
        {
            yield break;
        }


        /// <summary>
        /// Executes the GetCapables command for this unit.
        /// </summary>
        /// <param name="responseMsg">The messages to be returned to the Driver Server</param>
        public virtual IEnumerator<ITask> GetCapabilities(ResponseMsg responseMsg)
        {
            yield break;
        }

        /// <summary>
        /// At the very end of the GetCapabilities chain, we call this function.
        /// Drivers can override this function to perform whatever configuration setup may be necesssary after getting the Caps
        /// (Eg. properly set channel counts, names, etc. for NVR unit.)
        /// </summary>
        public virtual IEnumerator<ITask> DoPostGetCapabilitiesSetup(ResponseMsg responseMsg)
        {
            yield break;
        }

        /// <summary>
        /// Sets the driver configuration parameters
        /// </summary>
        /// <param name="responseMsg">The messages to be returned to the Driver Server</param>
        /// <param name="setConfigParams">The configuration parameters</param>
        public virtual IEnumerator<ITask> DoSetConfig (ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            // The base accepts any configuration and reports ok without applying anything.
            responseMsg.ResponseParams.StatusCode = StatusCode.OK;
            yield break;
        }

        /// <summary>
        /// Sets the correct auth scheme to be used for this OnSetConfig command
        /// </summary>
        /// <param name="responseMsg">The messages to be returned to the Driver Server</param>
        /// <param name="authSchemePair">The auth scheme parameter</param>
        public virtual IEnumerator<ITask> SetAuthScheme(ResponseMsg responseMsg, ParamValuePair authSchemePair)
        {
            int authSchemeVal = 0;
            // With no connection parameters, or a value that is not an integer, nothing changes
            // and no BetterAuthScheme is set.
            if (m_connectParams != null && authSchemePair.TryGetIntValue(ref authSchemeVal))
            {
                // With a hardcoded scheme the requested value is ignored, and the current scheme
                // is returned as BetterAuthScheme.
                if (m_isAuthSchemeHardcoded)
                {
                    //we don't actually change this, but we advise the driverserver what to use the next time around.
                    responseMsg.BetterAuthScheme = m_connectParams.AuthScheme;                    
                }
                else
                {
                    m_connectParams.AuthScheme = (uint)authSchemeVal;
                }
            }
            yield break;
        }

        /// <param name="responseMsg">The messages to be returned to the Driver Server</param>
        /// <param name="sendCommandParams">The command parameters</param>
        public virtual IEnumerator<ITask> DoSendCommand(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // This is set before dispatch, so unsupported and ignored commands also count as
            // activity.
            ReceivedCommandSinceLastCheck = true;

            IteratorHandler<ResponseMsg, Command> handler = null;

            switch (sendCommandParams.CommandType)
            {
                case CommandType.OnUnitReady: handler = DoSendCommand_UnitReady; break;
                case CommandType.OnUnitPing: handler = DoSendCommand_Ping; break;
                case CommandType.OnFullStreamStart: handler = DoSendCommand_StartStream; break;
                case CommandType.OnFullStreamStop: handler = DoSendCommand_StopStream; break;
                case CommandType.OnStreamUriRequest: handler = DoSendCommand_GetStreamUri; break;
                case CommandType.OnKeyFrameRequest: handler = DoSendCommand_KeyFrameRequest; break;
                case CommandType.OnUnitReboot: handler = DoSendCommand_RebootUnit; break;
                case CommandType.OnShowIdentify: handler = DoSendCommand_Identify; break;
                case CommandType.OnSerialDataSend: handler = DoSendCommand_SerialData; break;
                case CommandType.OnAudioDataSend: handler = DoSendCommand_AudioData; break;
                case CommandType.OnUnitResetPTZ: handler = DoSendCommand_Ptz; break;
                case CommandType.OnUnitSetPTZFocus: handler = DoSendCommand_Ptz; break;
                case CommandType.OnUnitStartAutofocus: handler = DoSendCommand_Ptz; break;
                case CommandType.OnUnitStopAutofocus: handler = DoSendCommand_Ptz; break;
                case CommandType.OnUnitZoomIn: handler = DoSendCommand_Ptz; break;
                case CommandType.OnUnitZoomOut: handler = DoSendCommand_Ptz; break;
                case CommandType.OnUnitTiltUp: handler = DoSendCommand_Ptz; break;
                case CommandType.OnUnitTiltDown: handler = DoSendCommand_Ptz; break;
                case CommandType.OnUnitPanLeft: handler = DoSendCommand_Ptz; break;
                case CommandType.OnUnitPanRight: handler = DoSendCommand_Ptz; break;
                
                case CommandType.OnUnitTiltUpLeft: handler = DoSendCommand_Ptz; break;
                case CommandType.OnUnitTiltUpRight: handler = DoSendCommand_Ptz; break;
                case CommandType.OnUnitTiltDownLeft: handler = DoSendCommand_Ptz; break;
                case CommandType.OnUnitTiltDownRight: handler = DoSendCommand_Ptz; break;

                case CommandType.OnUnitContinuousPTZ: handler = DoSendCommand_Ptz; break;
                case CommandType.OnUnitStartPTZPatrol: handler = DoSendCommand_Ptz; break;
                case CommandType.OnUnitStopPTZPatrol: handler = DoSendCommand_Ptz; break;

                case CommandType.OnUnitGotoPresetPosition: handler = DoSendCommand_Ptz; break;

                case CommandType.OnUnitIrisOpen: handler = DoSendCommand_Ptz; break;
                case CommandType.OnUnitIrisClose: handler = DoSendCommand_Ptz; break;
                case CommandType.OnUnitFocusNear: handler = DoSendCommand_Ptz; break;
                case CommandType.OnUnitFocusFar: handler = DoSendCommand_Ptz; break;
                case CommandType.OnUnitStopPTZ: handler = DoSendCommand_Ptz; break;
                case CommandType.OnUnitSetPresetPosition: handler = DoSendCommand_Ptz; break;
                case CommandType.OnUnitDeletePresetPosition: handler = DoSendCommand_Ptz; break;
                case CommandType.OnUnitStartPTZPattern: handler = DoSendCommand_Ptz; break;
                case CommandType.OnUnitStopPTZPattern: handler = DoSendCommand_Ptz; break;

                case CommandType.OnUnitGotoPresetPositionByToken: handler = DoSendCommand_GotoPosition; break;

                case CommandType.OnUnitGotoAbsolutePosition: handler = DoSendCommand_GotoPosition; break;

                case CommandType.OnUnitGetCurrentPosition: handler = DoSendCommand_GetPosition; break;

                case CommandType.OnPlaybackStart: handler = DoSendCommand_UnitPlayback; break;
                case CommandType.OnPlaybackStop: handler = DoSendCommand_UnitPlayback; break;
                case CommandType.OnPlaybackFastForward: handler = DoSendCommand_UnitPlayback; break;
                case CommandType.OnPlaybackRewind: handler = DoSendCommand_UnitPlayback; break;
                case CommandType.OnPlaybackSkipForward: handler = DoSendCommand_UnitPlayback; break;
                case CommandType.OnPlaybackSkipBackward: handler = DoSendCommand_UnitPlayback; break;
                case CommandType.OnPlaybackGetTimelineBounds: handler = DoSendCommand_UnitPlayback; break;
                case CommandType.OnPlaybackPause: handler = DoSendCommand_UnitPlayback; break;
                case CommandType.OnPlaybackSeek: handler = DoSendCommand_UnitPlayback; break;
                // The recorder-playback commands the drivers' DoSendCommand_UnitPlayback handle (003, 013, 021).
                case CommandType.QueryEvent: case CommandType.QuerySequence: case CommandType.SyncPlayback: case CommandType.OmnicastQuery: case CommandType.OpenReplay: case CommandType.AbortSequence: case CommandType.UnitPlaybackQueryJumps: handler = DoSendCommand_UnitPlayback; break;
                // The recording search and replay commands of 019's Profile G playback.
                case CommandType.START_STATIC_PLAYBACK: case CommandType.START_TIMELINE_PLAYBACK: case CommandType.START_EVENTLINE_PLAYBACK: case CommandType.START_DEFAULT_PLAYBACK: case CommandType.CONFiGURE_RECORDING: case CommandType.GET_RECORDING_STATUS: case CommandType.START_RECORDING: case CommandType.STOP_RECORDING: handler = DoSendCommand_UnitPlayback; break;

                case CommandType.OnGetStreamBitmapHeader: handler = DoSendCommand_GetStreamBitmapHeader; break;

                case CommandType.OnOutputTrigger: handler = DoSendCommand_EncoderCommand; break;
                case CommandType.OnInputPinPoll: handler = DoSendCommand_GetInputPinInitialState; break;

                // The generic PTZ commands (continuous moves, relative moves, specific codes) go to the PTZ handler too.
                case CommandType.StartPanTilt: case CommandType.StopPanTilt: case CommandType.StartZoom: case CommandType.StopZoom: case CommandType.StartFocus: case CommandType.StopFocus: case CommandType.StartIris: case CommandType.StopIris: case CommandType.GoToRelativePosition: case CommandType.GoToHomePosition: case CommandType.SpecificCommand: case CommandType.SetAux: case CommandType.ClearAux: case CommandType.MemorizePattern: case CommandType.ClearPattern: case CommandType.ShowPTZMenu: case CommandType.HidePTZMenu: case CommandType.MenuUp: case CommandType.MenuDown: case CommandType.MenuLeft: case CommandType.MenuRight: case CommandType.MenuEnter: case CommandType.PtzFlip: case CommandType.StopRecordingPattern: handler = DoSendCommand_Ptz; break;
                case CommandType.OnAbsoluteMove: handler = DoSendCommand_Ptz; break;
                case CommandType.OnUnitZoomTo: handler = DoSendCommand_Ptz; break;
                case CommandType.OnUnitPanTo: handler = DoSendCommand_Ptz; break;

                // Clip export finishes with no handler, and the status is left as received.
                case CommandType.OnPlaybackClipExport: yield break;
                default:
                    // Any command type not listed above is answered as unsupported, with the type
                    // name in the message.
                    responseMsg.SetErrorInfo(StatusCode.NotImplemented, string.Format("Unsupported Command of Type {0}", sendCommandParams.CommandType.ToString()));
                    yield break;
            }
            // handler is never null here, because every case that does not assign it leaves
            // through yield break. The chosen handler runs wrapped in a SafeIterativeTask.
            yield return new SafeIterativeTask(() => handler(responseMsg, sendCommandParams));
        }

        /// <param name="responseMsg">The messages to be returned to the Driver Server</param>
        /// <param name="sendCommandParams">The command parameters</param>
        public virtual IEnumerator<ITask> DoSendCommand_UnitReady(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // Unlike most defaults here, UnitReady leaves the status as it is rather than
            // answering unsupported.
            yield break;
        }

        /// <param name="responseMsg">The messages to be returned to the Driver Server</param>
        /// <param name="sendCommandParams">The command parameters</param>
        public virtual IEnumerator<ITask> DoSendCommand_Ping(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // This and the similar handlers below answer unsupported until a derived driver
            // overrides them.
            responseMsg.ResponseParams.StatusCode = StatusCode.NotImplemented;
            yield break;
        }

        /// <param name="responseMsg">The messages to be returned to the Driver Server</param>
        /// <param name="sendCommandParams">The command parameters</param>
        public virtual IEnumerator<ITask> DoSendCommand_GetStreamUri(ResponseMsg responseMsg, Command sendCommandParams)
        {
            responseMsg.ResponseParams.StatusCode = StatusCode.NotImplemented;
            yield break;
        }

        /// <param name="responseMsg">The messages to be returned to the Driver Server</param>
        /// <param name="sendCommandParams">The command parameters</param>
        public virtual IEnumerator<ITask> DoSendCommand_StartStream(ResponseMsg responseMsg, Command sendCommandParams)
        {
            responseMsg.ResponseParams.StatusCode = StatusCode.NotImplemented;
            yield break;
        }

        /// <param name="responseMsg">The messages to be returned to the Driver Server</param>
        /// <param name="sendCommandParams">The command parameters</param>
        public virtual IEnumerator<ITask> DoSendCommand_StopStream(ResponseMsg responseMsg, Command sendCommandParams)
        {
            responseMsg.ResponseParams.StatusCode = StatusCode.NotImplemented;
            yield break;
        }

        /// <param name="responseMsg">The messages to be returned to the Driver Server</param>
        /// <param name="sendCommandParams">The command parameters</param>
        public virtual IEnumerator<ITask> DoSendCommand_KeyFrameRequest(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // Key frame requests also leave the status unchanged by default.
            yield break;
        }

        /// <param name="responseMsg">The messages to be returned to the Driver Server</param>
        /// <param name="sendCommandParams">The command parameters</param>
        public virtual IEnumerator<ITask> DoSendCommand_RebootUnit(ResponseMsg responseMsg, Command sendCommandParams)
        {
            responseMsg.ResponseParams.StatusCode = StatusCode.NotImplemented;
            yield break;
        }

        /// <param name="responseMsg">The messages to be returned to the Driver Server</param>
        /// <param name="sendCommandParams">The command parameters</param>
        public virtual IEnumerator<ITask> DoSendCommand_Identify(ResponseMsg responseMsg, Command sendCommandParams)
        {
            responseMsg.ResponseParams.StatusCode = StatusCode.NotImplemented;
            yield break;
        }

        /// <param name="responseMsg">The messages to be returned to the Driver Server</param>
        /// <param name="sendCommandParams">The command parameters</param>
        public virtual IEnumerator<ITask> DoSendCommand_SerialData(ResponseMsg responseMsg, Command sendCommandParams)
        {
            responseMsg.ResponseParams.StatusCode = StatusCode.NotImplemented;
            yield break;
        }

        /// <param name="responseMsg">The messages to be returned to the Driver Server</param>
        /// <param name="sendCommandParams">The command parameters</param>
        public virtual IEnumerator<ITask> DoSendCommand_AudioData(ResponseMsg responseMsg, Command sendCommandParams)
        {
            responseMsg.ResponseParams.StatusCode = StatusCode.NotImplemented;
            yield break;
        }

        /// <param name="responseMsg">The messages to be returned to the Driver Server</param>
        /// <param name="sendCommandParams">The command parameters</param>
        public virtual IEnumerator<ITask> DoSendCommand_Ptz(ResponseMsg responseMsg, Command sendCommandParams)
        {
            responseMsg.ResponseParams.StatusCode = StatusCode.NotImplemented;
            yield break;
        }

        /// <summary>
        /// Processes a playback related command.
        /// </summary>
        /// <param name="responseMsg">The messages to be returned to the Driver Server</param>
        /// <param name="sendCommandParams">The command parameters</param>
        public virtual IEnumerator<ITask> DoSendCommand_UnitPlayback(ResponseMsg responseMsg, Command sendCommandParams)
        {
            responseMsg.ResponseParams.StatusCode = StatusCode.NotImplemented;
            yield break;
        }

        /// <param name="responseMsg">The messages to be returned to the Driver Server</param>
        /// <param name="sendCommandParams">The command parameters</param>
        public virtual IEnumerator<ITask> DoSendCommand_GetStreamBitmapHeader(ResponseMsg responseMsg, Command sendCommandParams)
        {
            responseMsg.ResponseParams.StatusCode = StatusCode.NotImplemented;
            yield break;
        }

        /// <summary>
        /// Removes any extra entities from the caps if the unit reports fewer than the driver.xml lists
        /// </summary>
        public virtual IEnumerator<ITask> FilterExtraEntities()
        {
            // The protected overload reads Caps.InternalParams without checking it, so it relies
            // on this guard. Without caps or internal params nothing is trimmed.
            if (Caps == null || Caps.InternalParams == null)
            {
                yield break;
            }

            FilterExtraEntities(EntityType.OutputPin, ParameterType.OutputPinPollCount);
            FilterExtraEntities(EntityType.InputPin, ParameterType.InputPinPollCount);
            FilterExtraEntities(EntityType.AudioFeed, ParameterType.AudioFeedCount);
            FilterExtraEntities(EntityType.AudioOutput, ParameterType.AudioOutputPortCount);
            FilterExtraEntities(EntityType.SerialPort, ParameterType.SerialPortCount);
            FilterExtraEntities(EntityType.SerialSensor, ParameterType.SerialSensorPortCount);
            // For a non-NVR unit, UVP entities are trimmed here and again by ChannelCount below,
            // so they end up at the smaller of the two counts.
            FilterExtraEntities(EntityType.UVP, ParameterType.UVPCount);

            // For an NVR, ChannelCount limits the cameras instead, and video inputs are not
            // trimmed.
            if (Caps.Type == EntityType.NVR)
            {
                FilterExtraEntities(EntityType.Camera, ParameterType.ChannelCount);
            }
            else
            {
                FilterExtraEntities(EntityType.UVP, ParameterType.ChannelCount);
                FilterExtraEntities(EntityType.VideoInput, ParameterType.VideoInputCount);    
            }


        }

        /// <summary>
        /// Removes sub entities in caps builder for entities with a lesser amount than the driver.xml lists.
        /// </summary>
        protected virtual void FilterExtraEntities(EntityType entity, ParameterType parameter)
        {
            int driverXmlEntityCount = 0;
            ParamValuePair pair = Caps.InternalParams.GetPairOfType(parameter);
            // A missing parameter, or one that does not parse as an integer, leaves the entities
            // of this type as they are.
            if (pair != null && pair.TryGetIntValue(ref driverXmlEntityCount))
            {
                List<EntityCaps> capsEntities = Caps.GetSubEntityCapsList(entity);
                // Nothing is removed unless the unit lists more entities than the count allows. A
                // count of zero removes every entity of this type.
                if (capsEntities != null && capsEntities.Count > driverXmlEntityCount)
                {
                    int entitiesLeftToRemove = capsEntities.Count - driverXmlEntityCount;
                    // Walks backwards so RemoveAt does not shift entries not yet visited, and so
                    // the last-listed entities of this type are removed first. Example: five
                    // inputs listed with a count of three removes the final two inputs and keeps
                    // the first three. Entities of other types are skipped and stay.
                    for (int i = Caps.SubEntities.Count - 1; i >= 0 && entitiesLeftToRemove > 0; i--)
                    {
                        if (Caps.SubEntities[i].Type == entity)
                        {
                            Caps.SubEntities.RemoveAt(i);
                            entitiesLeftToRemove--;                            
                        }
                    }
                }
            }
        }

        /// <param name="responseMsg">The messages to be returned to the Driver Server</param>
        /// <param name="sendCommandParams">The command parameters</param>
        public virtual IEnumerator<ITask> DoSendCommand_EncoderCommand(ResponseMsg responseMsg, Command sendCommandParams)
        {
            responseMsg.ResponseParams.StatusCode = StatusCode.NotImplemented;
            yield break;
        }

        /// <param name="responseMsg">The messages to be returned to the Driver Server</param>
        /// <param name="sendCommandParams">The command parameters</param>
        public virtual IEnumerator<ITask> DoSendCommand_GetInputPinInitialState(ResponseMsg responseMsg, Command sendCommandParams)
        {
            responseMsg.ResponseParams.StatusCode = StatusCode.NotImplemented;
            yield break;
        }

        /// <param name="responseMsg">The messages to be returned to the Driver Server</param>
        /// <param name="sendCommandParams">The command parameters</param>
        public IEnumerator<ITask> DoSendCommand_GetPosition(ResponseMsg responseMsg, Command sendCommandParams)
        {
            double xPanOffset;
            double xTiltOffset;
            bool bRotatePanValue;
            bool bRotateTiltValue;

            MsgHelpers.ExtractPositioningOffsets(sendCommandParams, out xPanOffset, out xTiltOffset, out bRotatePanValue, out bRotateTiltValue);
            // The coordinates object carries the command's offsets and inversion flags before the
            // handler fills it.
            PtzNormalizedCoordinates coordinatesXml = new PtzNormalizedCoordinates(xPanOffset, xTiltOffset, bRotatePanValue, bRotateTiltValue);

            // Derived classes fill coordinatesXml through the virtual three-argument overload.
            // This overload is not virtual, so the reply parameters below are always appended
            // after that call finishes.
            yield return new SafeIterativeTask(() => DoSendCommand_GetPosition(responseMsg, sendCommandParams, coordinatesXml));

            // ResponseParams must be an OnCommand here. Any other type leaves cmd null, and the
            // Add calls below then throw.
            OnCommand cmd = responseMsg.ResponseParams as OnCommand;
            // Invariant culture with "F2" gives a dot as the decimal separator and two decimals on
            // any locale. For example, 12.3 is sent as "12.30".
            cmd.Params.Add(new ParamValuePairResponse(ParameterType.PAN_POSITION, coordinatesXml.LegacyPanValue.ToString("F2", System.Globalization.CultureInfo.InvariantCulture)));
            cmd.Params.Add(new ParamValuePairResponse(ParameterType.TILT_POSITION, coordinatesXml.LegacyTiltValue.ToString("F2", System.Globalization.CultureInfo.InvariantCulture)));
            cmd.Params.Add(new ParamValuePairResponse(ParameterType.ZOOM_POSITION, coordinatesXml.LegacyZoomValue.ToString("F2", System.Globalization.CultureInfo.InvariantCulture)));
            // The serialized coordinates go under VALUE alongside the three legacy values.
            cmd.Params.Add(new ParamValuePairResponse(ParameterType.VALUE, coordinatesXml.Serialize()));

            yield break;
        }

        /// <param name="responseMsg">The messages to be returned to the Driver Server</param>
        /// <param name="sendCommandParams">The command parameters</param>
        public virtual IEnumerator<ITask> DoSendCommand_GetPosition(ResponseMsg responseMsg, Command sendCommandParams, PtzNormalizedCoordinates coordinatesXml)
        {
            yield break;
        }

        /// <summary>
        /// Goes to position using Absolute or Preset / Token position.
        /// </summary>
        public IEnumerator<ITask> DoSendCommand_GotoPosition(ResponseMsg responseMsg, Command sendCommandParams)
        {
            double xPanOffset;
            double xTiltOffset;
            bool bRotatePanValue;
            bool bRotateTiltValue;

            MsgHelpers.ExtractPositioningOffsets(sendCommandParams, out xPanOffset, out xTiltOffset, out bRotatePanValue, out bRotateTiltValue);

            double panValueSent = 0.0;
            double tiltValueSent = 0.0;
            bool bTiltExists = false;
            
            ParamValuePair tmpVal = null;
            // tmpVal is shared by both lookups; the tilt lookup overwrites it.
            var panExisted = sendCommandParams.Params.TryGetValue(ParameterType.PAN_POSITION, out tmpVal) &&
                            tmpVal.TryGetDoubleValue(ref panValueSent);
            bTiltExists = sendCommandParams.Params.TryGetValue(ParameterType.TILT_POSITION, out tmpVal) &&
                           tmpVal.TryGetDoubleValue(ref tiltValueSent);


            if (sendCommandParams.CommandType == CommandType.OnUnitGotoPresetPositionByToken)
            {
                PtzNormalizedCoordinates coordinatesXml = new PtzNormalizedCoordinates(xPanOffset, xTiltOffset, bRotatePanValue, bRotateTiltValue);
                // Preset-by-token values are 100 times the normalized coordinates. A value of 50
                // is passed as 0.5, its offset and inversion are reversed, and the result is
                // multiplied back by 100.
                panValueSent = coordinatesXml.ReversePanOffsetAndInversion(panValueSent / 100.0) * 100.0;
                tiltValueSent = coordinatesXml.ReverseTiltOffsetAndInversion(tiltValueSent / 100.0) * 100.0;
                
            }
            else if (sendCommandParams.CommandType == CommandType.OnUnitGotoAbsolutePosition)
            {
                //just convert for inversion
                if (bRotatePanValue)
                {
                    // Absolute positions get no offset, only a sign flip. For example, a pan of 30
                    // becomes -30.
                    panValueSent *= -1;
                }
                if (bRotateTiltValue)
                {
                    tiltValueSent *= -1;
                }
            }

            // Only parameters that were present and parsed are written back. Otherwise the default
            // 0.0 would be added as a position. A value that is present but unparsable is left as
            // it was sent.
            if (panExisted)
            {
                sendCommandParams.Params.UpdateOrAdd(ParameterType.PAN_POSITION, panValueSent);
            }
            if (bTiltExists)
            {
                sendCommandParams.Params.UpdateOrAdd(ParameterType.TILT_POSITION, tiltValueSent);
            }

            // The corrected values were written into sendCommandParams itself, so
            // DoSendCommand_Ptz and any later reader of the command see the adjusted positions.
            yield return new SafeIterativeTask(() => DoSendCommand_Ptz(responseMsg, sendCommandParams));
        }


        /// <summary>
        /// Returns the m_connectParams value if it's not null or 0 if null.
        /// </summary>
        public virtual uint GetAuthScheme()
        {
            // Without connection parameters, the scheme is reported as 0.
            if (m_connectParams == null)
            {
                return 0;
            }
            return m_connectParams.AuthScheme;

        }
        protected void KeepCurrentSessionTransactionAlive(ResponseMsg responseMsg)
        {
            ResponseMsg msg = new ResponseMsg(responseMsg);
            // The message sent through the callbacks carries inProgress for this transaction. The
            // handler's final status is still set on responseMsg.
            msg.ResponseParams.StatusCode = StatusCode.KeepTransactionAlive;

            m_driverCallbacks.SendBackStatus(msg);
        }
        #endregion
    }
}
