/*
 * Drives a Quaretia pan-tilt-zoom unit. It does this as CCR iterators: each public entry point
 * checks a capability flag and then yields a SafeIterativeTask that wraps an abstract per-model
 * operation implemented by a subclass. The capability flags start out false and can only be
 * changed through their protected setters, so a subclass has to turn on each feature it handles;
 * otherwise every gated command is refused with a warning. GetPtzCaps queries the unit over HTTP
 * with the shared page retriever and stores the reported PTZ id in m_ptzId. After that it hands
 * off to the subclass to fill in the remaining capabilities.
 */
using System;
using System.Collections.Generic;

using UnitDriverBase;
using UnitDriverCommon;

using Microsoft.Ccr.Core;

using DalraVan.HttpPageRetriever;

namespace DalraVan.Ptz
{
    /// <summary>
    /// Abstract base that owns the command dispatch and the capability gating; subclasses supply
    /// the device-specific requests through the abstract Do* iterators and GetPtzCaps_Specific.
    /// </summary>
    abstract class QuaretiaPtzBase : IDisposable
    {
        /// <summary>
        /// A single retriever created with the object and used for the HTTP query in GetPtzCaps;
        /// being protected, subclasses can issue their own requests through the same instance.
        /// </summary>
        protected readonly QuaretiaHttpPageRetriever m_pageRetriever = new QuaretiaHttpPageRetriever();

        protected Guid m_unitGuid;
        protected ConnectParams m_connectParams;
        /// <summary>
        /// Holds 1 from construction until GetPtzCaps successfully parses the id reported by the
        /// unit and overwrites it.
        /// </summary>
        protected Int32 m_ptzId;

        /// <summary>
        /// Constructor.
        /// </summary>
        protected QuaretiaPtzBase(Guid unitGuid, ConnectParams connectParams)
        {
            m_unitGuid = unitGuid;
            m_connectParams = connectParams;
            m_ptzId = 1;

            // Every flag starts false, so a freshly built instance rejects all gated commands
            // until a subclass sets the flags it supports.
            IsAbsolutePositionSupported = false;
            IsAutoFocusSupported = false;
            IsAuxSupported = false;
            IsFocusSupported = false;
            IsGetPositionSupported = false;
            IsIrisSupported = false;
            IsRelativePositionSupported = false;
            IsPanTiltSupported = false;
            IsPatternMemorizing = false;
            IsPatternRunning = false;
            IsPatternSupported = false;
            IsPresetSupported = false;
            IsZoomSupported = false;
        }

        /// <summary>
        /// Standard dispose pattern: runs the shared cleanup with disposing = true, then suppresses
        /// the finalizer so Dispose(false) does not run a second time later.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Here this only records that disposal happened, so a second call does nothing; derived
        /// classes hook their own cleanup in by overriding this virtual.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
            if (!m_isDisposed)
            {
                m_isDisposed = true;
            }
        }
        private Boolean m_isDisposed = false;
        

#pragma warning disable 1591
        /// <summary>
        /// Runs only when Dispose() was never called, because Dispose() suppresses finalization; it
        /// passes false to mark that the call comes from the finalizer.
        /// </summary>
        ~QuaretiaPtzBase()
        {
            Dispose(false);
        }
#pragma warning restore 1591

        /// <summary>
        /// Capability flags are publicly readable but settable only by this class and its
        /// subclasses; the dispatch methods read them before forwarding each command.
        /// </summary>
        public Boolean IsAbsolutePositionSupported { get; protected set; }
        public Boolean IsAutoFocusSupported { get; protected set; }
        public Boolean IsAuxSupported { get; protected set; }
        public Boolean IsFocusSupported { get; protected set; }
        public Boolean IsGetPositionSupported { get; protected set; }
        public Boolean IsIrisSupported { get; protected set; }
        public Boolean IsRelativePositionSupported { get; protected set; }
        public Boolean IsPanTiltSupported { get; protected set; }
        /// <summary>
        /// IsPatternMemorizing and IsPatternRunning describe current pattern state rather than a
        /// capability; only subclasses can change them.
        /// </summary>
        public Boolean IsPatternMemorizing { get; protected set; }
        public Boolean IsPatternRunning { get; protected set; }
        public Boolean IsPatternSupported { get; protected set; }
        public Boolean IsPresetSupported { get; protected set; }
        public Boolean IsZoomSupported { get; protected set; }

