/*
 * Handles unit shutdown, PTZ position queries and incoming device event notifications for an ONVIF
 * unit, and adds two static helpers that match a MAC address against a six-character vendor
 * prefix. Notifications arrive either as a batch through ProcessEvents or one at a time through
 * the SOAP overload of ProcessEvent, which converts the notification first. Each notification is
 * parsed by m_eventParser into an OnvifInternalEvent and dispatched by its type to a handler. The
 * handler finds the matching sub-entity in Caps by token or by index and sends an OnEvent back
 * through m_driverCallbacks.SendBackEvent. Stop tears down the event subscription set up
 * elsewhere. Each asynchronous step is yielded as a SafeIterativeTask inside a CCR iterator.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ONVIFUnitDriver.Events;
using ONVIFUnitDriver.Ptz;
using OnvifCommon;
using Cameras.Common;
using Cameras.Common.Parameters;
using Microsoft.Ccr.Core;
using OnvifServicesLatest;
using OnvifServicesSoap;
using ONVIFProfileG.Playback;
using UnitDriverBase;
using UnitDriverCommon;
using UnitDriversInterfaces;

namespace ONVIFUnitDriver
{
    public partial class OnvifUnit : AbstractUnit, IProfileGCallbacks
    {
        /// <summary>
        /// Removes the event subscription only when an event parser exists. When m_eventParser is
        /// null, nothing is removed and the method only logs entry and exit.
        /// </summary>
        public override IEnumerator<ITask> Stop()
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "Stop: Entry.");

            if (m_eventParser != null)
            {
                // A pull-point manager owns its own subscription and removes it directly. Without
                // one, the unit's subscription is removed from the shared base notification
                // manager using this unit's guid. Both calls get a fresh ResponseMsg that is not
                // read afterwards.
                if (m_pullPointManager != null)
                    yield return new SafeIterativeTask(() => m_pullPointManager.RemoveSubscription(new ResponseMsg()));
                else
                    yield return new SafeIterativeTask(() => OnvifBaseNotificationEventManager.Instance.RemoveSubscription(m_unitGuid,
                                                                                                                           new ResponseMsg()));
            }

            DebugTrace.Info("ONVIF", m_unitGuid, "Stop: Exit.");
        }

        /// <summary>
        /// Finds the entity's video source token in Caps, then uses it as the key into m_ptz to
        /// find the PTZ control that serves that source, and runs ExecuteGetPosition on it. The
        /// coordinates are filled in by that call through coordinatesXml and responseMsg.
        /// </summary>
        public override IEnumerator<ITask> DoSendCommand_GetPosition(ResponseMsg responseMsg, Command sendCommandParams,
                                                                     PtzNormalizedCoordinates coordinatesXml)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "DoSendCommand_GetPosition: Entry.");

            if (m_ptz != null && m_ptz.Any())
            {
                var entity = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);
                ParamValuePair token;
                // The entity must exist and carry a VideoSourceToken internal parameter. Otherwise
                // the lookup key for m_ptz is unknown.
                if (entity == null || entity.InternalParams == null || !entity.InternalParams.TryGetValue(ParameterType.VideoSourceToken, out token))
                {
                    DebugTrace.Error("ONVIF", m_unitGuid, string.Format("DoSendCommand_GetPosition: Failed to retrieve Video Source token for this entity: {0}.",
                                                                    sendCommandParams.EntityGuid));
                    // Leaving here skips the status check below, so responseMsg is returned in
                    // whatever state the caller passed in.
                    yield break;
                }

                IOnvifPtz ptzControl = null;
                // A missing key and a null value stored under the key are handled the same way.
                // Both only log a warning, and no position is fetched.
                if (!m_ptz.TryGetValue(token.Value, out ptzControl) || ptzControl == null)
                {
                    DebugTrace.Warning("ONVIF", m_unitGuid, "DoSendCommand_GetPosition: No PTZ control present for this Video Source (%1).", token.Value);
                }
                else
                {
                    yield return new SafeIterativeTask(() => ptzControl.ExecuteGetPosition(responseMsg, sendCommandParams, coordinatesXml));
                }
            }
            else
            {
                DebugTrace.Warning("ONVIF", m_unitGuid, "DoSendCommand_GetPosition: PTZ command received but no PTZ present.");
            }

            // A failure status set by the PTZ control is logged and then reset to OK. The caller
            // therefore never sees an error status from this method, only the log entry.
            if(!responseMsg.IsOk())
            {
                DebugTrace.Error("ONVIF", m_unitGuid, string.Format("DoSendCommand_Ptz: Failed to send the command of type: {0}.", sendCommandParams.CommandType));
                responseMsg.ResetToOkStatus();
                yield break;
            }

            DebugTrace.Info("ONVIF", m_unitGuid, "DoSendCommand_Ptz: Exit.");
        }

        /// <summary>
        /// Processes the notifications one after another in array order. Each is yielded as its own
        /// SafeIterativeTask around ProcessEvent.
        /// </summary>
        public IEnumerator<ITask> ProcessEvents(NotificationMessageHolderType[] notifications)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "ProcessEvents: Entry.");

            // Disposal is checked only once, on entry. A unit disposed while the loop is running
            // still finishes the remaining notifications.
            if (m_isDisposed)
                yield break;

            foreach (var notification in notifications)
            {
                yield return new SafeIterativeTask(() => ProcessEvent(notification));
            }

            DebugTrace.Info("ONVIF", m_unitGuid, "ProcessEvents: Exit.");
        }

        /// <summary>
        /// Parses one notification and routes it to the handler for its event type. Events are
        /// dropped when the unit caps are not yet loaded or when no parser is present.
        /// </summary>
        public IEnumerator<ITask> ProcessEvent(NotificationMessageHolderType notification)
        {
            DebugTrace.Info("ONVIF", m_unitGuid, "ProcessEvent: Entry.");

            // Caps are needed by every handler to map the event to an entity. Events that arrive
            // before caps exist are logged and discarded, not queued.
            if (m_Caps == null)
            {
                DebugTrace.Warning("ONVIF", m_unitGuid, "ProcessEvent: Unit caps are null. Probably receiving an event before end of GetCaps.");
                DebugTrace.Info("ONVIF", m_unitGuid, "ProcessEvent: Exit.");
                yield break;
            }

            OnvifInternalEvent eventInfo = null;
            // Without a parser, eventInfo stays null and the event is reported below as a null
            // message.
            if (m_eventParser != null)
                eventInfo = m_eventParser.Parse(notification);

            if (eventInfo != null)
            {
                DebugTrace.Info("ONVIF", m_unitGuid, string.Format("ProcessEvent: Processing event of type: {0}.", eventInfo.InfoType));

                // Each payload is cast with "as", so a payload of an unexpected type becomes null,
                // and every handler returns early on null. Any event type not listed here is
                // ignored without a log entry.
                switch (eventInfo.InfoType)
                {
                    case OnvifInternalEvent.EventType.Motion:
                        ProcessMotionEvent(eventInfo.EventInfo as OnvifInternalMotionEventInfo);
                        break;
                    case OnvifInternalEvent.EventType.InputPin:
                        ProcessInputEvent(eventInfo.EventInfo as OnvifInternalInputPinEventInfo);
                        break;
                    case OnvifInternalEvent.EventType.SignalLost:
                        ProcessSignalLostEvent(eventInfo.EventInfo as OnvifInternalSignalLostEventInfo);
                        break;
                    case OnvifInternalEvent.EventType.Tampering:
                        ProcessTamperingEvent(eventInfo.EventInfo as OnvifInternalTamperingEventInfo);
                        break;
                    case OnvifInternalEvent.EventType.ObjectLeft:
                        ProcessObjectLeftEvent(eventInfo.EventInfo as OnvifInternalObjectLeftEventInfo);
                        break;
                    case OnvifInternalEvent.EventType.ObjectRemoved:
                        ProcessObjectRemovedEvent(eventInfo.EventInfo as OnvifInternalObjectRemovedEventInfo);
                        break;
                    case OnvifInternalEvent.EventType.FaceDetection:
                        ProcessFaceDetectionEvent(eventInfo.EventInfo as OnvifInternalFaceDetectionEventInfo);
                        break;
                    case OnvifInternalEvent.EventType.AudioAlarm:
                        ProcessAudioAlarmEvent(eventInfo.EventInfo as OnvifInternalAudioAlarmEventInfo);
                        break;
                    case OnvifInternalEvent.EventType.VideoAnalytics:
                        ProcessVideoAnalyticsEvent(eventInfo.EventInfo as OnvifInternalVideoAnalyticsEventInfo);
                        break;
                }
            }
            else
            {
                DebugTrace.Warning("ONVIF", m_unitGuid, "ProcessEvent: Event message is null.");
            }

            DebugTrace.Info("ONVIF", m_unitGuid, "ProcessEvent: Exit.");
        }

        /// <summary>
        /// Converts the SOAP-namespace notification into the type used by the other overload and
        /// then delegates to it, so both entry points share the same checks and dispatch.
        /// </summary>
        public IEnumerator<ITask> ProcessEvent(OnvifServicesSoap.OnvifServiceReferencesSoap.NotificationMessageHolderType oasisNotification)
        {
            var notification = OnvifEventHelpers.ConvertNotification(oasisNotification);
            yield return new SafeIterativeTask(() => ProcessEvent(notification));
        }

        #region Events

        /// <summary>
        /// Maps a digital input change to an input pin entity and sends AlarmInputPinChanged with
        /// the new state.
        /// </summary>
        private void ProcessInputEvent(OnvifInternalInputPinEventInfo inputEventInfo)
        {
            if (inputEventInfo == null)
                return;

            EntityCaps capsEvent = null;
            // With a token, the pin is matched on its INPUTTOKEN_CUSTOM internal parameter.
            // Otherwise the pin index from the event is used to fetch the entity directly.
            if (inputEventInfo.InputPin.IsToken)
            {
                var entities = Caps.GetSubEntityCapsList(EntityType.InputPin);
                capsEvent =
                    entities.FirstOrDefault(
                                            ent =>
                                            {
                                                var paramValuePair = ent.InternalParams[ParameterType.INPUTTOKEN_CUSTOM];
                                                return paramValuePair != null && paramValuePair.Value == inputEventInfo.InputPin.Token;
                                            }
                                           );
                // If no pin's token matches but exactly one input pin is configured, that pin is
                // used. For example, a device reporting token "A" to a unit with a single pin
                // stored as "B" still reaches that pin. With two or more pins and no match, the
                // event is dropped.
                if (capsEvent == null && entities.Count == 1)
                    capsEvent = entities.FirstOrDefault();
            }
            else
            {
                capsEvent = Caps.GetSubEntityCaps(EntityType.InputPin, inputEventInfo.InputPin.Index);
            }

            if (capsEvent != null)
            {
                // An unknown state produces no event at all, rather than an event without a status
                // parameter.
                if (inputEventInfo.State == OnvifInternalInputPinEventInfo.InputPinState.Unkown) return;
                var onEventIn = new OnEvent(EventType.AlarmInputPinChanged, capsEvent.Guid);
                // The state is sent as a lowercase word. Closed maps to "close", not "closed". Any
                // other state value sends the event with no status parameter.
                switch (inputEventInfo.State)
                {
                    case OnvifInternalInputPinEventInfo.InputPinState.Open:
                        onEventIn.Params.UpdateOrAdd(ParameterType.EVENTDIGITALINPUTSTATUS, "open");
                        break;
                    case OnvifInternalInputPinEventInfo.InputPinState.Closed:
                        onEventIn.Params.UpdateOrAdd(ParameterType.EVENTDIGITALINPUTSTATUS, "close");
                        break;
                    case OnvifInternalInputPinEventInfo.InputPinState.Active:
                        onEventIn.Params.UpdateOrAdd(ParameterType.EVENTDIGITALINPUTSTATUS, "active");
                        break;
                    case OnvifInternalInputPinEventInfo.InputPinState.Normal:
                        onEventIn.Params.UpdateOrAdd(ParameterType.EVENTDIGITALINPUTSTATUS, "normal");
                        break;
                }
                m_driverCallbacks.SendBackEvent(m_unitGuid, onEventIn);
            }
        }

        /// <summary>
        /// The video stream is matched by token against VideoSourceToken, or else by index.
        /// This sends both "on" and "off" transitions, unlike the analytics handlers.
        /// </summary>
        protected virtual void ProcessMotionEvent(OnvifInternalMotionEventInfo motionEventInfo)
        {
            // The entity is looked up among video encoders. For a token, the match is on the
            // VideoSourceToken internal parameter, and the first matching encoder wins.
            if (motionEventInfo == null)
                return;

            EntityCaps capsEvent = null;
            if (motionEventInfo.VideoStream.IsToken)
            {
                capsEvent =
                    Caps.GetSubEntityCapsList(EntityType.VideoEncoder)
                        .FirstOrDefault(ent =>
                        {
                            var paramValuePair = ent.InternalParams[ParameterType.VideoSourceToken];
                            return paramValuePair != null && paramValuePair.Value == motionEventInfo.VideoStream.Token;
                        });
            }
            else
            {
                capsEvent = Caps.GetSubEntityCaps(EntityType.VideoEncoder, motionEventInfo.VideoStream.Index);
            }

            if (capsEvent != null)
            {
                var onEventMotion = new OnEvent(EventType.MotionDetected, capsEvent.Guid);
                // MotionOn selects "on" or "off", so both starts and ends of motion reach the
                // callbacks.
                if (motionEventInfo.MotionOn)
                {
                    onEventMotion.Params.UpdateOrAdd(ParameterType.EVENTMOTIONSTATE, "on");
                }
                else
                {
                    onEventMotion.Params.UpdateOrAdd(ParameterType.EVENTMOTIONSTATE, "off");
                }
                // The motion level is added only when the parsed event carried one. The mask index
                // is always added from the region of interest.
                if (motionEventInfo.MotionLevel.HasValue)
                    onEventMotion.Params.UpdateOrAdd(ParameterType.EVENTMOTIONLEVEL, motionEventInfo.MotionLevel.Value);
                onEventMotion.Params.UpdateOrAdd(ParameterType.EVENTMOTIONMASKINDEX, motionEventInfo.Roi.Index);
                m_driverCallbacks.SendBackEvent(m_unitGuid, onEventMotion);
            }
        }

        /// <summary>
        /// Maps a video signal change to a video encoder, found by VideoSourceToken or by index,
        /// and sends VideoEncoderSignalChanged.
        /// </summary>
        private void ProcessSignalLostEvent(OnvifInternalSignalLostEventInfo signalLostEventInfo)
        {
            if (signalLostEventInfo == null)
                return;

            EntityCaps capsEvent = null;
            if (signalLostEventInfo.VideoStream.IsToken)
            {
                capsEvent =
                    Caps.GetSubEntityCapsList(EntityType.VideoEncoder)
                        .FirstOrDefault(ent =>
                        {
                            var paramValuePair = ent.InternalParams[ParameterType.VideoSourceToken];
                            return paramValuePair != null && paramValuePair.Value == signalLostEventInfo.VideoStream.Token;
                        });
            }
            else
            {
                capsEvent = Caps.GetSubEntityCaps(EntityType.VideoEncoder, signalLostEventInfo.VideoStream.Index);
            }

            if (capsEvent != null)
            {
                var onEventSig = new OnEvent(EventType.VideoEncoderSignalChanged, capsEvent.Guid);
                // Both transitions are sent, with EVENT_STATE_CUSTOM set to "lost" or "present",
                // so a consumer can clear the condition when the signal returns.
                if (signalLostEventInfo.SignalLostOn)
                    onEventSig.Params.UpdateOrAdd(ParameterType.EVENT_STATE_CUSTOM, "lost");
                else
                    onEventSig.Params.UpdateOrAdd(ParameterType.EVENT_STATE_CUSTOM, "present");
                m_driverCallbacks.SendBackEvent(m_unitGuid, onEventSig);
            }
        }

        /// <summary>
        /// Only the start of tampering is reported. An event with VideoTamperingOn false returns
        /// here and sends nothing.
        /// </summary>
        private void ProcessTamperingEvent(OnvifInternalTamperingEventInfo tamperingEventInfo)
        {
            if (tamperingEventInfo == null || !tamperingEventInfo.VideoTamperingOn)
                return;

            EntityCaps capsEvent = null;
            if (tamperingEventInfo.VideoStream.IsToken)
            {
                capsEvent =
                    Caps.GetSubEntityCapsList(EntityType.VideoEncoder)
                        .FirstOrDefault(ent =>
                        {
                            var paramValuePair = ent.InternalParams[ParameterType.VideoSourceToken];
                            return paramValuePair != null && paramValuePair.Value == tamperingEventInfo.VideoStream.Token;
                        });
            }
            else
            {
                capsEvent = Caps.GetSubEntityCaps(EntityType.VideoEncoder, tamperingEventInfo.VideoStream.Index);
            }

            if (capsEvent != null)
            {
                var onEventTamp = new OnEvent(EventType.CameraTampering, capsEvent.Guid);
                // A reason is attached only when it has visible text. Null, empty or
                // whitespace-only reasons send the event without EVENTTAMPERINGREASON.
                if (!string.IsNullOrWhiteSpace(tamperingEventInfo.TamperingReason))
                {
                    onEventTamp.Params.UpdateOrAdd(ParameterType.EVENTTAMPERINGREASON, tamperingEventInfo.TamperingReason);
                }
                m_driverCallbacks.SendBackEvent(m_unitGuid, onEventTamp);
            }
        }

        /// <summary>
        /// Sends CAMERAOBJECTREMOVED for the matching video encoder, only on the start transition,
        /// with no extra parameters.
        /// </summary>
        private void ProcessObjectRemovedEvent(OnvifInternalObjectRemovedEventInfo objectRemovedEventInfo)
        {
            if (objectRemovedEventInfo == null || !objectRemovedEventInfo.ObjectRemovedOn)
                return;

            EntityCaps capsEvent = null;
            if (objectRemovedEventInfo.VideoStream.IsToken)
            {
                capsEvent =
                    Caps.GetSubEntityCapsList(EntityType.VideoEncoder)
                        .FirstOrDefault(ent =>
                        {
                            var paramValuePair = ent.InternalParams[ParameterType.VideoSourceToken];
                            return paramValuePair != null && paramValuePair.Value == objectRemovedEventInfo.VideoStream.Token;
                        });
            }
            else
            {
                capsEvent = Caps.GetSubEntityCaps(EntityType.VideoEncoder, objectRemovedEventInfo.VideoStream.Index);
            }

            if (capsEvent != null)
            {
                var onEvent = new OnEvent(EventType.CAMERAOBJECTREMOVED, capsEvent.Guid);
                m_driverCallbacks.SendBackEvent(m_unitGuid, onEvent);
            }
        }

        /// <summary>
        /// Sends CAMERAOBJECTLEFT for the matching video encoder, only when ObjectLeftOn is true.
        /// The end of the condition is not reported.
        /// </summary>
        private void ProcessObjectLeftEvent(OnvifInternalObjectLeftEventInfo objectLeftEventInfo)
        {
            if (objectLeftEventInfo == null || !objectLeftEventInfo.ObjectLeftOn)
                return;

            EntityCaps capsEvent = null;
            if (objectLeftEventInfo.VideoStream.IsToken)
            {
                capsEvent =
                    Caps.GetSubEntityCapsList(EntityType.VideoEncoder)
                        .FirstOrDefault(ent =>
                        {
                            var paramValuePair = ent.InternalParams[ParameterType.VideoSourceToken];
                            return paramValuePair != null && paramValuePair.Value == objectLeftEventInfo.VideoStream.Token;
                        });
            }
            else
            {
                capsEvent = Caps.GetSubEntityCaps(EntityType.VideoEncoder, objectLeftEventInfo.VideoStream.Index);
            }

            if (capsEvent != null)
            {
                var onEvent = new OnEvent(EventType.CAMERAOBJECTLEFT, capsEvent.Guid);
                m_driverCallbacks.SendBackEvent(m_unitGuid, onEvent);
            }
        }

        /// <summary>
        /// Sends FaceDetection for the matching video encoder, only while FaceDetected is true.
        /// </summary>
        private void ProcessFaceDetectionEvent(OnvifInternalFaceDetectionEventInfo faceDetectionEventInfo)
        {
            if (faceDetectionEventInfo == null || !faceDetectionEventInfo.FaceDetected)
                return;

            EntityCaps capsEvent = null;
            if (faceDetectionEventInfo.VideoStream.IsToken)
            {
                capsEvent =
                    Caps.GetSubEntityCapsList(EntityType.VideoEncoder)
                        .FirstOrDefault(ent =>
                        {
                            var paramValuePair = ent.InternalParams[ParameterType.VideoSourceToken];
                            return paramValuePair != null && paramValuePair.Value == faceDetectionEventInfo.VideoStream.Token;
                        });
            }
            else
            {
                capsEvent = Caps.GetSubEntityCaps(EntityType.VideoEncoder, faceDetectionEventInfo.VideoStream.Index);
            }

            if (capsEvent != null)
            {
                var onEvent = new OnEvent(EventType.FaceDetection, capsEvent.Guid);
                m_driverCallbacks.SendBackEvent(m_unitGuid, onEvent);
            }
        }

        /// <summary>
        /// Matches audio encoders instead of video encoders. A token is compared with the
        /// AUDIOSOURCECONFIGURATIONTOKEN_CUSTOM internal parameter, and an index picks the audio
        /// encoder directly. Only the detection transition is sent.
        /// </summary>
        private void ProcessAudioAlarmEvent(OnvifInternalAudioAlarmEventInfo audioAlarmEventInfo)
        {
            if (audioAlarmEventInfo == null || !audioAlarmEventInfo.AudioDetected)
                return;

            EntityCaps capsEvent = null;
            if (audioAlarmEventInfo.AudioSource.IsToken)
            {
                capsEvent =
                    Caps.GetSubEntityCapsList(EntityType.AudioEncoder)
                        .FirstOrDefault(ent =>
                        {
                            var paramValuePair = ent.InternalParams[ParameterType.AUDIOSOURCECONFIGURATIONTOKEN_CUSTOM];
                            return paramValuePair != null && paramValuePair.Value == audioAlarmEventInfo.AudioSource.Token;
                        });
            }
            else
            {
                capsEvent = Caps.GetSubEntityCaps(EntityType.AudioEncoder, audioAlarmEventInfo.AudioSource.Index);
            }

            if (capsEvent != null)
            {
                var onEvent = new OnEvent(EventType.AudioAlarm, capsEvent.Guid);
                m_driverCallbacks.SendBackEvent(m_unitGuid, onEvent);
            }
        }

        /// <summary>
        /// Sends one analytics event type for the matching video encoder, only when State is true.
        /// </summary>
        private void ProcessVideoAnalyticsEvent(OnvifInternalVideoAnalyticsEventInfo videoAnalyticsEventInfo)
        {
            if (videoAnalyticsEventInfo == null || !videoAnalyticsEventInfo.State)
                return;

            EntityCaps capsEvent = null;
            if (videoAnalyticsEventInfo.VideoSource.IsToken)
            {
                capsEvent =
                    Caps.GetSubEntityCapsList(EntityType.VideoEncoder)
                        .FirstOrDefault(ent =>
                        {
                            var paramValuePair = ent.InternalParams[ParameterType.VideoSourceToken];
                            return paramValuePair != null && paramValuePair.Value == videoAnalyticsEventInfo.VideoSource.Token;
                        });
            }
            else
            {
                capsEvent = Caps.GetSubEntityCaps(EntityType.VideoEncoder, videoAnalyticsEventInfo.VideoSource.Index);
            }

            if (capsEvent != null)
            {
                EventType eventType;
                // Maps the parsed analytics kind to the driver event type. Any kind not listed
                // leaves the method without sending anything.
                switch (videoAnalyticsEventInfo.Type)
                {
                    case VideoAnalyticsEventTypeEnum.LineCrossed:
                        eventType = EventType.LineCrossing;
                        break;
                    case VideoAnalyticsEventTypeEnum.ObjectEntered:
                        eventType = EventType.ObjectEntered;
                        break;
                    case VideoAnalyticsEventTypeEnum.ObjectExited:
                        eventType = EventType.ObjectExited;
                        break;
                    case VideoAnalyticsEventTypeEnum.ObjectAppearDisappear:
                        eventType = EventType.OBJECTAPPEARDISAPPEAR;
                        break;
                    case VideoAnalyticsEventTypeEnum.Intrusion:
                        eventType = EventType.INTRUSIONDETECTED;
                        break;
                    case VideoAnalyticsEventTypeEnum.Loitering:
                        eventType = EventType.LOITERING;
                        break;
                    default:
                        return;
                }

                var onEvent = new OnEvent(eventType, capsEvent.Guid);
                m_driverCallbacks.SendBackEvent(m_unitGuid, onEvent);
            }
        }

        #endregion

        /// <summary>
        /// Compares the prefix of a MAC address with a six-character OUI, ignoring case. For
        /// example, "00:1A:2B:3C:4D:5E" with "001a2b" gives the prefix "001A2B", which lowercases
        /// to "001a2b" and matches. A null or empty oui throws ArgumentNullException, and any other
        /// length throws ArgumentException.
        /// </summary>
        public static bool CheckIfMacAddressMatchesOui(string macAddress, string oui)
        {
            if (string.IsNullOrEmpty(oui))
                throw new ArgumentNullException("oui", "oui argument is null.");

            if (oui.Length != 6)
                throw new ArgumentException("Argument is not a length of 6", "oui");

            // The extracted prefix has at most six characters, so StartsWith with a six-character
            // oui matches only an identical prefix. An address that yields fewer than six
            // characters can never match.
            return ExtractOuiFromMacAddress(macAddress).ToLowerInvariant().StartsWith(oui.ToLowerInvariant());
        }

        /// <summary>
        /// Returns the first six hex characters of a MAC address after removing ':', '-' and '.'
        /// separators. For example, "00-1A-2B-3C-4D-5E" becomes "001A2B3C4D5E", and the result is
        /// "001A2B". A null or empty address throws ArgumentNullException.
        /// </summary>
        public static string ExtractOuiFromMacAddress(string macAddress)
        {
            var cleanedMacAddress = string.Empty;

            if (string.IsNullOrEmpty(macAddress))
                throw new ArgumentNullException("macAddress", "macAddress argument is null.");

            // Only inputs of 12 to 17 characters are cleaned. That range spans a bare twelve-digit
            // address up to one with five separators. Any other length leaves cleanedMacAddress
            // empty, so an empty string is returned.
            if (macAddress.Length >= 12 && macAddress.Length <= 17)
                cleanedMacAddress = macAddress.Replace(":", string.Empty).Replace("-", string.Empty).Replace(".", string.Empty);

            // Returns the cleaned string unchanged when it is shorter than six characters. Other
            // characters, such as spaces, are not removed and count toward the six.
            return cleanedMacAddress.Length >= 6 ? cleanedMacAddress.Substring(0, 6) : cleanedMacAddress;
        }
    }
}
