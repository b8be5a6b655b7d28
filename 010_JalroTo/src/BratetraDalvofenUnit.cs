/*
 * Driver unit for models that are not C-20e or C-23e. Ping fetches an HTTP page through the shared
 * page retriever. GetStreamUri builds an RTSP address from the stream entity's capabilities.
 * Serial data goes out as a raw UDP datagram on the unit's own socket. Start and stop stream only
 * report success. The socket is shared by all sends and is released in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using UnitDriverCommon;

namespace JalroTo
{
	class BratetraDalvofenUnit : AbstractUnit
	{

		/// <summary>
		/// One unbound socket reused for every serial-data send of this unit. Dispose is the only
		/// place that closes it.
		/// </summary>
		private readonly UdpClient m_udpClient = new UdpClient();

		private bool m_isDisposed;

		public BratetraDalvofenUnit(ConnectParams connectParams, IUnitDriverCallbacks driver, DispatcherQueue dispatcherQueue)
            : base(connectParams, driver, dispatcherQueue)
        {

        }

        protected override void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls close the socket once, while base.Dispose
            // still runs on every call.
            if (!m_isDisposed)
            {
                // Only the disposing path touches managed objects; a finalizer-driven call skips
                // the close.
                if (disposing)
                {
                    m_udpClient?.Close();
                }
                m_isDisposed = true;
            }

            base.Dispose(disposing);

        }

        public override IEnumerator<ITask> DoSendCommand_Ping(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // Declared outside the try because C# forbids yield return inside a try block that has
            // a catch clause. The objects are built in the try and then used after it.
            HttpPageRetriever retriever = null;
            RequestMsg httpRequestMsg = null;
            
            try
            {
                retriever = new BratetraDalvofenHttpPageRetriever();
                httpRequestMsg =
                    new SimpleHttpRequestMsg(m_connectParams,
                        m_Caps.InternalParams[ParameterType.MxIpPingCmd].Value);
            }
            catch (Exception e)
            {
                // Any exception while building the request becomes a UnitError carrying its
                // message, and the ping ends without sending.
                responseMsg.SetErrorInfo(UnitDriverCommon.StatusCode.UnitError, e.Message);
                yield break;
            }

            //Use Siqura mxIP method to ping (this method is still used for mpeg-4 unit)
            yield return new SafeIterativeTask(
                () => retriever?.GetWebPage(httpRequestMsg, responseMsg)
            );
        }

        public override IEnumerator<ITask> DoSendCommand_GetStreamUri(ResponseMsg responseMsg,
            Command sendCommandParams)
        {
            var vtUriParam = new ParamValuePairResponse() { ParamEnum = ParameterType.RtspMainStreamUri };

            //Find stream for command entity
            var streamCaps = this.Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);

            //Create Rtsp url from Stream caps
            if (streamCaps != null)
            {
                // Default RTSP port. It is replaced only when the stream entity has a
                // SoftwareRtspPort parameter whose value parses as an int.
                int rtspPort = 554;
                var rtspPortParam = streamCaps.InternalParams.Contains(ParameterType.SoftwareRtspPort)
                    ? streamCaps.InternalParams[ParameterType.SoftwareRtspPort]
                    : null;
                rtspPortParam?.TryGetIntValue(ref rtspPort);

                string format = streamCaps.InternalParams.Contains(ParameterType.RtspUriFormat)
                    ? streamCaps.InternalParams[ParameterType.RtspUriFormat].Value
                    : "rtsp://{0}:{1}/video/input{2}/encoder{3}/transmitter1";
                vtUriParam.Value = String.Format(format, m_connectParams.IPv4, rtspPort,
                    streamCaps.ParentCaps.Number, streamCaps.Number);
            }
            else
            {
                // "B" formats the GUID in braces, matching how the entity is identified elsewhere.
                vtUriParam.Error = String.Format("Could not find entity of guid {0} to receive this command.",
                    sendCommandParams.EntityGuid.ToString("B"));
            }

            // The direct cast throws if ResponseParams is another type. When ResponseParams or its
            // Params list is null, the URI or error value is not added.
            if (((OnCommand) responseMsg.ResponseParams)?.Params != null)
            {
                ((OnCommand) responseMsg.ResponseParams).Params.Add(vtUriParam);
            }

            yield break;
        }

        public override IEnumerator<ITask> DoSendCommand_SerialData(ResponseMsg responseMsg, Command sendCommandParams)
        {
            Console.WriteLine(@"Received {0} of serial data to send: {1:X}", sendCommandParams.hexData.Length, sendCommandParams.hexData);
            // Default UDP send port, overridden by the target entity's SoftwareMxIpSendPort
            // parameter when present and parsable.
            var port = 52010;
            var cmdEntityCaps = this.Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);
            if (cmdEntityCaps != null && cmdEntityCaps.InternalParams.Contains(ParameterType.SoftwareMxIpSendPort))
            {
                cmdEntityCaps.InternalParams[ParameterType.SoftwareMxIpSendPort].TryGetIntValue(ref port);
            }
            // The send starts with no callback. The iterator ends without waiting for the send or
            // checking it, and responseMsg is not updated here.
            m_udpClient.BeginSend(sendCommandParams.hexData, sendCommandParams.hexData.Length, new IPEndPoint(m_connectParams.IPv4Obj, port), null, null);

            yield break;
        }


        public override IEnumerator<ITask> DoSendCommand_StartStream(ResponseMsg responseMsg, Command sendCommandParams)
        {
            // Stream start and stop send nothing to the device; they only report OK.
            responseMsg.ResponseParams.StatusCode = UnitDriverCommon.StatusCode.OK;
            yield break;
        }

        public override IEnumerator<ITask> DoSendCommand_StopStream(ResponseMsg responseMsg, Command sendCommandParams)
        {
            responseMsg.ResponseParams.StatusCode = UnitDriverCommon.StatusCode.OK;
            yield break;
        }
    }
}