        /// <summary>
        /// Returns an iterator without setting any error on responseMsg when the position cannot be
        /// read, so an unsupported request leaves the response as the caller passed it and only the
        /// warning trace records the refusal.
        /// </summary>
        public IEnumerator<ITask> DoSendCommand_GetPosition(ResponseMsg responseMsg, Command sendCommandParams, PtzNormalizedCoordinates coordinatesXml)
        {
            DebugTrace.Info(UnitDriverID.Quaretia, m_unitGuid, "QuaretiaPtzBase::DoSendCommand_GetPosition: Enter.");

            //
            // Check to ensure this command is supported.
            //
            if (!IsGetPositionSupported)
            {
                DebugTrace.Warning(UnitDriverID.Quaretia, m_unitGuid, "ExecutePtzCommand: Cannot execute GetPosition since it is not supported.");
                yield break;
            }

            // The subclass's DoGetPosition iterator is wrapped and yielded to the scheduler; the
            // Exit trace below runs only when this iterator is resumed afterwards, and the
            // unsupported path above skips it.
            yield return new SafeIterativeTask(() => { return DoGetPosition(responseMsg, coordinatesXml); });

            DebugTrace.Info(UnitDriverID.Quaretia, m_unitGuid, "QuaretiaPtzBase::DoSendCommand_GetPosition: Exit.");
        }

