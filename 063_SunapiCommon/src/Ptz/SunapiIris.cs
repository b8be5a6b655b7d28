/*
 * Drives a camera channel's iris through SUNAPI image camera requests. UpdateIrisSupport reads the
 * channel's current iris settings and the image capability document to decide two things: whether
 * the lens is a normal iris stepped through a list of IrisFno values or a P-iris stepped through a
 * numeric position range, and which of Auto and Manual it accepts. StartIris and StopIris run a
 * self-rescheduling chain on the dispatcher queue, where each post to an internal port runs
 * IrisMoveCallback to move the stored index one step and send a set request. SetIrisMode sends the
 * same set request with only the mode changed. The lens kind, mode and index fields that
 * UpdateIrisSupport fills are read by the request builders, so it must run before the other calls.
 */
using Cameras.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Ccr.Core;
using SunapiCommon.Http;
using UnitDriverBase;
using UnitDriverCommon;

namespace SunapiCommon.Ptz
{
    public class SunapiIris : IDisposable
    {
        /// <summary>
        /// Marker stored in m_irisLens when the camera reports plain "Auto" or "Manual" as its
        /// IrisMode, meaning a normal iris rather than a P-iris lens.
        /// </summary>
        private const string P_Iris_None = "P-Iris-None";

        /// <summary>
        /// Target spacing between consecutive iris step requests while a move is active; the time
        /// spent on the HTTP request is subtracted from it.
        /// </summary>
        private const int IrisMovementPeriod = 500;   // milliseconds

        private readonly UnitInfo m_unitInfo;
        private readonly DispatcherQueue m_dispatcherQueue;
        private readonly int m_channelNumber;
        private readonly SunapiHttpPageRetriever m_pageRetriever;

        /// <summary>
        /// Empty when iris support is unknown or rejected, P_Iris_None for a normal iris, otherwise
        /// the raw IrisMode value read from the camera, which is sent back unchanged as IrisMode in
        /// P-iris requests.
        /// </summary>
        private string m_irisLens;
        private string m_irisMode;
        /// <summary>
        /// For a normal iris this is an index into m_irisPositions; for a P-iris it is the
        /// PIrisPosition value itself, kept within m_irisIndexMin and m_irisIndexMax.
        /// </summary>
        private int m_irisIndex;
        /// <summary>
        /// IrisFno values in the order the capability document lists them; only filled and used for
        /// a normal iris.
        /// </summary>
        private readonly List<string> m_irisPositions = new List<string>();
        private int m_irisIndexMin;
        private int m_irisIndexMax;
        /// <summary>
        /// Read and written under m_irisLock by StartIris and IrisMoveCallback; cleared without the
        /// lock by StopIris and Dispose, which the chain picks up on its next tick.
        /// </summary>
        private bool m_irisActive;
        /// <summary>
        /// True while a timer chain is scheduled or running, so repeated StartIris calls never
        /// start a second chain; it is cleared under the same lock in which the chain sees it must
        /// end.
        /// </summary>
        private bool m_irisChainPending;
        private readonly object m_irisLock = new object();
        /// <summary>
        /// Direction string taken from the start command; UpdateCurrentIrisIndex only acts on
        /// "open" and "close".
        /// </summary>
        private string m_irisDirection;
        /// <summary>
        /// Each DateTime posted here, by a zero-delay timer from StartIris or a re-armed timer from
        /// IrisMoveCallback, runs one iris step.
        /// </summary>
        private Port<DateTime> m_irisPort;
        private bool m_isDisposed;

        public SunapiIris(UnitInfo unitInfo, DispatcherQueue dispatcherQueue, int channelNumber, SunapiHttpPageRetriever pageRetriever)
        {
            // Runs first so the support flags and the lens state start out false and empty before
            // any capability query.
            InitializeStateToDefault();

            m_unitInfo = unitInfo;
            m_dispatcherQueue = dispatcherQueue;
            m_channelNumber = channelNumber;
            m_pageRetriever = pageRetriever;

            m_irisPort = new Port<DateTime>();
            // A persistent receiver, so every post to the port, not just the first, schedules
            // IrisMoveCallback as a task that runs to completion.
            Arbiter.Activate(m_dispatcherQueue, Arbiter.Receive(true, m_irisPort,
                    time => Arbiter.ExecuteToCompletion(m_dispatcherQueue,
                        new SafeIterativeTask(IrisMoveCallback))));
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (m_isDisposed) return;
            if (disposing)
            {
                // Clearing the active flag makes the next scheduled IrisMoveCallback end the move
                // chain instead of sending another request.
                m_irisActive = false;
            }

            m_isDisposed = true;
        }

