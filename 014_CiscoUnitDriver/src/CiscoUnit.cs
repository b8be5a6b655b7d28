/*
 * Represents one connected Cisco device and serves its commands over HTTP through CiscoHelpers,
 * using its own page retriever. Ping repeats the driver's login, device-info and logout sequence
 * and checks that the reported MAC still matches the unit's GUID. GetStreamUri logs in once, keeps
 * the session ID in m_currentStreamingSessionId and embeds it in an RTSP URL. StopStream logs that
 * session out and clears the field, so the next GetStreamUri logs in again. StartStream sends
 * nothing.
 */
using Microsoft.Ccr.Core;
using System;
using System.Collections.Generic;
using UnitDriverBase;
using UnitDriversInterfaces;
using UnitDriverCommon;
using CiscoUnitDriver.HttpPageRetriever;
using System.Collections;

namespace CiscoUnitDriver
{
    public class CiscoUnit : AbstractUnit
    {
        private CiscoHttpPageRetriever m_retriever;

        /// <summary>
        /// Empty means no streaming session is open. GetStreamUri sets it and StopStream resets it,
        /// and every GetStreamUri call made while it is set reuses the same session.
        /// </summary>
        private string m_currentStreamingSessionId;

        public CiscoUnit(ConnectParams connectParams, IUnitDriverCallbacks driver, DispatcherQueue dispatcherQueue)
            : base(connectParams, driver, dispatcherQueue)
        {
            m_retriever = new CiscoHttpPageRetriever();
            this.m_currentStreamingSessionId = string.Empty;
            m_isAuthSchemeHardcoded = true;
        }