        /// <summary>
        /// Dispatches one PTZ command by CommandType. Each case checks its flag, logs a warning and
        /// ends the iterator if the feature is off, and otherwise yields the matching subclass
        /// operation. A command type with no case here does nothing and just reaches the Exit
        /// trace.
        /// </summary>
        public IEnumerator<ITask> DoSendCommand_Ptz(ResponseMsg responseMsg, Command sendCommandParams)
        {
            DebugTrace.Info(UnitDriverID.Quaretia, m_unitGuid, "QuaretiaPtzBase::DoSendCommand_Ptz: Enter.");

            switch (sendCommandParams.CommandType)
            {
                // Absolute and relative moves have separate flags, so a model can support one
                // without the other.
                case CommandType.OnUnitGotoAbsolutePosition:
                    {
                        if (!IsAbsolutePositionSupported)
                        {
                            DebugTrace.Warning(UnitDriverID.Quaretia, m_unitGuid, "ExecutePtzCommand: Cannot execute GoToAbsolutePosition since it is not supported.");
                            yield break;
                        }

                        yield return new SafeIterativeTask(() => { return DoAbsoluteMove(responseMsg, sendCommandParams); });
                        break;
                    }

                case CommandType.GoToRelativePosition:
                    {
                        if (!IsRelativePositionSupported)
                        {
                            DebugTrace.Warning(UnitDriverID.Quaretia, m_unitGuid, "ExecutePtzCommand: Cannot execute GoToRelativePosition since it is not supported.");
                            yield break;
                        }

                        yield return new SafeIterativeTask(() => { return DoRelativeMove(responseMsg, sendCommandParams); });
                        break;
                    }

                case CommandType.StartPanTilt:
                    {
                        if (!IsPanTiltSupported)
                        {
                            DebugTrace.Warning(UnitDriverID.Quaretia, m_unitGuid, "ExecutePtzCommand: Cannot execute StartPanTilt since it is not supported.");
                            yield break;
                        }

                        yield return new SafeIterativeTask(() => { return DoPanTiltMove(responseMsg, sendCommandParams); });
                        break;
                    }

                // Stop is gated on the same flag as start, so pan-tilt start and stop are either
                // both accepted or both refused.
                case CommandType.StopPanTilt:
                    {
                        if (!IsPanTiltSupported)
                        {
                            DebugTrace.Warning(UnitDriverID.Quaretia, m_unitGuid, "ExecutePtzCommand: Cannot execute StopPanTilt since it is not supported.");
                            yield break;
                        }

                        yield return new SafeIterativeTask(() => { return DoPanTiltStop(responseMsg, sendCommandParams); });
                        break;
                    }

                case CommandType.StartZoom:
                    {
                        if (!IsZoomSupported)
                        {
                            DebugTrace.Warning(UnitDriverID.Quaretia, m_unitGuid, "ExecutePtzCommand: Cannot execute StartZoom since it is not supported.");
                            yield break;
                        }

                        yield return new SafeIterativeTask(() => { return DoZoomMove(responseMsg, sendCommandParams); });
                        break;
                    }

                case CommandType.StopZoom:
                    {
                        if (!IsZoomSupported)
                        {
                            DebugTrace.Warning(UnitDriverID.Quaretia, m_unitGuid, "ExecutePtzCommand: Cannot execute StopZoom since it is not supported.");
                            yield break;
                        }

                        yield return new SafeIterativeTask(() => { return DoZoomStop(responseMsg, sendCommandParams); });
                        break;
                    }

                // All three preset commands share DoPreset; the QuaretiaMsgParam argument
                // (GotoPreset, SetPreset or ClearPreset) tells the subclass which operation to
                // perform.
                case CommandType.OnUnitGotoPresetPosition:
                    {
                        if (!IsPresetSupported)
                        {
                            DebugTrace.Warning(UnitDriverID.Quaretia, m_unitGuid, "ExecutePtzCommand: Cannot execute GoToPreset since it is not supported.");
                            yield break;
                        }

                        yield return new SafeIterativeTask(() => { return DoPreset(responseMsg, sendCommandParams, QuaretiaMsgParam.GotoPreset); });
                        break;
                    }

                case CommandType.OnUnitSetPresetPosition:
                    {
                        if (!IsPresetSupported)
                        {
                            DebugTrace.Warning(UnitDriverID.Quaretia, m_unitGuid, "ExecutePtzCommand: Cannot execute SetPreset since it is not supported.");
                            yield break;
                        }

                        yield return new SafeIterativeTask(() => { return DoPreset(responseMsg, sendCommandParams, QuaretiaMsgParam.SetPreset); });
                        break;
                    }

                case CommandType.OnUnitDeletePresetPosition:
                    {
                        if (!IsPresetSupported)
                        {
                            DebugTrace.Warning(UnitDriverID.Quaretia, m_unitGuid, "ExecutePtzCommand: Cannot execute ClearPreset since it is not supported.");
                            yield break;
                        }

                        yield return new SafeIterativeTask(() => { return DoPreset(responseMsg, sendCommandParams, QuaretiaMsgParam.ClearPreset); });
                        break;
                    }

                // Besides the flag, SetAux needs an Aux parameter that parses as an integer.
                case CommandType.SetAux:
                    {
                        if (!IsAuxSupported)
                        {
                            DebugTrace.Warning(UnitDriverID.Quaretia, m_unitGuid, "ExecutePtzCommand: Cannot execute SetAux since it is not supported.");
                            yield break;
                        }
                        
                        // The -1 initial value never reaches DoAuxCommand: the case ends first
                        // when the pair is missing or TryGetIntValue fails. For example, an Aux
                        // value of 2 passes 2 and true.
                        Int32 auxNb = -1;
                        ParamValuePair auxPair = sendCommandParams.Params.GetPairOfType(ParameterType.Aux);
                        if ((auxPair == null) || !auxPair.TryGetIntValue(ref auxNb))
                        {
                            DebugTrace.Error(UnitDriverID.Quaretia, m_unitGuid, "ExecutePtzCommand: Cannot execute SetAux because the auxiliary number is missing.");
                            yield break;
                        }

                        yield return new SafeIterativeTask(() => { return DoAuxCommand(responseMsg, auxNb, true); });
                        break;
                    }

                // Same validation as SetAux, but DoAuxCommand receives false so the subclass
                // clears the auxiliary output instead of setting it.
                case CommandType.ClearAux:
                    {
                        if (!IsAuxSupported)
                        {
                            DebugTrace.Warning(UnitDriverID.Quaretia, m_unitGuid, "ExecutePtzCommand: Cannot execute ClearAux since it is not supported.");
                            yield break;
                        }

                        Int32 auxNb = -1;
                        ParamValuePair auxPair = sendCommandParams.Params.GetPairOfType(ParameterType.Aux);
                        if ((auxPair == null) || !auxPair.TryGetIntValue(ref auxNb))
                        {
                            DebugTrace.Error(UnitDriverID.Quaretia, m_unitGuid, "ExecutePtzCommand: Cannot execute SetAux because the auxiliary number is missing.");
                            yield break;
                        }

                        yield return new SafeIterativeTask(() => { return DoAuxCommand(responseMsg, auxNb, false); });
                        break;
                    }

                case CommandType.StartFocus:
                    {
                        if (!IsFocusSupported)
                        {
                            DebugTrace.Warning(UnitDriverID.Quaretia, m_unitGuid, "ExecutePtzCommand: Cannot execute StartFocus since it is not supported.");
                            yield break;
                        }

                        yield return new SafeIterativeTask(() => { return DoFocusMove(responseMsg, sendCommandParams); });
                        break;
                    }

                case CommandType.StopFocus:
                    {
                        if (!IsFocusSupported)
                        {
                            DebugTrace.Warning(UnitDriverID.Quaretia, m_unitGuid, "ExecutePtzCommand: Cannot execute StopFocus since it is not supported.");
                            yield break;
                        }

                        yield return new SafeIterativeTask(() => { return DoFocusStop(responseMsg, sendCommandParams); });
                        break;
                    }

                case CommandType.StartIris:
                    {
                        if (!IsIrisSupported)
                        {
                            DebugTrace.Warning(UnitDriverID.Quaretia, m_unitGuid, "ExecutePtzCommand: Cannot execute StartIris since it is not supported.");
                            yield break;
                        }

                        yield return new SafeIterativeTask(() => { return DoIrisMove(responseMsg, sendCommandParams); });
                        break;
                    }

                case CommandType.StopIris:
                    {
                        if (!IsIrisSupported)
                        {
                            DebugTrace.Warning(UnitDriverID.Quaretia, m_unitGuid, "ExecutePtzCommand: Cannot execute StopIris since it is not supported.");
                            yield break;
                        }

                        yield return new SafeIterativeTask(() => { return DoIrisStop(responseMsg, sendCommandParams); });
                        break;
                    }

                // The specific command code comes from the Generic_UDCP_Int_0 parameter. Only
                // AutoFocusOn and AutoFocusOff are handled; a missing or non-integer parameter, or
                // any other code, falls through silently to the Exit trace.
                case CommandType.SpecificCommand:
                    {

                        Int32 intValue = 0;
                        if ((sendCommandParams.Params.TryGetValue(ParameterType.Generic_UDCP_Int_0, out ParamValuePair pair)) && pair.TryGetIntValue(ref intValue))
                        {
                            PTZSpecificCommandCode specificCommandCode = (PTZSpecificCommandCode)intValue;
                            switch (specificCommandCode)
                            {
                                case PTZSpecificCommandCode.AutoFocusOn:
                                case PTZSpecificCommandCode.AutoFocusOff:
                                    {
                                        if (!IsAutoFocusSupported)
                                        {
                                            // The on/off name is built only for the warning text.
                                            String command = intValue == ((int)PTZSpecificCommandCode.AutoFocusOn) ? "SetFocusAuto" : "SetFocusManual";
                                            DebugTrace.Warning(UnitDriverID.Quaretia, m_unitGuid, String.Format("ExecutePtzCommand: Cannot execute SpecificCommand_{0} since it is not supported.", command));
                                            yield break;
                                        }

                                        // Both codes go to the same method and the on/off choice
                                        // is not passed separately, so DoAutoFocus learns it only
                                        // from sendCommandParams.
                                        yield return new SafeIterativeTask(() => { return DoAutoFocus(responseMsg, sendCommandParams); });
                                        break;
                                    }
                            }
                        }
                        break;
                    }

                // The start, stop and memorize pattern commands are all gated on the single
                // IsPatternSupported flag.
                case CommandType.OnUnitStartPTZPattern:
                    {
                        if (!IsPatternSupported)
                        {
                            DebugTrace.Warning(UnitDriverID.Quaretia, m_unitGuid, "ExecutePtzCommand: Cannot execute RunPattern since it is not supported.");
                            yield break;
                        }

                        yield return new SafeIterativeTask(() => { return DoStartPattern(responseMsg, sendCommandParams); });
                        break;
                    }

                case CommandType.OnUnitStopPTZPattern:
                    {
                        if (!IsPatternSupported)
                        {
                            DebugTrace.Warning(UnitDriverID.Quaretia, m_unitGuid, "ExecutePtzCommand: Cannot execute RunPattern since it is not supported.");
                            yield break;
                        }

                        yield return new SafeIterativeTask(() => { return DoStopPattern(responseMsg, sendCommandParams); });
                        break;
                    }

                case CommandType.MemorizePattern:
                    {
                        if (!IsPatternSupported)
                        {
                            DebugTrace.Warning(UnitDriverID.Quaretia, m_unitGuid, "ExecutePtzCommand: Cannot execute RunPattern since it is not supported.");
                            yield break;
                        }

                        yield return new SafeIterativeTask(() => { return DoMemorizePattern(responseMsg, sendCommandParams); });
                        break;
                    }

                // ClearPattern is refused whatever the capability flags say.
                case CommandType.ClearPattern:
                    {
                        DebugTrace.Warning(UnitDriverID.Quaretia, m_unitGuid, "ExecutePtzCommand: Cannot execute ClearPattern since it is not supported.");
                        yield break;
                    }
            }

            DebugTrace.Info(UnitDriverID.Quaretia, m_unitGuid, "QuaretiaPtzBase::DoSendCommand_Ptz: Exit.");
        }