        /// <summary>
        /// These flags are set only by UpdateIrisSupport and ProcessIrisModes and cleared by
        /// InitializeStateToDefault.
        /// </summary>
        public bool IsIrisSupported { get; private set; }
        public bool IsManualIrisSupported { get; private set; }
        public bool IsAutoIrisSupported { get; private set; }

        /// <summary>
        /// Queries and sets the supported values for iris settings.
        /// Must be first time invoked before any set/get
        /// </summary>
        /// <param name="responseMsg">Sends and reports record for the current iterator</param>
        /// <param name="imageXmlExplorer">The image configuration file</param>
        public IEnumerator<ITask> UpdateIrisSupport(ResponseMsg responseMsg, SunapiXmlExplorer imageXmlExplorer)
        {
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid,
                "SunapiIris::UpdateIrisSupport: Enter.");

            var paramList = new SunapiValuePairList
            {
                ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(
                    SunapiMsgParam.Channel, m_channelNumber),
            };

            var requestMsg = new SunapiCgiRequestMsg(m_unitInfo.ConnectParams,
                SunapiMsgCgi.Image, SunapiMsgSubmenu.Camera, SunapiMsgAction.View, paramList);
            var imageCameraViewResponse = new SunapiHttpResponseMsg();
            yield return new SafeIterativeTask(
                () => m_pageRetriever.GetWebPage(requestMsg, responseMsg,
                    imageCameraViewResponse));

            // If the request fails or has no IrisMode, iris support is reset to false and the
            // response status is forced back to OK, so a camera without an iris does not fail the
            // caller.
            if (responseMsg.IsOk() && imageCameraViewResponse.Contains(SunapiMsgParam.IrisMode))
            {
                var irisModeValue = imageCameraViewResponse.Params.GetValue(SunapiMsgParam.IrisMode);
                if (!string.IsNullOrEmpty(irisModeValue))
                {
                    // "Auto" or "Manual" identify a normal iris and record its current mode; any
                    // other non-empty value is taken as the P-iris lens type and kept as is.
                    switch (irisModeValue)
                    {
                        case "Auto":
                        {
                            m_irisLens = P_Iris_None;
                            m_irisMode = "Auto";
                            break;
                        }
                        case "Manual":
                        {
                            m_irisLens = P_Iris_None;
                            m_irisMode = "Manual";
                            break;
                        }
                        default:
                        {
                            m_irisLens = irisModeValue;
                            break;
                        }
                    }
                }
            }
            else
            {
                InitializeStateToDefault();
                responseMsg.ResetToOkStatus();
                DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid,
                    "SunapiIris::UpdateIrisSupport: Cannot get current iris configuration. " +
                    "Iris is not supported.");
            }

