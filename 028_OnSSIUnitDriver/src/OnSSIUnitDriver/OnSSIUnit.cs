/*
 * Represents one OnSSI camera as a unit of the driver. It talks to the server through its own
 * client, built from the camera's binding and session token, so it works within the session the
 * driver logged in with instead of logging in itself. Pings go back to the driver through
 * IOnSSICameraPinger. GetStreamUri subscribes the camera's channel and returns its video URL, and
 * StopStream unsubscribes only after such a subscribe has succeeded.
 */
using Cameras.Common.Parameters;
using Microsoft.Ccr.Core;
using OnSSIUnitDriver.Communication;
using OnSSIUnitDriver.OnSSIServiceReference;
using System;
using System.Collections.Generic;
using UnitDriverBase;
using UnitDriverCommon;

namespace OnSSIUnitDriver
{
    public class OnSSIUnit : AbstractUnit
    {
        private bool m_isDisposed;
        private OnSSICamera Camera { get; set; }
        private IOnSSICameraPinger CameraPinger { get; set; }
        private OnSSIClientAsync Client { get; set; }

        /// <summary>
        /// Set by a successful GetStreamUri and cleared by StopStream; it decides whether
        /// StopStream sends an unsubscribe.
        /// </summary>
        private bool Subscribed { get; set; }

        public OnSSIUnit(ConnectParams connectParams, IUnitDriverCallbacks driver, DispatcherQueue dispatcherQueue, OnSSICamera camera, IOnSSICameraPinger pinger) 
            : base(connectParams, driver, dispatcherQueue)
        {
            Camera = camera;
            CameraPinger = pinger;

            Client = new OnSSIClientAsync(Camera.ServiceBinding, new Uri(connectParams.ServiceUri));
            // Copies the driver's session token, so this client acts within the server's existing
            // login.
            Client.SessionToken = camera.SessionToken;
            Subscribed = false;
        }

        /// <summary>
        /// Disposes only this unit's own client, not the client held by the driver's server object.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!m_isDisposed)
            {
                if (disposing && Client != null)
                {
                    Client.Dispose();
                }

                // Indicate that the instance has been disposed.
                m_isDisposed = true;
            }

            base.Dispose(disposing);
        }

        public override IEnumerator<ITask> GetCapabilities(ResponseMsg responseMsg)
        {
            var capsConfig = CapsBuilder.Configuration;

            // NAME is set only when the camera name is not empty; otherwise the configured
            // capabilities are built unchanged.
            if (! String.IsNullOrEmpty(Camera.Name))
            {
                capsConfig.Capabilities.UpdateOrAdd(ParameterType.NAME, Camera.Name);
            }

            Caps = CapsBuilder.BuildEntityCaps(UnitGuid);

            yield break;
        }

        public override IEnumerator<ITask> DoSendCommand_Ping(ResponseMsg responseMsg, Command sendCommandParams)
        {
            bool pingSucceeded = false;

            // The driver refreshes the camera list and checks the camera again, so a camera no
            // longer listed on its server fails the ping.
            yield return new SafeIterativeTask(() => CameraPinger.Ping(responseMsg, Camera, success => pingSucceeded = success));

            if (pingSucceeded)
            {
                responseMsg.ResponseParams.StatusCode = StatusCode.OK;
            }
            else
            {
                responseMsg.SetErrorInfo(StatusCode.UnrecognizedUnit, "The unit was not present in the Device Description File");
            }
        }

        public override IEnumerator<ITask> DoSendCommand_GetStreamUri(ResponseMsg responseMsg, Command sendCommandParams)
        {
            var entityCaps = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);
            // The cast requires this command's response parameters to be an OnCommand.
            var onCommand = (OnCommand)responseMsg.ResponseParams;

            if (entityCaps != null && entityCaps.Type == EntityType.Camera)
            {
                var geturiresponse = new ParamValuePairResponse();
                geturiresponse.ParamEnum = ParameterType.STREAM_URI;

                var request = new ChannelRequest
                {
                    ChannelName = Camera.ChannelName,
                    SessionToken = Camera.SessionToken
                };

                SubscribeChannelResponse response = null;

                DebugTrace.Warning(COnSSIUnitDriver.UnitDriverName, UnitGuid, "Try Subscribe - ",m_connectParams.ArchiverIPv4, ":",m_connectParams.ControlPort.ToString(), " - ChannelName: ", Camera.ChannelName, " - SessionID: ", (Client != null)? Client.SessionToken:"");

                yield return Client.SubscribeChannel(responseMsg, request, resp => response = resp);

                // Success needs a response with a non-empty VideoUrl, which is returned as the
                // STREAM_URI parameter.
                if (response != null && !String.IsNullOrEmpty(response.VideoUrl))
                {
                    geturiresponse.Value = response.VideoUrl;
                    onCommand.Params.Add(geturiresponse);
                    onCommand.StatusCode = StatusCode.OK;

                    Subscribed = true;

                    DebugTrace.Warning(COnSSIUnitDriver.UnitDriverName, UnitGuid, "Subscribe Succeeded - ", m_connectParams.ArchiverIPv4, ":", m_connectParams.ControlPort.ToString(), " - ChannelName: ", Camera.ChannelName, " - RTSP URI: ", response.VideoUrl, " - SessionID: ", (Client != null) ? Client.SessionToken : "");
                }
                else
                {
                    // The logged reason is the exception message if there is one, else the
                    // server's response text, else the status details.
                    onCommand.StatusCode = StatusCode.UnrecognizedUnit;
                    DebugTrace.Error(COnSSIUnitDriver.UnitDriverName, UnitGuid, "!!!!Subscribe Failed - ", m_connectParams.ArchiverIPv4, ":", m_connectParams.ControlPort.ToString(), " - ChannelName: ", Camera.ChannelName, " - SessionID: ", (Client != null) ? Client.SessionToken : "", " - Reason: ", (responseMsg.Exception != null) ? responseMsg.Exception.Message : ((response != null) ? response.Response : responseMsg.ResponseParams.StatusDetails));
                }
            }
            else
            {
                onCommand.StatusCode = StatusCode.EntityNotFound;
            }
        }

        public override IEnumerator<ITask> DoSendCommand_StartStream(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // Nothing is sent to the server here; the channel is subscribed by GetStreamUri.
            yield break;
        }

        public override IEnumerator<ITask> DoSendCommand_StopStream(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // Without an earlier successful subscribe, nothing is sent and the response is left as
            // it came.
            if (Subscribed)
            {
                var entityCaps = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);

                if (entityCaps != null && entityCaps.Type == EntityType.Camera)
                {
                    var request = new ChannelRequest
                    {
                        ChannelName = Camera.ChannelName,
                        SessionToken = Camera.SessionToken
                    };

                    DebugTrace.Warning(COnSSIUnitDriver.UnitDriverName, UnitGuid, "Unsubscribe - ", m_connectParams.ArchiverIPv4, ":", m_connectParams.ControlPort.ToString(), " - ChannelName: ", Camera.ChannelName, " - SessionID: ", (Client != null) ? Client.SessionToken : "");

                    yield return Client.UnsubscribeChannel(responseMsg, request);

                    // The status is reset to OK and the flag is cleared whatever the unsubscribe
                    // returned.
                    responseMsg.ResetToOkStatus();
                    Subscribed = false;
                }
            }
        }

        public override IEnumerator<ITask> DoSetConfig(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            // Nothing is applied, and responseMsg is left untouched.
            yield break;
        }
    }
}