        /// <summary>
        /// Fills ptzCaps for one PTZ instance and starts with auto-focus reported as unsupported.
        /// It then asks the unit for "ptzinfo" to learn the PTZ id, and only after that runs the
        /// model-specific capability step. On failure it sets UnitError on responseMsg and stops
        /// before the specific step.
        /// </summary>
        public IEnumerator<ITask> GetPtzCaps(ResponseMsg responseMsg, EntityCapsConfiguration ptzCaps)
        {
            DebugTrace.Info(UnitDriverID.Quaretia, m_unitGuid, "QuaretiaPtzBase::GetPtzCaps: Enter.");

            ptzCaps.NumberOfInstancesSpecified = true;
            ptzCaps.NumberOfInstances = 1;
            ptzCaps.Capabilities.UpdateOrAdd(ParameterType.Ptz_CapAutoFocus, false);

            QuaretiaHttpResponseMsg internalRespMsg = new QuaretiaHttpResponseMsg();

            QuaretiaValuePairList requestParams = new QuaretiaValuePairList();
            requestParams.Add(ParamValuePairBuilder<QuaretiaMsgParam, QuaretiaValuePair>.Build(QuaretiaMsgParam.Query, "ptzinfo"));
            QuaretiaHttpRequestMsg requestMsg = new QuaretiaHttpRequestMsg(m_connectParams, QuaretiaMsgAction.Ptz, requestParams);

            // GetWebPage reports transport status through responseMsg and places the parsed reply
            // parameters in internalRespMsg; both are checked below.
            yield return new SafeIterativeTask(() => { return m_pageRetriever.GetWebPage(requestMsg, responseMsg, internalRespMsg); });

            // Because && binds tighter than ||, this fails when the transport failed, when an
            // ErrorCode is present and ErrorMsg is not "OK", or when no PtzId came back. A reply
            // that has an ErrorCode with ErrorMsg "OK" and a PtzId passes.
            if (!responseMsg.IsOk() || ((internalRespMsg.Contains(QuaretiaMsgParam.ErrorCode)) && (!internalRespMsg.ParamsList.GetValue(QuaretiaMsgParam.ErrorMsg).Equals("OK")) || !internalRespMsg.Contains(QuaretiaMsgParam.PtzId)))
            {
                DebugTrace.Error(UnitDriverID.Quaretia, m_unitGuid, "Failed to retrieve PTZ id from unit.");
                responseMsg.SetErrorInfo(StatusCode.UnitError, "Failed to retrieve PTZ id from unit.");
                yield break;
            }

            // Int32.Parse throws if the unit returns a non-numeric id; a parsed id replaces the
            // default of 1 and is also published as the internal PtzId capability.
            m_ptzId = Int32.Parse(internalRespMsg.ParamsList.GetValue(QuaretiaMsgParam.PtzId));
            ptzCaps.InternalCapabilities.UpdateOrAdd(ParameterType.PtzId, m_ptzId);

            // Reached only after the id is known, so the subclass can rely on m_ptzId holding the
            // unit's value.
            yield return new SafeIterativeTask(() => { return GetPtzCaps_Specific(responseMsg, ptzCaps); });

            DebugTrace.Info(UnitDriverID.Quaretia, m_unitGuid, "QuaretiaPtzBase::GetPtzCaps: Exit.");
        }