        public override IEnumerator<ITask> DoSendCommand_Ping(ResponseMsg responseMsg, Command sendCommandParams)
        {
            CiscoHttpResponseMsg ciscoInternalResponseMsg = new CiscoHttpResponseMsg();
            // The login is the same as in Connect, but no auth-scheme upgrade follows it.
            yield return new SafeIterativeTask(() => CiscoHelpers.SendMsgWithPrameterList(responseMsg, m_connectParams, m_retriever, CiscoRequestType.System, ciscoInternalResponseMsg,
                (list) =>
                {
                    list.Add(ParamValuePairBuilder<CiscoMsgParam, CiscoMsgParamValuePair>.Build(CiscoMsgParam.Action, CiscoHelpers.LoginActionValue));
                    list.Add(ParamValuePairBuilder<CiscoMsgParam, CiscoMsgParamValuePair>.Build(CiscoMsgParam.UserName, m_connectParams.UserName));
                    list.Add(ParamValuePairBuilder<CiscoMsgParam, CiscoMsgParamValuePair>.Build(CiscoMsgParam.Password, m_connectParams.Password));
                }));

            // A failed login ends the ping with the error already in responseMsg. A successful
            // login without a session ID ends it as OK, with no MAC check.
            if (responseMsg.IsOk())
            {
                CiscoMsgParamValuePair sessionIDPair = ciscoInternalResponseMsg.ParamValuePairList.Find(CiscoMsgParam.SessionID);
                if (sessionIDPair != null && !string.IsNullOrEmpty(sessionIDPair.Value))
                {
                    string sessionID = sessionIDPair.Value;

                    // Replaced so that the MAC lookup below reads the device-info reply and not
                    // the login reply.
                    ciscoInternalResponseMsg = new CiscoHttpResponseMsg();
                    yield return new SafeIterativeTask(() => CiscoHelpers.SendMsgWithPrameterList(responseMsg, m_connectParams, m_retriever, CiscoRequestType.DeviceBasicInfo, ciscoInternalResponseMsg,
                        (list) =>
                        {
                            list.Add(ParamValuePairBuilder<CiscoMsgParam, CiscoMsgParamValuePair>.Build(CiscoMsgParam.SessionID, sessionID));
                            list.Add(ParamValuePairBuilder<CiscoMsgParam, CiscoMsgParamValuePair>.Build(CiscoMsgParam.Action, CiscoHelpers.GetActionValue));
                        }));

                    // The logout status goes into a separate ResponseMsg and so never reaches the
                    // ping result.
                    yield return new SafeIterativeTask(() =>
                        CiscoHelpers.SendMsgWithPrameterList(new ResponseMsg(), m_connectParams, m_retriever, CiscoRequestType.System, null,
                        (list) =>
                        {
                            list.Add(ParamValuePairBuilder<CiscoMsgParam, CiscoMsgParamValuePair>.Build(CiscoMsgParam.SessionID, sessionID));
                            list.Add(ParamValuePairBuilder<CiscoMsgParam, CiscoMsgParamValuePair>.Build(CiscoMsgParam.Action, CiscoHelpers.LogoutActionValue));
                        }));

                    try
                    {
                        if (responseMsg.IsOk() && null != ciscoInternalResponseMsg)
                        {
                            // If the MAC pair is missing, this line throws and the catch reports
                            // DriverInternalError.
                            Guid generatedMacGuid = CommonGuidHelpers.GenerateGuidFromMacAddr(ciscoInternalResponseMsg.ParamValuePairList.Find(CiscoMsgParam.MacAddress).Value);
                            // The ping fails with InvalidParameter when the device at this address
                            // reports a MAC whose derived GUID differs from Caps.Guid.
                            if (Caps.Guid != generatedMacGuid)
                            {
                                responseMsg.SetErrorInfo(StatusCode.InvalidParameter, string.Format("Expecting guid {0}, but received {1}", Caps.Guid, generatedMacGuid));
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        responseMsg.SetErrorInfo(StatusCode.DriverInternalError, e.Message);
                    }
                }
            }
        }

        public override IEnumerator<ITask> DoSendCommand_GetStreamUri(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // The entity GUID must match a sub-entity in Caps; otherwise the method returns
            // without touching onCommand.
            var entityCaps = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);
            var onCommand = (OnCommand)responseMsg.ResponseParams;
            if (entityCaps != null)
            {
                ParamValuePairResponse geturiresponse = new ParamValuePairResponse()
                {
                    ParamEnum = ParameterType.OnSendCommand_GetURI_URI
                };
                // Logs in only when no session is cached. The login result goes into responseMsg,
                // but onCommand's status is decided below from the session ID alone.
                if (this.m_currentStreamingSessionId == string.Empty)
                {
                    CiscoHttpResponseMsg ciscoInternalResponseMsg = new CiscoHttpResponseMsg();
                    yield return new SafeIterativeTask(() => CiscoHelpers.SendMsgWithPrameterList(responseMsg, m_connectParams, m_retriever, CiscoRequestType.System, ciscoInternalResponseMsg,
                        (list) =>
                        {
                            list.Add(ParamValuePairBuilder<CiscoMsgParam, CiscoMsgParamValuePair>.Build(CiscoMsgParam.Action, CiscoHelpers.LoginActionValue));
                            list.Add(ParamValuePairBuilder<CiscoMsgParam, CiscoMsgParamValuePair>.Build(CiscoMsgParam.UserName, m_connectParams.UserName));
                            list.Add(ParamValuePairBuilder<CiscoMsgParam, CiscoMsgParamValuePair>.Build(CiscoMsgParam.Password, m_connectParams.Password));
                        }));
                    if (responseMsg.IsOk())
                    {
                        var sessionIDPair = ciscoInternalResponseMsg.ParamValuePairList.Find(CiscoMsgParam.SessionID);
                        if (sessionIDPair != null && !string.IsNullOrEmpty(sessionIDPair.Value))
                        {
                            this.m_currentStreamingSessionId = sessionIDPair.Value;
                        }
                    }
                }
                if (this.m_currentStreamingSessionId != string.Empty)
                {
                    // The URL points at RTSP port 554 on the unit's IPv4 address and carries the
                    // cached session ID, channel 1 and action=getRTSPStream.
                    geturiresponse.Value = string.Format("rtsp://{0}:554/StreamingSetting?version=1.0&sessionID={1}&action=getRTSPStream&ChannelID=1&ChannelName=Channel1", m_connectParams.IPv4, this.m_currentStreamingSessionId);
                    onCommand.Params.Add(geturiresponse);
                    onCommand.StatusCode = StatusCode.OK;
                }
                else
                {
                    // Reached when the login failed or returned no session ID; no URI is added.
                    onCommand.StatusCode = StatusCode.DriverInternalError;
                }
            }
        }

        public override IEnumerator<ITask> DoSendCommand_StartStream(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // Nothing is sent, and responseMsg is left as it is.
            yield break;
        }

        public override IEnumerator<ITask> DoSendCommand_StopStream(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // With no cached session there is nothing to log out, and responseMsg is left
            // untouched.
            if (this.m_currentStreamingSessionId != String.Empty)
            {
                yield return new SafeIterativeTask(() => CiscoHelpers.SendMsgWithPrameterList(responseMsg, m_connectParams, m_retriever, CiscoRequestType.System, null,
                    (list) =>
                    {
                        list.Add(ParamValuePairBuilder<CiscoMsgParam, CiscoMsgParamValuePair>.Build(CiscoMsgParam.Action, CiscoHelpers.LogoutActionValue));
                        list.Add(ParamValuePairBuilder<CiscoMsgParam, CiscoMsgParamValuePair>.Build(CiscoMsgParam.SessionID, this.m_currentStreamingSessionId));
                    }));
                // Cleared after the logout whatever its result, so even a failed logout makes the
                // next GetStreamUri log in again.
                this.m_currentStreamingSessionId = string.Empty;
            }
        }
    }
}
