/*
 * Drives a networked video recorder over HTTP. Each public method builds a
 * BoschDivar700HttpRequestMsg of key/value pairs from the stored connection parameters, sends it,
 * and reports back through the shared ResponseMsg and BoschDivar700ClientMsg.Result. The methods
 * are CCR iterators, so callers run them as tasks and every network wait is a yield. LogonToUnit
 * must succeed first: it stores the session ID that almost every other command appends and checks
 * through ValidateSessionID, and Logout clears it again. The stream-start and timeline methods
 * bypass the page retriever and keep the HTTP response open, handing its body to the caller or to
 * the playback engine. Every reply is judged by CheckReturnCode, which treats a first returned
 * value of "1" as success.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using UnitDriverBase;
using UnitDriverBase.CCR;
using UnitDriverCommon;
using Microsoft.Ccr.Core;
using Cameras;

namespace BoschDivar700UnitDriver
{
    /// <summary>
    /// Holds one session with a single unit. m_sessionID and m_playbackHandle are read and written
    /// by the iterators without any locking, so their values are only as consistent as the order in
    /// which the caller runs these tasks.
    /// </summary>
    class BoschDivar700Client
    {
        /// <summary>
        /// Upper bound checked by BindIPEndpointCallback: calls with retryCount 0 to 5 get a local
        /// endpoint, and a call with 6 or more gets null.
        /// </summary>
        private const int BindingRetries = 5;
        /// <summary>
        /// Default count of video inputs queried when the caller supplies none. It also equals the
        /// width of the UInt32 bitmaps built in QueryCameraMap and QueryPtzMap, where input 32
        /// lands on bit 31, the highest bit.
        /// </summary>
        public const int MaxCamerasOnEncoder = 32;

        // Populated during construction of the driver instance.  Read-only after.
        private ConnectParams m_connectParams;

        // Session ID in HTTP messages.  Will be set after successfully logging in to the encoder
        // and reset after successfully logging out.
        private string m_sessionID;

        // Retriever of HTTP web pages that wraps http web request and post requests
        // using the connection info that we have to the unit.
        private BoschDivar700HttpPageRetriever m_retriever;

        /// <summary>
        /// Reference to the dispatcher queue to post receive tasks on.
        /// </summary>
        private DispatcherQueue m_dispatcherQueue;

        // Incremented by each playback request
        private byte m_playbackHandle = 0;

        // Reference to the live/playback query helper
        //
        private BoschDivar700PlaybackEngine m_playbackEngine;

        /// <summary>
        /// Must be assigned by the owner before QueryTimeLine runs, because that method registers
        /// its sequence list with this engine and starts timeline reading on it. The client never
        /// creates an engine itself.
        /// </summary>
        public BoschDivar700PlaybackEngine PlaybackEngine
        {
            get
            {
                return m_playbackEngine;
            }

            set
            {
                m_playbackEngine = value;
            }
        }

        #region Public client interface

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="connectParams">All connction parameters for client's connection to unit</param>
        /// <param name="dispatcherQueue">The dispatch queue that messages are recieved on</param>
        public BoschDivar700Client(ConnectParams connectParams, DispatcherQueue dispatcherQueue)
        {
            // Kept for the lifetime of the client; every request message below is built from these
            // same parameters.
            m_connectParams = connectParams;

            m_dispatcherQueue = dispatcherQueue;

            // One retriever serves all the plain request/reply commands; the streaming methods
            // create their own HttpWebRequest instead.
            m_retriever = new BoschDivar700HttpPageRetriever();

            // Set the connection limit to something higher than the default 2 connections/client, so we can have simultaneous
            // connections for the live-free playback streams.
            var servicePoint = ServicePointManager.FindServicePoint((new BoschDivar700HttpRequestMsg(m_connectParams)).Uri);
            // The limit is set on the service point for the unit's URI, so it is shared by every
            // request this process makes to that host. That includes the WebRequest.Create calls
            // in the stream and timeline methods, whose responses stay open and each hold a
            // connection.
            servicePoint.ConnectionLimit = 20;
            
        }

        /// <summary>
        /// Queries the unit for the model name
        /// </summary>
        /// <param name="responseMsg">Response message contaning result of query</param>
        /// <param name="clientMsg">Message containing clients parameters</param>
        /// <returns>Iterator over this function</returns>
        public IEnumerator<ITask> QueryModelName(ResponseMsg responseMsg, BoschDivar700ClientMsg clientMsg)
        {
            // Created before the request so that GetWebPage has a container to fill;
            // CheckReturnCode then reads its pair list.
            BoschDivar700HttpResponseMsg divarResponse = new BoschDivar700HttpResponseMsg();
            BoschDivar700HttpRequestMsg request = new BoschDivar700HttpRequestMsg(m_connectParams);

            // Build the params for request
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamCmd, "MR-MODEL-NUMBER"));

            // The iterator resumes only after the nested GetWebPage iterator ends, so
            // divarResponse is filled when CheckReturnCode runs. No session ID is sent or
            // required, so this command can run before LogonToUnit.
            yield return new SafeIterativeTask(() => m_retriever.GetWebPage(request, responseMsg, divarResponse));

            CheckReturnCode(responseMsg, divarResponse);

            if (responseMsg.IsOk())
            {
                // Index 0 is the return code already checked by CheckReturnCode, so index 1 is the
                // first real value in the reply, here the model number, returned as a string.
                clientMsg.Result = divarResponse.ParamValuePairList[1].Value;
            }
        }

        /// <summary>
        /// Logs in to the the BoschDivar700 unit
        /// </summary>
        /// <param name="responseMsg">Response message contaning result of query</param>
        /// <param name="clientMsg">Message containing clients parameters</param>
        /// <returns>Iterator over this function</returns>
        public IEnumerator<ITask> LogonToUnit(ResponseMsg responseMsg, BoschDivar700ClientMsg clientMsg)
        {
            BoschDivar700HttpResponseMsg divarResponse = new BoschDivar700HttpResponseMsg();
            BoschDivar700HttpRequestMsg request = new BoschDivar700HttpRequestMsg(m_connectParams);

            // Build the params for request
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamCmd, "MR-REMOTE-VALIDATE-LOGIN"));
            // The user name goes through EscapeString before being placed in the request, while
            // the password below is only passed through ScramblePassword, with no escaping step.
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamUserName, BoschDivar700MsgHelpers.EscapeString(m_connectParams.UserName)));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamPassword, ScramblePassword(m_connectParams.Password)));

            // The logon request carries no session ID; it is the call that obtains one.
            yield return new SafeIterativeTask(() => m_retriever.GetWebPage(request, responseMsg, divarResponse));

            CheckReturnCode(responseMsg, divarResponse);

            if (responseMsg.IsOk())
            {
                // ValidateLoginResponse returns null when the reply has no session ID or signals
                // failure. A failed logon therefore also clears any earlier session, and later
                // commands fail ValidateSessionID with Unauthorized.
                m_sessionID = ValidateLoginResponse(responseMsg, divarResponse);
            }
        }

        /// <summary>
        /// Logs out of the BoschDivar700 unit
        /// </summary>
        /// <param name="responseMsg">Response message contaning result of query</param>
        /// <param name="clientMsg">Message containing clients parameters</param>
        /// <returns>Iterator over this function</returns>
        public IEnumerator<ITask> Logout(ResponseMsg responseMsg, BoschDivar700ClientMsg clientMsg)
        {
            BoschDivar700HttpResponseMsg divarResponse = new BoschDivar700HttpResponseMsg();

            // Without a stored session there is nothing to log out of. ValidateSessionID has
            // already set Unauthorized on responseMsg.
            if (!ValidateSessionID(responseMsg))
            {
                yield break;
            }

            BoschDivar700HttpRequestMsg request = new BoschDivar700HttpRequestMsg(m_connectParams);

            // Build the params for request
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamCmd, "MS-REMOTE-LOGOUT"));
            // The session ID is sent so that the unit knows which session to end.
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamSessionId, m_sessionID));

            yield return new SafeIterativeTask(() => m_retriever.GetWebPage(request, responseMsg, divarResponse));

            CheckReturnCode(responseMsg, divarResponse);

            // Cleared whatever the unit answered. From this point every session-bound command
            // returns Unauthorized until LogonToUnit succeeds again.
            m_sessionID = null;
        }
        /// <summary>
        /// Queries the unit for the Mac address
        /// </summary>
        /// <param name="responseMsg">Response message contaning result of query</param>
        /// <param name="clientMsg">Message containing clients parameters</param>
        /// <returns>Iterator over this function</returns>
        public IEnumerator<ITask> QueryMacAddress(ResponseMsg responseMsg, BoschDivar700ClientMsg clientMsg)
        {
            BoschDivar700HttpResponseMsg divarResponse = new BoschDivar700HttpResponseMsg();

            // Same guard as every session-bound command: an empty session ends the iterator before
            // any request is built.
            if (!ValidateSessionID(responseMsg))
            {
                yield break;
            }

            BoschDivar700HttpRequestMsg request = new BoschDivar700HttpRequestMsg(m_connectParams);

            // Build the params for request
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamCmd, "MR-NETWORK-MAC"));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamSessionId, m_sessionID));

            yield return new SafeIterativeTask(() => m_retriever.GetWebPage(request, responseMsg, divarResponse));

            CheckReturnCode(responseMsg, divarResponse);

            if (responseMsg.IsOk())
            {
                // The MAC address is returned exactly as the unit formats it; no parsing or
                // normalising is done here.
                clientMsg.Result = divarResponse.ParamValuePairList[1].Value;
            }
        }

        /// <summary>
        /// Queries the current profile being used on the unit
        /// </summary>
        /// <param name="responseMsg">Response message contaning result of query</param>
        /// <param name="clientMsg">Message containing clients parameters</param>
        /// <returns>Iterator over this function</returns>
        public IEnumerator<ITask> QueryProfile(ResponseMsg responseMsg, BoschDivar700ClientMsg clientMsg)
        {
            BoschDivar700HttpResponseMsg divarResponse = new BoschDivar700HttpResponseMsg();

            if (!ValidateSessionID(responseMsg))
            {
                yield break;
            }

            BoschDivar700HttpRequestMsg request = new BoschDivar700HttpRequestMsg(m_connectParams);

            // Build the params for request
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamCmd, "MR-PROFILE"));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamSessionId, m_sessionID));

            yield return new SafeIterativeTask(() => m_retriever.GetWebPage(request, responseMsg, divarResponse));

            CheckReturnCode(responseMsg, divarResponse);

            if (responseMsg.IsOk())
            {
                // The profile value is passed through unchanged as a string.
                clientMsg.Result = divarResponse.ParamValuePairList[1].Value;
            }
        }

        /// <summary>
        /// Queries the unit for the currently connected cameras.  Response will contain coma seperated list of the connect states
        /// </summary>
        /// <param name="responseMsg">Response message contaning result of query</param>
        /// <param name="clientMsg">Message containing clients parameters</param>
        /// <returns>Iterator over this function</returns>
        public IEnumerator<ITask> QueryPALCameras(ResponseMsg responseMsg, BoschDivar700ClientMsg clientMsg)
        {
            BoschDivar700HttpResponseMsg divarResponse = new BoschDivar700HttpResponseMsg();

            if (!ValidateSessionID(responseMsg))
            {
                yield break;
            }

            BoschDivar700HttpRequestMsg request = new BoschDivar700HttpRequestMsg(m_connectParams);

            // Build the params for request
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamCmd, "MR-VIDEO-SYSTEM-INPUT-MODES"));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamSessionId, m_sessionID));

            yield return new SafeIterativeTask(() => m_retriever.GetWebPage(request, responseMsg, divarResponse));

            CheckReturnCode(responseMsg, divarResponse);

            if (responseMsg.IsOk())
            {
                // The reply value is passed back as one raw string. The method's summary describes
                // it as a comma-separated list, but the list is not split here.
                clientMsg.Result = divarResponse.ParamValuePairList[1].Value;
            }
        }

        /// <summary>
        /// Pushes the parameters stored in the client message to the unit
        /// </summary>
        /// <param name="responseMsg">Response message contaning result of query</param>
        /// <param name="clientMsg">Message containing clients parameters</param>
        /// <returns>Iterator over this function</returns>
        public IEnumerator<ITask> PushConfig(ResponseMsg responseMsg, BoschDivar700ClientMsg clientMsg)
        {
            BoschDivar700HttpResponseMsg divarResponse = new BoschDivar700HttpResponseMsg();

            if (!ValidateSessionID(responseMsg))
            {
                yield break;
            }

            BoschDivar700HttpRequestMsg request = new BoschDivar700HttpRequestMsg(m_connectParams);

            // Build the params for request
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamCmd, "CONFIG"));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamSessionId, m_sessionID));

            // A null Parameters array still sends a CONFIG request, carrying only the command and
            // session ID.
            if (clientMsg.Parameters != null)
            {
                for (int ii = 0; ii < clientMsg.Parameters.Length; ++ii)
                {
                    // Each string is added as given under the Unknown key, so the caller must
                    // supply entries already formatted for the unit. Nothing here validates or
                    // escapes them, and their order is kept.
                    request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.Unknown, clientMsg.Parameters[ii]));
                }
            }

            yield return new SafeIterativeTask(() => m_retriever.GetWebPage(request, responseMsg, divarResponse));

            CheckReturnCode(responseMsg, divarResponse);
        }

        /// <summary>
        /// Sends the PTZ Command to the unit
        /// </summary>
        /// <param name="responseMsg">Response message contaning result of query</param>
        /// <param name="clientMsg">Message containing clients parameters</param>
        /// <returns>Iterator over this function</returns>
        public IEnumerator<ITask> SendPTZCommand(ResponseMsg responseMsg, BoschDivar700ClientMsg clientMsg)
        {
            BoschDivar700HttpResponseMsg divarResponse = new BoschDivar700HttpResponseMsg();

            if (!ValidateSessionID(responseMsg))
            {
                yield break;
            }

            // Make sure we get 7 parameters
            int camera, panSpeed, tiltSpeed, zoomSpeed, focusSpeed, irisSpeed, functionCode;
            // The seven parameters are read in the order camera, pan, tilt, zoom, focus, iris,
            // function code, and entries past the seventh are ignored. A missing or non-integer
            // value rejects the whole command before any request is sent. For example
            // {"1","10","0","0","0","0","0"} sends camera 1 with pan speed 10 and all other fields
            // 0.
            if (clientMsg.Parameters == null || clientMsg.Parameters.Length < 7 ||
                !int.TryParse(clientMsg.Parameters[0], out camera) || !int.TryParse(clientMsg.Parameters[1], out panSpeed) ||
                !int.TryParse(clientMsg.Parameters[2], out tiltSpeed) || !int.TryParse(clientMsg.Parameters[3], out zoomSpeed) ||
                !int.TryParse(clientMsg.Parameters[4], out focusSpeed) || !int.TryParse(clientMsg.Parameters[5], out irisSpeed) ||
                !int.TryParse(clientMsg.Parameters[6], out functionCode))
            {
                // Unlike the session check, this path reports InvalidParameter, so a caller can
                // tell bad input apart from a missing logon.
                responseMsg.SetErrorInfo(StatusCode.InvalidParameter, "Insufficient parameters for ptz command request.");
                yield break;
            }

            BoschDivar700HttpRequestMsg request = new BoschDivar700HttpRequestMsg(m_connectParams);

            // Build the params for request
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamCmd, "VARSPEED-PTZ"));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamSessionId, m_sessionID));
            // The parsed integers are sent back as typed values, so a value such as " 5" that
            // int.TryParse accepts reaches the unit as 5.
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamCameraNumber, camera));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamPanSpeed, panSpeed));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamTiltSpeed, tiltSpeed));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamZoomSpeed, zoomSpeed));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamFocusSpeed, focusSpeed));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamIrisSpeed, irisSpeed));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamFunctionCode, functionCode));

            yield return new SafeIterativeTask(() => m_retriever.GetWebPage(request, responseMsg, divarResponse));

            CheckReturnCode(responseMsg, divarResponse);
        }

        /// <summary>
        /// Sends the PTZ Action Command to the unit
        /// </summary>
        /// <param name="responseMsg">Response message contaning result of query</param>
        /// <param name="clientMsg">Message containing clients parameters</param>
        /// <param name="ptzActionCommand">Command to send to unit</param>
        /// <param name="numberType">Camera number identifier required by unit command</param>
        /// <returns>Iterator over this function</returns>
        public IEnumerator<ITask> SendPTZActionCommand(ResponseMsg responseMsg, BoschDivar700ClientMsg clientMsg, string ptzActionCommand, EBoschDivar700MsgParam numberType)
        {
            BoschDivar700HttpResponseMsg divarResponse = new BoschDivar700HttpResponseMsg();

            if (!ValidateSessionID(responseMsg))
            {
                yield break;
            }

            // Make sure we get 2 parameters
            int camera, number;
            // Parameters[0] is the camera and Parameters[1] is a number whose request key is
            // chosen by numberType. This lets one method serve several action commands whose
            // number field has a different name.
            if (clientMsg.Parameters == null || clientMsg.Parameters.Length < 2 ||
                !int.TryParse(clientMsg.Parameters[0], out camera) || !int.TryParse(clientMsg.Parameters[1], out number))
            {
                responseMsg.SetErrorInfo(StatusCode.InvalidParameter, "Insufficient parameters for ptz action request.");
                yield break;
            }

            BoschDivar700HttpRequestMsg request = new BoschDivar700HttpRequestMsg(m_connectParams);

            // Build the params for request
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamCmd, ptzActionCommand));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamSessionId, m_sessionID));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamCameraNumber, camera));
            // numberType becomes the key of the second pair, for example a preset or pattern
            // field, depending on the caller.
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(numberType, number));

            yield return new SafeIterativeTask(() => m_retriever.GetWebPage(request, responseMsg, divarResponse));

            CheckReturnCode(responseMsg, divarResponse);
        }

        /// <summary>
        /// Cancels a job on the unit
        /// </summary>
        /// <param name="responseMsg">Response message contaning result of query</param>
        /// <param name="clientMsg">Message containing clients parameters</param>
        /// <returns>Iterator over this method</returns>
        public IEnumerator<ITask> CancelJob(ResponseMsg responseMsg, BoschDivar700ClientMsg clientMsg)
        {
            BoschDivar700HttpResponseMsg divarResponse = new BoschDivar700HttpResponseMsg();

            if (!ValidateSessionID(responseMsg))
            {
                yield break;
            }

            // Make sure we get 1 parameter
            int jobId;
            // A missing or non-integer job ID ends the iterator without setting any error, so
            // responseMsg keeps whatever status it already had.
            if (clientMsg.Parameters == null || clientMsg.Parameters.Length < 1 || !int.TryParse(clientMsg.Parameters[0], out jobId))
            {
                yield break;
            }

            BoschDivar700HttpRequestMsg request = new BoschDivar700HttpRequestMsg(m_connectParams);

            // Build the params for request
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamCmd, "MS-LIST-CANCEL"));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamSessionId, m_sessionID));
            // The job ID identifies an entry in the unit's job list, such as the one returned in
            // Result by StartLiveStream or StartPlaybackStream.
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamJobId, jobId));

            yield return new SafeIterativeTask(() => m_retriever.GetWebPage(request, responseMsg, divarResponse));
        }

        /// <summary>
        /// Modifies the configuration of a live/playback stream
        /// </summary>
        /// <param name="responseMsg">Response message contaning result of query</param>
        /// <param name="clientMsg">Message containing clients parameters</param>
        /// <returns>Iterator over this method</returns>
        public IEnumerator<ITask> ModifyStreamRequest(ResponseMsg responseMsg, BoschDivar700ClientMsg clientMsg)
        {
            BoschDivar700HttpResponseMsg divarResponse = new BoschDivar700HttpResponseMsg();

            if (!ValidateSessionID(responseMsg))
            {
                yield break;
            }

            // Make sure we get 2 parameters
            int jobId;
            uint map;
            // Parameters[0] is the job ID and Parameters[1] the input map. The map is parsed as
            // unsigned, so any 32-bit map, including one with bit 31 set, is accepted.
            if (clientMsg.Parameters == null || clientMsg.Parameters.Length < 2 ||
                !int.TryParse(clientMsg.Parameters[0], out jobId) || !uint.TryParse(clientMsg.Parameters[1], out map))
            {
                responseMsg.SetErrorInfo(StatusCode.InvalidParameter, "No jobId or stream map found for stream request.");
                yield break;
            }

            BoschDivar700HttpRequestMsg request = new BoschDivar700HttpRequestMsg(m_connectParams);

            // Build the params for request
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamCmd, "MS-LIVE-PARMS"));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamSessionId, m_sessionID));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamJobId, jobId));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamInputMap, map));
            // The keyframe map is always sent as "0"; only the input map is taken from the caller.
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamKeyframeMap, "0"));

            yield return new SafeIterativeTask(() => m_retriever.GetWebPage(request, responseMsg, divarResponse));

            CheckReturnCode(responseMsg, divarResponse);
        }

        /// <summary>
        /// Starts the udp-ts live stream on the unit
        /// </summary>
        /// <param name="responseMsg">Response message contaning result of query</param>
        /// <param name="clientMsg">Message containing clients parameters</param>
        /// <param name="divarResponse">HttpWebResponse container to return to calling iterator</param>
        /// <returns>Iterator over this method</returns>
        public IEnumerator<ITask> StartLiveStream(ResponseMsg responseMsg, BoschDivar700ClientMsg clientMsg,
            HttpWebResponseContainer divarResponse)
        {
            // This method and StartPlaybackStream share one flow: send the request, read the job
            // header from the open body, and leave the body open for video on success.
            if (!ValidateSessionID(responseMsg))
            {
                yield break;
            }

            // Build a request to the unit to start a live stream
            BoschDivar700HttpRequestMsg request = new BoschDivar700HttpRequestMsg(m_connectParams);

            // Input map and keyframe map start at "0"; ModifyStreamRequest later sends the real
            // map for the job created here.
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamCmd, "MS-LIVE-LIST"));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamSessionId, m_sessionID));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamInputMap, "0"));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamKeyframeMap, "0"));

            Stream videoStream = null;
            BoschDivar700HttpResponseMsg divarFormattedResponse = new BoschDivar700HttpResponseMsg();
            bool exceptionFlag = false;

            // Get a response to our post that's indicating the start of the feed
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(request.Uri);
            // The request is sent directly instead of through m_retriever because the response
            // body continues past the job header and must stay open. The response goes into the
            // caller's container, so the caller owns it from here. Arbiter.Choice runs exactly one
            // handler: the one for the response or the one for the exception.
            yield return Arbiter.Choice(
                ApmToCcrAdapters.GetResponse(webRequest),
                (wr) => divarResponse.response = (HttpWebResponse)wr,
                (e) => exceptionFlag = true
            );

            // Then, check the job status
            if (!exceptionFlag)
            {
                // Only reached when a response arrived, so divarResponse.response is set here.
                videoStream = divarResponse.response.GetResponseStream();
                // First block of validating the response is to check what the unit returned, it should be 1 success code followed
                // from a job id that it has added to its joblist
                const int jobResponseLength = 256;
                // A single Read fills at most 256 bytes and may return fewer. Only the first
                // bytesRead bytes are decoded, so the header is parsed from whatever that one read
                // delivered.
                byte[] jobResponseArr = new byte[jobResponseLength];
                int bytesRead = 0;
                yield return Arbiter.Choice(
                    ApmToCcrAdapters.Read(videoStream, jobResponseArr, 0, jobResponseLength),
                    readCount =>
                    {
                        bytesRead = readCount;
                    },
                    e => exceptionFlag = true
                );
                if (!exceptionFlag)
                {
                    var responseStringBuilder = new StringBuilder();
                    responseStringBuilder.Append(Encoding.ASCII.GetString(jobResponseArr, 0, bytesRead));
                    // Trim strips the line ending and surrounding white space before
                    // ParseResponseParameters splits the values.
                    divarFormattedResponse.ParamValuePairList = BoschDivar700MsgHelpers.ParseResponseParameters(responseStringBuilder.ToString().Trim());
                }
            }

            // On any failure both the stream and the response are closed, and the container's
            // response is set to null. The caller is never left holding a half-opened stream.
            if (exceptionFlag)
            {
                responseMsg.SetErrorInfo(StatusCode.UnknownError, "Failed to get a response for the query.");
                if (videoStream != null)
                {
                    videoStream.Close();
                }

                if (divarResponse != null && divarResponse.response != null)
                {
                    divarResponse.response.Close();
                    divarResponse.response = null;
                }

                yield break;
            }

            // On success the stream and response stay open, and the caller must close
            // divarResponse.response when finished with the video.
            CheckReturnCode(responseMsg, divarFormattedResponse);

            if (responseMsg.IsOk())
            {
                // Index 1 is the job ID the unit added to its job list. Later ModifyStreamRequest
                // and CancelJob calls identify the stream by this ID.
                clientMsg.Result = divarFormattedResponse.ParamValuePairList[1].Value;
            }
        }

        /// <summary>
        /// Starts the playback stream
        /// </summary>
        /// <param name="responseMsg">Response message contaning result of query</param>
        /// <param name="clientMsg">Message containing clients parameters</param>
        /// <param name="divarResponse">HttpWebResponse container to return to calling iterator</param>
        /// <returns>Iterator over this method</returns>
        public IEnumerator<ITask> StartPlaybackStream(ResponseMsg responseMsg, BoschDivar700ClientMsg clientMsg, HttpWebResponseContainer divarResponse)
        {
            if (!ValidateSessionID(responseMsg))
            {
                yield break;
            }

            // Build the request
            BoschDivar700HttpRequestMsg request = new BoschDivar700HttpRequestMsg(m_connectParams);

            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamCmd, "MS-PLAYBACK-LIST"));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamSessionId, m_sessionID));
            // Each playback request takes the next handle. m_playbackHandle is a byte, so in the
            // default unchecked context the increment after 255 wraps to 0 and handles start
            // repeating.
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamPlaybackHandle, ++m_playbackHandle));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamInputMap, "0"));
            // The playback job starts with fixed defaults: map "0", zero start time, Goto "0".
            // ModifyPlaybackRequest later supplies the real map, time and direction for the job ID
            // returned here.
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamStartTime, "00:00:00:000"));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamGoto, "0"));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamReverse, "0"));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamFlush, "0"));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamIframes, "0"));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamStop, "0"));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamAudio, "0"));

            Stream videoStream = null;
            BoschDivar700HttpResponseMsg divarFormattedResponse = new BoschDivar700HttpResponseMsg();
            bool exceptionFlag = false;

            // Sent directly for the same reason as in StartLiveStream: the body carries video
            // after the job header and must not be closed.
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(request.Uri);
            yield return Arbiter.Choice(
                ApmToCcrAdapters.GetResponse(webRequest),
                (wr) => divarResponse.response = (HttpWebResponse)wr,
                (e) => exceptionFlag = true
            );

            // Then, check the job status
            if (!exceptionFlag)
            {
                // Only reached when a response arrived, so divarResponse.response is set here.
                videoStream = divarResponse.response.GetResponseStream();
                // First block of validating the response is to check what the unit returned, it should be 1 success code followed
                // from a job id that it has added to its joblist
                const int jobResponseLength = 256;
                byte[] jobResponseArr = new byte[jobResponseLength];
                int bytesRead = 0;
                // As in StartLiveStream, a single read of up to 256 bytes supplies the job header.
                yield return Arbiter.Choice(
                    ApmToCcrAdapters.Read(videoStream, jobResponseArr, 0, jobResponseLength),
                    readCount =>
                    {
                        bytesRead = readCount;
                    },
                    e => exceptionFlag = true
                );
                if (!exceptionFlag)
                {
                    var responseStringBuilder = new StringBuilder();
                    responseStringBuilder.Append(Encoding.ASCII.GetString(jobResponseArr, 0, bytesRead));
                    divarFormattedResponse.ParamValuePairList = BoschDivar700MsgHelpers.ParseResponseParameters(responseStringBuilder.ToString().Trim());
                }
            }

            // Failure cleanup matches StartLiveStream: close the stream, close the response, and
            // null the container so the caller sees no response.
            if (exceptionFlag)
            {
                responseMsg.SetErrorInfo(StatusCode.UnknownError, "Failed to get a response for the query.");
                if (videoStream != null)
                {
                    videoStream.Close();
                }

                if (divarResponse != null && divarResponse.response != null)
                {
                    divarResponse.response.Close();
                    divarResponse.response = null;
                }

                yield break;
            }

            // On success the caller owns the still-open response through the container.
            CheckReturnCode(responseMsg, divarFormattedResponse);

            if (responseMsg.IsOk())
            {
                // Index 1 is the job ID of the new playback entry, later passed as Parameters[0]
                // to ModifyPlaybackRequest.
                clientMsg.Result = divarFormattedResponse.ParamValuePairList[1].Value;
            }
        }

        /// <summary>
        /// Modify the the playback stream
        /// </summary>
        /// <param name="responseMsg">Response message contaning result of query</param>
        /// <param name="clientMsg">Message containing clients parameters</param>
        /// <returns>Iterator over this method</returns>
        public IEnumerator<ITask> ModifyPlaybackRequest(ResponseMsg responseMsg, BoschDivar700ClientMsg clientMsg)
        {
            BoschDivar700HttpResponseMsg divarResponse = new BoschDivar700HttpResponseMsg();
            if (!ValidateSessionID(responseMsg))
            {
                yield break;
            }

            // Make sure we get 5 parameters
            int jobId;
            uint inputMap;
            // Only the first two parameters are parsed. Parameters[2] to [4] (start time, I-frames
            // flag, reverse flag) go to the unit as given, but the length check still requires all
            // five to exist.
            if (clientMsg.Parameters == null || clientMsg.Parameters.Length < 5 ||
                !int.TryParse(clientMsg.Parameters[0], out jobId) || !uint.TryParse(clientMsg.Parameters[1], out inputMap))
            {
                responseMsg.SetErrorInfo(StatusCode.InvalidParameter, "Insufficient parameters for playback stream request.");
                yield break;
            }

            string strStartTime = clientMsg.Parameters[2];
            string strAllowIframes = clientMsg.Parameters[3];
            string strReverse = clientMsg.Parameters[4];

            BoschDivar700HttpRequestMsg request = new BoschDivar700HttpRequestMsg(m_connectParams);

            // Build the params for request
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamCmd, "MS-PLAYBACK-PARMS"));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamSessionId, m_sessionID));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamJobId, jobId));
            // A modify request also takes a fresh handle, so every start and every modify advances
            // the same byte counter.
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamPlaybackHandle, ++m_playbackHandle));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamInputMap, inputMap));
            // Start time
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamStartTime, strStartTime));
            // Goto is "1" here, while StartPlaybackStream sends "0", so this is the request that
            // carries a start time to go to.
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamGoto, "1"));
            // Direction
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamReverse, strReverse));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamFlush, "0"));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamIframes, strAllowIframes));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamStop, "0"));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamAudio, "0"));

            yield return new SafeIterativeTask(() => m_retriever.GetWebPage(request, responseMsg, divarResponse));

            CheckReturnCode(responseMsg, divarResponse);
        }

        /// <summary>
        /// Queries the unit for content timeline in playback. Response will contain coma seperated list of the
        /// timeline states
        /// </summary>
        /// <param name="responseMsg">Response message contaning result of query</param>
        /// <param name="clientMsg">Message containing clients parameters</param>
        /// <returns>Iterator over this function</returns>
        public IEnumerator<ITask> QueryTimeLine(ResponseMsg responseMsg, BoschDivar700ClientMsg clientMsg)
        {
            // The session is checked here and again inside the private QueryVideoInterval, which
            // is harmless because both only read m_sessionID.
            if (!ValidateSessionID(responseMsg))
            {
                yield break;
            }

            DateTime intervalStartTime;
            DateTime intervalEndTime;
            DateTime requestStart;
            DateTime requestEnd;
            BoschDivar700HttpResponseMsg divarResponse = new BoschDivar700HttpResponseMsg();

            // Passing a BoschDivar700HttpResponseMsg selects the private QueryVideoInterval
            // overload. It fills divarResponse with the unit's recorded interval, start at index 1
            // and end at index 2.
            yield return new SafeIterativeTask(() => QueryVideoInterval(responseMsg, divarResponse));
            if (!responseMsg.IsOk())
            {
                yield break;
            }

            // Parsing uses the invariant culture. A value that cannot be parsed throws a
            // FormatException out of the iterator instead of setting responseMsg.
            intervalStartTime = DateTime.Parse(divarResponse.ParamValuePairList[1].Value, DateTimeFormatInfo.InvariantInfo);
            intervalEndTime = DateTime.Parse(divarResponse.ParamValuePairList[2].Value, DateTimeFormatInfo.InvariantInfo);
            // Client parameter layout: [0] start, [1] end, [2] input map, [3] session stamp, [4]
            // entity GUID, [5] unit GUID, [6] query context ID, [7] open-ended flag as "True" or
            // "False".
            requestStart = DateTime.Parse(clientMsg.Parameters[0], DateTimeFormatInfo.InvariantInfo);
            requestEnd = DateTime.Parse(clientMsg.Parameters[1], DateTimeFormatInfo.InvariantInfo);
            bool isOpenEnded = bool.Parse(clientMsg.Parameters[7]);

            // Adjust the query range according to the video interval
            if (intervalStartTime.CompareTo(requestStart) > 0)
            {
                // Start clamping: a request starting at 08:00 on a day whose recording starts at
                // 09:30 becomes 09:30. When open-ended it becomes midnight of that day instead, so
                // the range begins on a whole-day boundary to match the daily granularity.
                requestStart = isOpenEnded ? new DateTime(intervalStartTime.Year, intervalStartTime.Month, intervalStartTime.Day) : intervalStartTime;
            }
            if (intervalEndTime.CompareTo(requestEnd) < 0)
            {
                // The end is clamped down to the last recorded time. A request end earlier than
                // the interval end is kept as asked.
                requestEnd = intervalEndTime;
            }

            // Granularity is in seconds: 86400 (one entry per day) for open-ended queries,
            // otherwise one entry per second.
            int nTimelineGranularity = (isOpenEnded == true) ? 60 * 60 * 24 : 1;

            BoschDivar700HttpRequestMsg request = new BoschDivar700HttpRequestMsg(m_connectParams);
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamCmd, "MS-TIMELINE-LIST"));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamSessionId, m_sessionID));
            // Times are converted to UTC and written with the sortable "s" pattern,
            // yyyy-MM-ddTHH:mm:ss, which carries no zone suffix. The unit therefore receives UTC
            // values without a marker.
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamStartTime, requestStart.ToUniversalTime().ToString("s", DateTimeFormatInfo.InvariantInfo)));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamEndTime, requestEnd.ToUniversalTime().ToString("s", DateTimeFormatInfo.InvariantInfo)));
            // The input map is forwarded as the raw string from the caller, without parsing.
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamInputMap, clientMsg.Parameters[2]));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamGranularity, nTimelineGranularity));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamTimelineOperation, "0"));

            Stream sequenceStream = null;
            HttpWebResponse sequenceResponse = null;
            bool exceptionFlag = false;

            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(request.Uri);
            // Sent directly rather than through m_retriever so that the open body stream can be
            // passed on to the playback engine.
            yield return Arbiter.Choice(
                ApmToCcrAdapters.GetResponse(webRequest),
                (wr) => sequenceResponse = (HttpWebResponse)wr,
                (e) => exceptionFlag = true
            );

            // The stream is taken whenever a response exists, so it can be closed on any later
            // failure path.
            if (sequenceResponse != null)
            {
                sequenceStream = sequenceResponse.GetResponseStream();
            }
            // This flag is set only by the exception handler of the Choice above.
            if (exceptionFlag)
            {
                responseMsg.SetErrorInfo(StatusCode.UnknownError, "Failed to get the response for timeline query.");
                if (sequenceStream != null)
                {
                    sequenceStream.Close();
                }

                if (sequenceResponse != null)
                {
                    sequenceResponse.Close();
                    sequenceResponse = null;
                }

                yield break;
            }

            BoschDivar700HttpResponseMsg queryJobId = new BoschDivar700HttpResponseMsg();
            // ParseUnitReturnCode reads exactly the header line, up to its CR LF, leaving the
            // stream positioned at the timeline data that the engine reads next. It also applies
            // CheckReturnCode to responseMsg.
            yield return new SafeIterativeTask(() => ParseUnitReturnCode(responseMsg, sequenceStream, queryJobId));
            if (responseMsg.IsOk())
            {
                BoschDivar700SequenceList SequenceList = new BoschDivar700SequenceList();
                SequenceList.TimelineGranularity = nTimelineGranularity;
                // DataRemaining is four bytes per timeline slot. A 90-second range at granularity
                // 1 gives 4 × 90 = 360. An open-ended 36-hour range gives ceil(129600 / 86400) = 2
                // slots, so 8.
                SequenceList.DataRemaining = 4 * (int)Math.Ceiling((requestEnd - requestStart).TotalSeconds / nTimelineGranularity);
                SequenceList.SequenceNumber = 0;
                SequenceList.SequenceStream = sequenceStream;
                // Sequence results are reported through the callback interface, so
                // CallbackInterface must be set before this method runs.
                SequenceList.Callback = m_callbackInterface;
                SequenceList.SessionId = clientMsg.Parameters[3];
                SequenceList.EntityGuid = clientMsg.Parameters[4];
                SequenceList.UnitGuid = clientMsg.Parameters[5];
                SequenceList.QueryContextId = clientMsg.Parameters[6];
                SequenceList.CurrentTime = requestStart;
                SequenceList.OpenStartTime = DateTime.MinValue;
                // Index 1 of the header is the unit's job ID for this timeline query.
                SequenceList.JobId = queryJobId.ParamValuePairList[1].Value;

                // Registered under QueryContextId before reading begins, so the entry already
                // exists when the engine's first read completes.
                m_playbackEngine.LiveSequenceQueries.MergeSafe(SequenceList.QueryContextId, SequenceList);
                // On this path neither the stream nor the response is closed here; the sequence
                // list and engine keep using the stream.
                m_playbackEngine.BeginReadTimeline(SequenceList);
            }
            else
            {
                // On a failing return code the open stream and response are released here, because
                // nothing else holds them.
                if (sequenceStream != null)
                {
                    sequenceStream.Close();
                }

                if (sequenceResponse != null)
                {
                    sequenceResponse.Close();
                }
            }
        }

        /// <summary>
        /// Reboots the unit
        /// </summary>
        /// <param name="responseMsg">Response message created by the calling method.</param>
        /// <param name="clientMsg">Parameters for the live free client</param>
        /// <returns></returns>
        public IEnumerator<ITask> RebootUnit(ResponseMsg responseMsg, BoschDivar700ClientMsg clientMsg)
        {
            BoschDivar700HttpResponseMsg divarResponse = new BoschDivar700HttpResponseMsg();

            if (!ValidateSessionID(responseMsg))
            {
                yield break;
            }

            BoschDivar700HttpRequestMsg request = new BoschDivar700HttpRequestMsg(m_connectParams);

            // Build the params for request
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamCmd, "RESET-SYSTEM"));
            // Like every other session-bound command, the reset request must carry the session ID.
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamSessionId, m_sessionID));

            yield return new SafeIterativeTask(() => m_retriever.GetWebPage(request, responseMsg, divarResponse));

            // Only the reply is checked; nothing here waits for the unit to come back or clears
            // m_sessionID.
            CheckReturnCode(responseMsg, divarResponse);
        }

        /// <summary>
        /// Queries the total number of cameras configured for the unit.
        /// </summary>
        /// <param name="responseMsg">Response message created by the calling method.</param>
        /// <param name="clientMsg">Parameters for the live free client</param>
        /// <returns></returns>
        public IEnumerator<ITask> QueryTotalCameraNumber(ResponseMsg responseMsg, BoschDivar700ClientMsg clientMsg)
        {
            BoschDivar700HttpResponseMsg divarResponse = new BoschDivar700HttpResponseMsg();

            if (!ValidateSessionID(responseMsg))
            {
                yield break;
            }

            BoschDivar700HttpRequestMsg request = new BoschDivar700HttpRequestMsg(m_connectParams);

            // Build the params for request
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamCmd, "MR-REMOTE-NUM-CAMERAS"));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamSessionId, m_sessionID));

            yield return new SafeIterativeTask(() => m_retriever.GetWebPage(request, responseMsg, divarResponse));

            CheckReturnCode(responseMsg, divarResponse);

            if (responseMsg.IsOk())
            {
                // The count is returned as the unit's string, for example "16", without conversion
                // to a number.
                clientMsg.Result = divarResponse.ParamValuePairList[1].Value;
            }
        }

        /// <summary>
        /// Transforms camera number->connect status response into a bitmap (each bit corresponds to a camera number)
        /// </summary>
        /// <param name="responseMsg">Response message created by the calling method.</param>
        /// <param name="clientMsg">Parameters for the live free client</param>
        /// <returns> Bitmap of cameras as a string </returns>
        public IEnumerator<ITask> QueryCameraMap(ResponseMsg responseMsg, BoschDivar700ClientMsg clientMsg)
        {
            BoschDivar700HttpResponseMsg divarResponse = new BoschDivar700HttpResponseMsg();

            if (!ValidateSessionID(responseMsg))
            {
                yield break;
            }

            // An absent or non-integer count falls back to MaxCamerasOnEncoder. A count of zero or
            // less adds no query pairs and yields a map of 0.
            int totalCams;
            // If query parameters need to be specified at a later time
            if (clientMsg.Parameters == null || clientMsg.Parameters.Length < 1 ||
                !int.TryParse(clientMsg.Parameters[0], out totalCams))
            {
                totalCams = MaxCamerasOnEncoder;
            }

            BoschDivar700HttpRequestMsg request = new BoschDivar700HttpRequestMsg(m_connectParams);

            // Build the params for request
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamCmd, "CONFIG"));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamSessionId, m_sessionID));
            for (int ii = 0; ii < totalCams; ++ii)
            {
                // BuildValueless adds a key for input ii (counting from 0) with no value, asking
                // the unit to report that input's connected state.
                request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.BuildValueless(EBoschDivar700MsgParam.ParamVideoInputXIsConnected, ii));
            }

            yield return new SafeIterativeTask(() => m_retriever.GetWebPage(request, responseMsg, divarResponse));

            CheckReturnCode(responseMsg, divarResponse);

            if (responseMsg.IsOk())
            {
                UInt32 cameraMap = 0;
                // Sometimes we'll get a response that's less than the requested amount, so we'll set the total found
                // (anything higher than that would be used to generate false error messages)
                if (divarResponse.ParamValuePairList.Count < totalCams + 1)
                {
                    // Example: asking for 4 inputs but getting 3 pairs (return code plus 2 values)
                    // lowers totalCams to 2, so only the values actually returned are read.
                    totalCams = divarResponse.ParamValuePairList.Count - 1;
                }

                // Reply index ii maps to bit ii-1. For replies True, False, True, True for inputs
                // 1 to 4, bits 0, 2 and 3 are set: 1 + 4 + 8 = 13.
                for (int ii = 1; ii <= totalCams; ++ii)
                {
                    // Only the exact string "True" sets a bit; any other value, including "true",
                    // counts as not connected.
                    if (divarResponse.ParamValuePairList[ii].Value == "True")
                    {
                        cameraMap += (0x0001U << (ii - 1));
                    }
                }

                // The bitmap is returned as its decimal string, so the 13 from the example becomes
                // "13".
                clientMsg.Result = cameraMap.ToString();
            }
        }

        /// <summary>
        /// Transforms camera number->is controllable response into a bitmap (each bit corresponds to a camera number)
        /// </summary>
        /// <param name="responseMsg">Response message created by the calling method.</param>
        /// <param name="clientMsg">Parameters for the live free client</param>
        /// <returns> Bitmap of cameras as a string </returns>
        public IEnumerator<ITask> QueryPtzMap(ResponseMsg responseMsg, BoschDivar700ClientMsg clientMsg)
        {
            BoschDivar700HttpResponseMsg divarResponse = new BoschDivar700HttpResponseMsg();

            if (!ValidateSessionID(responseMsg))
            {
                yield break;
            }

            int totalCams;

            // If query parameters need to be specified at a later time
            if (clientMsg.Parameters == null || clientMsg.Parameters.Length < 1 ||
                !int.TryParse(clientMsg.Parameters[0], out totalCams))
            {
                // Same fallback as in QueryCameraMap: up to 32 inputs are asked for when no count
                // is given.
                totalCams = MaxCamerasOnEncoder;
            }

            BoschDivar700HttpRequestMsg request = new BoschDivar700HttpRequestMsg(m_connectParams);

            // Build the params for request            
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamCmd, "CONFIG"));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamSessionId, m_sessionID));
            for (int ii = 0; ii < totalCams; ++ii)
            {
                // Asks for each input's controllable state instead of its connected state; the
                // rest matches QueryCameraMap.
                request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.BuildValueless(EBoschDivar700MsgParam.ParamVideoInputXIsControllable, ii));
            }

            yield return new SafeIterativeTask(() => m_retriever.GetWebPage(request, responseMsg, divarResponse));

            CheckReturnCode(responseMsg, divarResponse);

            if (responseMsg.IsOk())
            {
                UInt32 cameraMap = 0;
                // Sometimes we'll get a response that's less than the requested amount, so we'll set the total found
                // (anything higher than that would be used to generate false error messages)
                if (divarResponse.ParamValuePairList.Count < totalCams + 1)
                {
                    // A shorter reply lowers the count so that the loop never indexes past the
                    // pairs actually returned.
                    totalCams = divarResponse.ParamValuePairList.Count - 1;
                }
                for (int ii = 1; ii <= totalCams; ++ii)
                {
                    if (divarResponse.ParamValuePairList[ii].Value == "True")
                    {
                        // Input ii sets bit ii-1, as in QueryCameraMap, so both maps share the
                        // same bit layout.
                        cameraMap += (0x0001U << (ii - 1));
                    }
                }

                clientMsg.Result = cameraMap.ToString();
            }
        }

        /// <summary>
        /// Queries for the current signal loss map from the unit
        /// </summary>
        /// <param name="responseMsg">Response message created by the calling method.</param>
        /// <param name="clientMsg">Parameters for the live free client</param>
        /// <returns> Bitmap of cameras as a string </returns>
        public IEnumerator<ITask> QuerySignalLostMap(ResponseMsg responseMsg, BoschDivar700ClientMsg clientMsg)
        {
            BoschDivar700HttpResponseMsg divarResponse = new BoschDivar700HttpResponseMsg();

            if (!ValidateSessionID(responseMsg))
            {
                yield break;
            }

            BoschDivar700HttpRequestMsg request = new BoschDivar700HttpRequestMsg(m_connectParams);

            // Build the params for request
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamCmd, "MR-VIDEOLOSS-STATUS"));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamSessionId, m_sessionID));

            yield return new SafeIterativeTask(() => m_retriever.GetWebPage(request, responseMsg, divarResponse));

            CheckReturnCode(responseMsg, divarResponse);

            if (responseMsg.IsOk())
            {
                // The signal-loss value is returned as the unit's raw string, unlike the camera
                // and PTZ maps, which are built into bitmaps here.
                clientMsg.Result = divarResponse.ParamValuePairList[1].Value;
            }
        }

        /// <summary>
        /// Queries for the video interval from the unit.
        /// </summary>
        /// <param name="responseMsg">Response message created by the calling method.</param>
        /// <param name="clientMsg">Parameters for the live free client</param>
        /// <returns> Iterator over function </returns>
        public IEnumerator<ITask> QueryVideoInterval(ResponseMsg responseMsg, BoschDivar700ClientMsg clientMsg)
        {
            BoschDivar700HttpResponseMsg divarResponse = new BoschDivar700HttpResponseMsg();

            // Calls the private overload, which sends the query and fills divarResponse; this
            // public method only turns the result into an event.
            yield return new SafeIterativeTask(() => QueryVideoInterval(responseMsg, divarResponse));
            if (!responseMsg.IsOk())
            {
                yield break;
            }

            // Index 1 is the start and index 2 the end of the recorded interval, parsed with the
            // invariant culture.
            DateTime start = DateTime.Parse(divarResponse.ParamValuePairList[1].Value, DateTimeFormatInfo.InvariantInfo);
            DateTime end = DateTime.Parse(divarResponse.ParamValuePairList[2].Value, DateTimeFormatInfo.InvariantInfo);

            // The event is keyed by the entity GUID in Parameters[4]; Guid.Parse throws on a
            // malformed string. The parameter layout is the same as in QueryTimeLine.
            OnEvent updateEvent = new OnEvent(EventType.PlaybackTimeBoundChange, Guid.Parse(clientMsg.Parameters[4]));
            updateEvent.Params.Add(new ParamValuePair(ParameterType.ConnectionToEntityStamp, clientMsg.Parameters[3]));
            updateEvent.Params.Add(new ParamValuePair(ParameterType.PlaybackScopedQueryIDStamp, clientMsg.Parameters[6]));
            updateEvent.Params.Add(new ParamValuePair(ParameterType.PlaybackConnIsReady, true));
            // Both bounds are converted with ConvertDateTimeToOmnicastPlaybackFormat before being
            // attached to the event.
            updateEvent.Params.Add(new ParamValuePair(ParameterType.PlaybackTimeBoundStart, 0, BoschDivar700MsgHelpers.ConvertDateTimeToOmnicastPlaybackFormat(start)));
            updateEvent.Params.Add(new ParamValuePair(ParameterType.PlaybackTimeBoundEnd, 0, BoschDivar700MsgHelpers.ConvertDateTimeToOmnicastPlaybackFormat(end)));

            // The event is sent for the unit GUID in Parameters[5] through m_callbackInterface,
            // which must already be set.
            m_callbackInterface.SendBackEvent(Guid.Parse(clientMsg.Parameters[5]), updateEvent);
        }

        #endregion

        /// <summary>
        /// Write-only outside the class; null until the owner assigns it. Both QueryTimeLine and
        /// the public QueryVideoInterval dereference it.
        /// </summary>
        private IUnitDriverCallbacks m_callbackInterface;
        public IUnitDriverCallbacks CallbackInterface
        {
            set { m_callbackInterface = value; }
        }

        #region Private client methods

        /// <summary>
        /// Reads the single header line that precedes a streamed body, parses it into
        /// divarResponse, and applies CheckReturnCode.
        /// </summary>
        private IEnumerator<IterativeTask> ParseUnitReturnCode(ResponseMsg responseMsg, Stream divarStream, BoschDivar700HttpResponseMsg divarResponse)
        {
            StringBuilder jobResponseStringBuilder = new StringBuilder();
            bool endCharFlag = false;
            int c = 0;
            // Bytes are read one at a time so that nothing past the header line is consumed; the
            // rest of the stream stays for the next reader.
            do {
                // ReadByte is a blocking call, so this loop waits synchronously on the network
                // inside the task.
                c = divarStream.ReadByte();
                // End of stream stops the loop with whatever has been read so far, which is then
                // parsed as the header.
                if (c == -1)
                {
                    break;
                }
                // Each byte becomes one char, so the header is read as single-byte text.
                jobResponseStringBuilder.Append((char)c);
                // The flag latches: once a CR has been seen, the next LF ends the loop. An LF
                // before any CR does not end it. For "A\r\n" the loop stops after the LF.
                if (c == 13) // '\r'
                {
                    endCharFlag = true;
                }
            } while (!(c == 10 && endCharFlag));

            // Trim removes the CR LF collected above before the values are split.
            divarResponse.ParamValuePairList = BoschDivar700MsgHelpers.ParseResponseParameters(jobResponseStringBuilder.ToString().Trim());

            CheckReturnCode(responseMsg, divarResponse);

            // The yield break only makes this an iterator; all reading happens synchronously when
            // the task first runs.
            yield break;
        }

        /// <summary>
        /// Validates the response from the ValidateLogin call for success
        /// </summary>
        /// <returns>sessionid on success</returns>
        private string ValidateLoginResponse(ResponseMsg responseMsg, BoschDivar700HttpResponseMsg divarResponse)
        {
            // ValidateLogin will return a success code as the first parameter, and as the second it will return the sessionID.
            if (divarResponse.ParamValuePairList.Count < 3 || divarResponse.ParamValuePairList[1].Value != "0")
            {
                // The login reply must hold at least three pairs, with "0" at index 1. Otherwise
                // the status becomes Unauthorized and no session is stored.
                responseMsg.ResponseParams.StatusCode = StatusCode.Unauthorized;
                return null;
            }

            // CheckReturnCode has already required index 0 to be "1", so reaching here means both
            // markers matched and index 2 is the session ID.
            return divarResponse.ParamValuePairList[2].Value;
        }

        /// <summary>
        /// Checks the divar response and updates the response message if need be
        /// </summary>
        /// <param name="responseMsg"></param>
        /// <param name="divarResponse"></param>
        private void CheckReturnCode(ResponseMsg responseMsg, BoschDivar700HttpResponseMsg divarResponse)
        {
            // If the return code isn't found, or the value of the return code is anything but success, set the response
            // code to indicate an error occurred.
            if (divarResponse.ParamValuePairList != null)
            {
                // A null or empty pair list leaves responseMsg unchanged, so only a present return
                // code other than "1" is treated as an error.
                if (divarResponse.ParamValuePairList.Count > 0)
                {
                    // The value is compared as the exact string "1"; any other code, including "
                    // 1", counts as failure.
                    if (divarResponse.ParamValuePairList[0].Value != "1")
                    {
                        // The unit's second value is used as the error text passed to SetErrorInfo
                        // with UnknownError.
                        responseMsg.SetErrorInfo(StatusCode.UnknownError, divarResponse.ParamValuePairList[1].Value.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Scrambles the password with the key to retrieve the password that the unit interperets
        /// </summary>
        /// <param name="password">The password "as typed"</param>
        /// <returns>The scrambled password</returns>
        private string ScramblePassword(string password)
        {
            // The output has the same length as the input, one char per char.
            StringBuilder encryptPasswordSB = new StringBuilder(password.Length);
            foreach (char ch in password)
            {
                int encryptedCharVal = 0;
                // Each char code is XORed with 90. For 'a' (97) the result is 59, which is ';'.
                // Applying the same XOR again gives back the original character.
                encryptedCharVal = (int)ch ^ 90;

                // Because the XOR only touches the low seven bits, chars above 127 keep their high
                // bits and stay outside the ASCII range.
                encryptPasswordSB.Append((char)encryptedCharVal);
            }

            return encryptPasswordSB.ToString();
        }

        /// <summary>
        /// Validates whether we've recieved a valid session id at the time of a call
        /// </summary>
        /// <param name="responseMsg">The response msg object containing return status information</param>
        /// <returns>true if we've recieved a session. false if otherwise.</returns>
        private bool ValidateSessionID(ResponseMsg responseMsg)
        {
            // A null session and an empty one are both rejected, so a session can never be
            // recorded as empty text.
            if (string.IsNullOrEmpty(m_sessionID))
            {
                // Only the status code is set, with no error text; callers see a bare
                // Unauthorized.
                responseMsg.ResponseParams.StatusCode = StatusCode.Unauthorized;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Callback after invoking Connect on a socket.
        /// This function is resposible for binding a source port number for the socket, for the 
        /// HTTP request. We want to bind a port because the unit only supports 2 simultaneous live streams per port,
        /// and enough clients on the same port number will cause issues with lower port number clients.
        /// </summary>
        /// <param name="servicePoint">The service point for the connection</param>
        /// <param name="endPoint">The remote endpoint</param>
        /// <param name="retryCount">The number of retries</param>
        /// <returns>The endpoint to the local socket</returns>
        private IPEndPoint BindIPEndpointCallback(ServicePoint servicePoint, IPEndPoint endPoint, int retryCount)
        {
            IPEndPoint localEndpoint;
            // After more than BindingRetries attempts, null is returned instead of a new endpoint.
            if (retryCount > BindingRetries)
            {
                localEndpoint = null;
            }
            else
            {
                // The local endpoint always uses the archiver's IPv4 address with port 0, which
                // lets the operating system pick a free local port for each attempt.
                // IPAddress.Parse throws on a malformed address.
                localEndpoint = new IPEndPoint(IPAddress.Parse(m_connectParams.ArchiverIPv4), 0);
            }

            return localEndpoint;
        }

        /// <summary>
        /// Queries for the video interval from the unit.
        /// </summary>
        /// <param name="responseMsg">Response message created by the calling method.</param>
        /// <param name="divarResponse">Response from the unit holding the video interval</param>
        /// <returns> Iterator over function </returns>
        private IEnumerator<ITask> QueryVideoInterval(ResponseMsg responseMsg, BoschDivar700HttpResponseMsg divarResponse)
        {
            // A null container ends the iterator quietly. Unlike a missing session, it sets no
            // status on responseMsg.
            if (!ValidateSessionID(responseMsg) || divarResponse == null)
            {
                yield break;
            }

            BoschDivar700HttpRequestMsg request = new BoschDivar700HttpRequestMsg(m_connectParams);
            // Only the command and session ID are sent; the interval covers all recorded video, so
            // no range is passed.
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamCmd, "MR-REMOTE-VIDEO-INTERVAL"));
            request.ParamValuePairList.Add(ParamValuePairBuilder<EBoschDivar700MsgParam, BoschDivar700MsgParamValuePair>.Build(EBoschDivar700MsgParam.ParamSessionId, m_sessionID));

            yield return new SafeIterativeTask(() => m_retriever.GetWebPage(request, responseMsg, divarResponse));

            // After this check, callers read the interval start and end from indices 1 and 2 of
            // divarResponse.
            CheckReturnCode(responseMsg, divarResponse);
        }
        #endregion
    }
}