        /// <summary>
        /// Subclass hook that adds the model's own capabilities to ptzCaps and shares responseMsg
        /// for reporting errors.
        /// </summary>
        abstract protected IEnumerator<ITask> GetPtzCaps_Specific(ResponseMsg responseMsg, EntityCapsConfiguration ptzCaps);

        /// <summary>
        /// Each abstract operation returns an iterator that the dispatcher wraps in a
        /// SafeIterativeTask; it receives the original Command so it can read its own parameters.
        /// </summary>
        abstract protected IEnumerator<ITask> DoPanTiltMove(ResponseMsg responseMsg, Command sendCommandParams);
        abstract protected IEnumerator<ITask> DoPanTiltStop(ResponseMsg responseMsg, Command sendCommandParams);

        abstract protected IEnumerator<ITask> DoZoomMove(ResponseMsg responseMsg, Command sendCommandParams);
        abstract protected IEnumerator<ITask> DoZoomStop(ResponseMsg responseMsg, Command sendCommandParams);

        /// <summary>
        /// Receives the coordinates object that was passed to DoSendCommand_GetPosition, unchanged.
        /// </summary>
        abstract protected IEnumerator<ITask> DoGetPosition(ResponseMsg responseMsg, PtzNormalizedCoordinates coordinatesXml);