            if (!string.IsNullOrEmpty(m_irisLens))
            {
                if (m_irisLens != P_Iris_None)
                {
                    // A P-iris needs four things: a numeric current PIrisPosition, min and max
                    // bounds from the capability document, and at least one Auto or Manual
                    // PIrisMode entry. Because of short-circuit evaluation, the first failure
                    // skips the rest and resets all state.
                    if (int.TryParse(imageCameraViewResponse.Params.GetValue(SunapiMsgParam.PIrisPosition),
                        out m_irisIndex) &&
                        imageXmlExplorer.GetAttribute(
                            @"./submenu[@name='camera']/action[@name='set']/" +
                            @"parameter[@name='PIrisPosition']/dataType/int", "min", out m_irisIndexMin) &&
                        imageXmlExplorer.GetAttribute(
                            @"./submenu[@name='camera']/action[@name='set']/" +
                            @"parameter[@name='PIrisPosition']/dataType/int", "max", out m_irisIndexMax) &&
                        ProcessIrisModes(imageXmlExplorer.GetElements(
                            @"./submenu[@name='camera']/action[@name='set']/" +
                            @"parameter[@name='PIrisMode']/dataType/enum/entry")))
                    {
                        IsIrisSupported = true;
                    }
                    else
                    {
                        InitializeStateToDefault();
                        DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid,
                            "SunapiIris::UpdateIrisSupport: The iris seems to be a PIris, but some configurations " +
                            "or capabilities are missing. Iris is not supported");
                    }
                }
                else
                {
                    // With no Auto or Manual IrisMode entry, all state is reset. If modes exist
                    // but the IrisFno list or current value is missing, only the mode flags stay
                    // set, so SetIrisMode still works while stepping is not supported.
                    if (ProcessIrisModes(imageXmlExplorer.GetElements(
                                            @"./submenu[@name='camera']/action[@name='set']/" +
                                            @"parameter[@name='IrisMode']/dataType/enum/entry")))
                    {
                        // The current IrisFno must appear in the capability list. For example,
                        // with entries F1.6, F2.0 and F2.8 and a current value of F2.0, the index
                        // becomes 1 and the range becomes 0 to 2.
                        if (ProcessAvailableIrisFno(imageXmlExplorer) &&
                            imageCameraViewResponse.Contains(SunapiMsgParam.IrisFno) &&
                            (m_irisIndex = m_irisPositions.IndexOf(imageCameraViewResponse.Params.GetValue(SunapiMsgParam.IrisFno))) != -1)
                        {
                            m_irisIndexMin = 0;
                            m_irisIndexMax = m_irisPositions.Count() - 1;
                            IsIrisSupported = true;
                        }
                        else
                        {
                            DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid,
                                "SunapiIris::UpdateIrisSupport: The iris seems to be a normal iris, but available " +
                                "IrisFno were not found. Iris is not supported, but specific commands are available.");
                        }
                    }
                    else
                    {
                        InitializeStateToDefault();
                        DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid,
                            "SunapiIris::UpdateIrisSupport: The iris seems to be a normal iris, but IrisMode is missing " +
                            "from attributes. Iris is not supported.");
                    }
                }
            }

            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid,
                "SunapiIris::UpdateIrisSupport: Exit.");
        }

        /// <summary>
        /// Performs the iris open/close
        /// </summary>
        /// <param name="responseMsg">Response status</param>
        /// <param name="sendCommandParams">The parameters for iris open/close</param>
        public void StartIris(ResponseMsg responseMsg, Command sendCommandParams)
        {
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiIris::StartIris: Enter.");

            // Any manual step forces Manual mode, so each request built during the move carries
            // Manual mode and the new position.
            m_irisMode = "Manual";

            ParamValuePair paramValuePair;
            if (sendCommandParams.Params.TryGetValue(ParameterType.PTZIrisDir, out paramValuePair))
            {
                m_irisDirection = paramValuePair.Value;
                // The lock pairs the active and pending flags with IrisMoveCallback. A chain that
                // is ending has already cleared the pending flag, so a new one gets started here,
                // while a running chain just sees active set again.
                lock (m_irisLock)
                {
                    m_irisActive = true;
                    if (!m_irisChainPending)
                    {
                        m_irisChainPending = true;
                        // A zero delay makes the first step fire at once; later steps are spaced
                        // by IrisMoveCallback.
                        m_dispatcherQueue.EnqueueTimer(TimeSpan.Zero, m_irisPort);
                    }
                }
            }
            else
            {
                DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid,
                    "SunapiIris::StartIris: Couldn't extract iris direction. StartIris failed.");
                // The error goes only into responseMsg; the mode switch to Manual above still
                // stands.
                responseMsg.SetErrorInfo(StatusCode.InvalidParameter,
                    "SunapiIris::StartIris: Couldn't extract iris direction. StartIris failed.");
            }

            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiIris::StartIris: Exit.");
        }

        /// <summary>
        /// Stops the iris logic
        /// </summary>
        public void StopIris()
        {
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiIris::StopIris: Enter.");

            // Does not stop a request already in flight; the running chain sees the cleared flag
            // at its next tick, clears the pending flag and stops.
            m_irisActive = false;

            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiIris::StopIris: Exit.");
        }

        /// <summary>
        /// Sets the camera to use Auto or Manual iris
        /// </summary>
        /// <param name="responseMsg">Response status</param>
        /// <param name="ptzSpecificCommand">Auto or Manual iris</param>
        /// <returns></returns>
        public IEnumerator<ITask> SetIrisMode(ResponseMsg responseMsg, PTZSpecificCommandCode ptzSpecificCommand)
        {
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiIris::SetIrisMode: Enter.");

            bool changeIris = false;

            // Only AutoIrisOn and AutoIrisOff are handled, and each one only if the matching mode
            // was found in the capabilities; any other code, or an unsupported mode, sends nothing
            // and only logs a warning.
            switch (ptzSpecificCommand)
            {
                case PTZSpecificCommandCode.AutoIrisOn:
                {
                    if (IsAutoIrisSupported)
                    {
                        m_irisMode = "Auto";
                        changeIris = true;
                    }

                    break;
                }
                case PTZSpecificCommandCode.AutoIrisOff:
                {
                    if (IsManualIrisSupported)
                    {
                        m_irisMode = "Manual";
                        changeIris = true;
                    }

                    break;
                }
            }

            // The request is built from the current state, so switching to Manual also sends the
            // stored position or IrisFno when stepping is supported.
            if (changeIris)
            {
                var internalResponseMsg = new SunapiHttpResponseMsg();
                yield return new SafeIterativeTask(
                    () => m_pageRetriever.GetWebPage(BuildIrisMsg(), responseMsg, internalResponseMsg));

                if (!responseMsg.IsOk())
                {
                    DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid,
                        "SunapiIris::SetIrisMode: PTZSpecificCommandCode " + ptzSpecificCommand +
                        " unit replied with error.");
                }
            }
            else
            {
                DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid,
                    "SunapiIris::SetIrisMode: PTZSpecificCommandCode " + ptzSpecificCommand + " is not supported.");
            }

            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid, "SunapiIris::SetIrisMode: Exit.");
        }

        /// <summary>
        /// Resets the lens, mode, index range, activity and support flags; it leaves
        /// m_irisPositions, the direction and the pending flag untouched.
        /// </summary>
        private void InitializeStateToDefault()
        {
            m_irisLens = "";
            m_irisMode = "";
            m_irisActive = false;
            m_irisIndex = 0;
            m_irisIndexMax = 0;
            m_irisIndexMin = 0;

            IsIrisSupported = false;
            IsAutoIrisSupported = false;
            IsManualIrisSupported = false;
        }

        /// <summary>
        /// Returns true only when the capability document lists at least one IrisFno entry; only
        /// then is the position list replaced, keeping document order so list indexes match the
        /// step index.
        /// </summary>
        private bool ProcessAvailableIrisFno(SunapiXmlExplorer imageXmlExplorer)
        {
            var processedSuccessfully = false;

            // get the available IrisFno
            var availableIrisFnoEntries = imageXmlExplorer.GetElements(
                @"./submenu[@name='camera']/action[@name='set']/" +
                @"parameter[@name='IrisFno']/dataType/enum/entry");

            if (availableIrisFnoEntries.Any())
            {
                processedSuccessfully = true;
                m_irisPositions.Clear();

                foreach (var availableIrisFnoEntry in availableIrisFnoEntries)
                {
                    string irisPositionValue;
                    availableIrisFnoEntry.GetAttributeValue(".", out irisPositionValue);
                    m_irisPositions.Add(irisPositionValue);
                }
            }

            return processedSuccessfully;
        }

        /// <summary>
        /// Parses each entry case-insensitively and sets a support flag for each Auto or Manual
        /// found; it returns false for a null list or when neither appears. The flags are only set
        /// here, never cleared.
        /// </summary>
        private bool ProcessIrisModes(List<SunapiXmlExplorer> list)
        {
            var modeSupported = false;

            if (list != null)
            {
                foreach (var entry in list)
                {
                    string irisModeValue;
                    entry.GetAttributeValue(".", out irisModeValue);
                    PtzIrisMode irisMode;
                    if (Enum.TryParse(irisModeValue, true, out irisMode))
                    {
                        switch (irisMode)
                        {
                            case PtzIrisMode.Manual:
                            {
                                IsManualIrisSupported = true;
                                modeSupported = true;
                                break;
                            }
                            case PtzIrisMode.Auto:
                            {
                                IsAutoIrisSupported = true;
                                modeSupported = true;
                                break;
                            }
                        }
                    }
                }
            }

            if (!modeSupported)
            {
                DebugTrace.Warning(m_unitInfo.DriverName, m_unitInfo.Guid,
                    "SunapiIris::ProcessIrisModes: Iris does not support Auto nor Manual. ");
            }

            return modeSupported;
        }

        private IEnumerator<ITask> IrisMoveCallback()
        {
            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid,
                "SunapiIris::IrisMoveCallback: Enter.");

            bool active;
            // Reading the flag and clearing the pending flag in one locked step ensures a
            // concurrent StartIris either sees the chain still pending or starts a fresh one.
            lock (m_irisLock)
            {
                active = m_irisActive;
                if (!active) m_irisChainPending = false;
            }
            if (!active) yield break;

            // When the index is already at its bound or the direction is unknown, no request is
            // sent and the chain stops itself.
            if (UpdateCurrentIrisIndex())
            {
                var before = DateTime.Now;
                var internalResponseMsg = new SunapiHttpResponseMsg();
                var responseMsg = new ResponseMsg();

                // send CGI request & process response
                yield return new SafeIterativeTask(
                    () => m_pageRetriever.GetWebPage(BuildIrisMsg(), responseMsg, internalResponseMsg));

                // The next tick is timed from before the request. For example, a request that took
                // 120 ms gives a 380 ms wait, and one that took 700 ms gives 0 ms. The timer is
                // armed before the status check, so a failed request does not end the chain.
                m_dispatcherQueue.EnqueueTimer(
                    TimeSpan.FromMilliseconds(Math.Max(0, IrisMovementPeriod -
                                                            (DateTime.Now - before).TotalMilliseconds)), m_irisPort);

                if (!responseMsg.IsOk())
                {
                    DebugTrace.Error(m_unitInfo.DriverName, m_unitInfo.Guid,
                        "SunapiIris::IrisMoveCallback: Iris move request did not succeed.");
                }
            }
            else
            {
                DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid,
                    "SunapiIris::IrisMoveCallback: Iris cannot move further, it will be stopped.");

                // StopIris is called while holding the lock, which works because the lock is
                // re-entrant for the same thread.
                lock (m_irisLock)
                {
                    StopIris();
                    m_irisChainPending = false;
                }
            }

            DebugTrace.Info(m_unitInfo.DriverName, m_unitInfo.Guid,
                "SunapiIris::IrisMoveCallback: Exit.");
        }

        /// <summary>
        /// A normal iris gets IrisMode plus IrisFno, and a P-iris gets IrisMode, PIrisMode and
        /// PIrisPosition, all sent as an image camera set request for this channel.
        /// </summary>
        private SunapiCgiRequestMsg BuildIrisMsg()
        {
            var paramList = m_irisLens == P_Iris_None ? GetIrisParamList() : GetPIrisParamList();

            return new SunapiCgiRequestMsg(m_unitInfo.ConnectParams, SunapiMsgCgi.Image,
                SunapiMsgSubmenu.Camera, SunapiMsgAction.Set, paramList);
        }

        private SunapiValuePairList GetPIrisParamList()
        {
            var paramList = new SunapiValuePairList
            {
                ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(
                    SunapiMsgParam.Channel, m_channelNumber),
                ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(
                    SunapiMsgParam.IrisMode, GetSunapiIrisMode()),
                ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(
                    SunapiMsgParam.PIrisMode, m_irisMode),
            };

            // The position is sent only in Manual mode and once stepping support was confirmed; in
            // Auto mode the camera controls the position.
            if (m_irisMode == "Manual" && IsIrisSupported)
            {
                paramList.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(
                    SunapiMsgParam.PIrisPosition, m_irisIndex));
            }

            return paramList;
        }

        private SunapiValuePairList GetIrisParamList()
        {
            var paramList = new SunapiValuePairList
            {
                ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(
                    SunapiMsgParam.Channel, m_channelNumber),
                ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(
                    SunapiMsgParam.IrisMode, GetSunapiIrisMode()),
            };

            if (m_irisMode == "Manual" && IsIrisSupported)
            {
                // Sends the IrisFno text at the current index instead of the index itself.
                paramList.Add(ParamValuePairBuilder<SunapiMsgParam, SunapiValuePair>.Build(
                    SunapiMsgParam.IrisFno, m_irisPositions[m_irisIndex]));
            }

            return paramList;
        }

        /// <summary>
        /// Moves the index one step toward the requested direction and returns false when the bound
        /// is reached. The mapping is reversed between lens kinds: for a normal iris "open" lowers
        /// the index into the IrisFno list, while for a P-iris "open" raises the position.
        /// </summary>
        private bool UpdateCurrentIrisIndex()
        {
            var success = false;

            // For example, a normal iris at index 1 with direction "open" goes to 0, and the next
            // "open" returns false because 0 is not above the minimum of 0.
            if (m_irisDirection == "open" && m_irisLens == P_Iris_None
                || m_irisDirection == "close" && m_irisLens != P_Iris_None)
            {
                if (m_irisIndex > m_irisIndexMin)
                {
                    m_irisIndex--;
                    success = true;
                }
            }
            else if (m_irisDirection == "close" && m_irisLens == P_Iris_None
                        || m_irisDirection == "open" && m_irisLens != P_Iris_None)
            {
                if (m_irisIndex < m_irisIndexMax)
                {
                    m_irisIndex++;
                    success = true;
                }
            }

            return success;
        }

        /// <summary>
        /// For a normal iris this gives the Auto or Manual mode; for a P-iris it gives the lens
        /// value read from the camera, and the mode goes into PIrisMode instead.
        /// </summary>
        private string GetSunapiIrisMode()
        {
            var irisMode = m_irisLens;

            if (m_irisLens == P_Iris_None)
            {
                irisMode = m_irisMode;
            }

            return irisMode;
        }
    }
}