        abstract protected IEnumerator<ITask> DoAbsoluteMove(ResponseMsg responseMsg, Command sendCommandParams);
        abstract protected IEnumerator<ITask> DoRelativeMove(ResponseMsg responseMsg, Command sendCommandParams);

        /// <summary>
        /// presetParam is one of GotoPreset, SetPreset or ClearPreset, chosen by the dispatcher
        /// from the command type.
        /// </summary>
        abstract protected IEnumerator<ITask> DoPreset(ResponseMsg responseMsg, Command sendCommandParams, QuaretiaMsgParam presetParam);

        abstract protected IEnumerator<ITask> DoMemorizePattern(ResponseMsg responseMsg, Command sendCommandParams);
        abstract protected IEnumerator<ITask> DoStartPattern(ResponseMsg responseMsg, Command sendCommandParams);
        abstract protected IEnumerator<ITask> DoStopPattern(ResponseMsg responseMsg, Command sendCommandParams);

        /// <summary>
        /// Takes only the response message, with no command, so subclasses can call it on their
        /// own.
        /// </summary>
        abstract protected IEnumerator<ITask> DoStopPatternIfNeeded(ResponseMsg responseMsg);

        abstract protected IEnumerator<ITask> DoIrisStop(ResponseMsg responseMsg, Command sendCommandParams);
        abstract protected IEnumerator<ITask> DoIrisMove(ResponseMsg responseMsg, Command sendCommandParams);

        abstract protected IEnumerator<ITask> DoAutoFocus(ResponseMsg responseMsg, Command sendCommandParams);
        abstract protected IEnumerator<ITask> DoFocusStop(ResponseMsg responseMsg, Command sendCommandParams);
        abstract protected IEnumerator<ITask> DoFocusMove(ResponseMsg responseMsg, Command sendCommandParams);

        /// <summary>
        /// auxNb is the integer already validated by the dispatcher; p is true for SetAux and false
        /// for ClearAux.
        /// </summary>
        abstract protected IEnumerator<ITask> DoAuxCommand(ResponseMsg responseMsg, Int32 auxNb, Boolean p);
    }
}
