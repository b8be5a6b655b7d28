using System;
using System.Collections.Generic;
using Microsoft.Ccr.Core;
using PacketForwarder;
using UnitDriverBase;
using UnitDriverBase.CCR;
using UnitDriverBase.DataReceivers;
using UnitDriverCommon;
using System.Net;
using System.Runtime.InteropServices;

namespace SanyoUnitDriver
{
    /// <summary>
    /// Class that encapsulates all the information for the Sanyo Network Station unit.
    /// </summary>
    internal class SanyoUnit : AbstractUnit
    {
        /// <summary>
        /// Mixed with the MAC to derive the unit GUID; changing it changes the identity of every
        /// unit this driver has seen.
        /// </summary>
        const uint DRIVER_GUID_DISAMBIGUATOR = 61;

        Cookie m_cookie;
        Streamer m_jpegStreamer;
        SanyoHttpPageRetriever m_httpPageRetriever;

        /// <summary>
        /// Creates a SanyoUnit object.
        /// </summary>
        /// <param name="connectParams">The connection parameters of the unit</param>
        /// <param name="driverCallbacks">Methods from the driver to be used by the unit's methods</param>
        /// <param name="dispatcherQueue">The CCR dispatcher queue</param>
        /// <param name="cookie">The session cookie of the unit</param>
        public SanyoUnit(ConnectParams connectParams, IUnitDriverCallbacks driverCallbacks,
            DispatcherQueue dispatcherQueue, Cookie cookie)
            : base(connectParams, driverCallbacks, dispatcherQueue)
        {
            m_cookie = cookie;
            m_jpegStreamer = null;
            m_httpPageRetriever = new SanyoHttpPageRetriever();
        }

        public override IEnumerator<ITask> DoSendCommand_Ping(ResponseMsg responseMsg, UnitDriverCommon.Command sendCommandParams)
        {
            GuidWrapper guid = new GuidWrapper();
            // Stabilize the driver GUID by getting the MAC
            yield return new SafeIterativeTask(() => m_httpPageRetriever.GetMacAddress(responseMsg, m_connectParams, m_cookie, DRIVER_GUID_DISAMBIGUATOR, guid));
            // A GUID that differs from Caps, including Empty when the MAC read failed, is treated
            // as an expired session: fetch a fresh cookie and read the MAC again.
            if (Caps.Guid != guid.Guid)
            {
                // The cookie is refilled in place, so a running poller holding it sends the new
                // session too.
                yield return new SafeIterativeTask(() => m_httpPageRetriever.GetCookie(responseMsg, m_connectParams, m_cookie));
                KeepCurrentSessionTransactionAlive(responseMsg);
                if (responseMsg.IsOk())
                {
                    // Reset so a failed second read cannot leave the first read's GUID behind.
                    guid.Guid = System.Guid.Empty;
                    yield return new SafeIterativeTask(() => m_httpPageRetriever.GetMacAddress(responseMsg, m_connectParams, m_cookie, DRIVER_GUID_DISAMBIGUATOR, guid));
                }
            }
        }

        public override IEnumerator<ITask> DoSetConfig(ResponseMsg responseMsg, SetConfigParams setConfigParams)
        {
            // Update the streamer's config parameters
            if (m_jpegStreamer != null)
            {
                m_jpegStreamer.SetConfig(setConfigParams.Params);
            }
            // Base handling still runs whether or not a streamer exists.
            return base.DoSetConfig(responseMsg, setConfigParams);
        }

        public override IEnumerator<ITask> DoSendCommand_StartStream(ResponseMsg responseMsg, UnitDriverCommon.Command sendCommandParams)
        {
            EntityCaps streamCaps = Caps.GetSubEntityCapsFromGuid(sendCommandParams.EntityGuid);
            if (streamCaps == null)
            {
                responseMsg.SetErrorInfo(StatusCode.EntityNotFound,
                    "The requested stream does not exist.");
                yield break;
            }

            // Because the camera only supports a JPEG stream, we are not
            // really checking that the stream is a JPEG.
            EntityType streamType = streamCaps.Type;
            switch (streamType)
            {
                case EntityType.VideoStream:
                    {
                        // If the client did not specify the delivery protocol, send an error back
                        UnitDriverCommon.ParamValuePair inputParam;
                        // inputParam is reused for each lookup, so every value check must follow
                        // its own TryGetValue.
                        if (!sendCommandParams.Params.TryGetValue(UnitDriverCommon.ParameterType.StreamProtocol, out inputParam))
                        {
                            responseMsg.SetErrorInfo(UnitDriverCommon.StatusCode.InvalidParameter,
                                "No delivery protocol was found for the stream request.");
                            break;
                        }

                        // If the delivery protocol is not UDP unicast, send an error back
                        if (inputParam.Value != "unicast_udp")
                        {
                            responseMsg.SetErrorInfo(UnitDriverCommon.StatusCode.InvalidParameter,
                                "No implemented delivery protocol was found for the stream request.");
                            break;
                        }

                        // If the client did not specify a destination port, send an error back
                        if (!sendCommandParams.Params.TryGetValue(UnitDriverCommon.ParameterType.StreamDestPort, out inputParam))
                        {
                            responseMsg.SetErrorInfo(UnitDriverCommon.StatusCode.InvalidParameter,
                                "No port destination was found for the stream request.");
                            break;
                        }

                        // If we cannot parse the destination port, send an error back
                        int destinationPort;
                        // Only checks that the port parses; its range is not checked here.
                        if (!int.TryParse(inputParam.Value, out destinationPort))
                        {
                            responseMsg.SetErrorInfo(UnitDriverCommon.StatusCode.InvalidParameter,
                                "No port destination was found for the stream request.");
                            break;
                        }

                        Forwarder forwarder = new Forwarder(
                            m_connectParams.ArchiverIPv4, destinationPort, ConnectionType.Udp);

                        if ((forwarder != null) && (streamCaps.InternalParams.Contains(UnitDriverCommon.ParameterType.StreamURI)))
                        {
                            // A fresh cookie is fetched before polling because the poller sends
                            // m_cookie with each picture request. Any failure is recorded in
                            // responseMsg, but streaming still goes ahead.
                            yield return new SafeIterativeTask(() => m_httpPageRetriever.GetCookie(responseMsg, m_connectParams, m_cookie));

                            String streamUri = streamCaps.InternalParams[
                                UnitDriverCommon.ParameterType.StreamURI].Value;

                            // Create the dependencies for the JPEG live stream
                            JPEGPoller dataReceiver = new JPEGPoller(
                                m_connectParams,
                                streamUri,
                                m_dispatcherQueue,
                                m_cookie);

                            IPacketizer packetizer = new JPEGPacketizer.JPEGPacketizer();

                            // A streamer left by an earlier start is stopped and disposed
                            // before it is replaced.
                            yield return new SafeIterativeTask(() => DoSendCommand_StopStream(responseMsg, sendCommandParams));
                            m_jpegStreamer = new Streamer(forwarder, dataReceiver, packetizer);

                            // Configure the streamer
                            if (m_jpegStreamer.SetConfig(sendCommandParams.Params))
                            {
                                // Start the streaming
                                if (!m_jpegStreamer.StartStreaming())
                                {
                                    responseMsg.SetErrorInfo(UnitDriverCommon.StatusCode.UnknownError,
                                        "An error occurred while starting the stream.");
                                }
                            }
                            else
                            {
                                responseMsg.SetErrorInfo(UnitDriverCommon.StatusCode.InvalidParameter,
                                    "The stream configuration was refused.");
                            }
                        }
                        else
                        {
                            responseMsg.SetErrorInfo(UnitDriverCommon.StatusCode.InvalidParameter,
                                "No HTTP stream URI provided.");
                        }
                    }

                    break;
                default:
                    break;
            }
        }

        public override IEnumerator<ITask> DoSendCommand_StopStream(ResponseMsg responseMsg, UnitDriverCommon.Command sendCommandParams)
        {
            // If we have a streamer, stop and dispose it
            if (m_jpegStreamer != null)
            {
                m_jpegStreamer.StopStreaming();
                // Setting to null afterwards makes a repeated stop a no-op.
                m_jpegStreamer.Dispose();
                m_jpegStreamer = null;
            }

            yield break;
        }

        public override System.Collections.Generic.IEnumerator<Microsoft.Ccr.Core.ITask> GetCapabilities(UnitDriverBase.ResponseMsg responseMsg)
        {
            // Capabilities are not queried from the camera; this always reports success.
            responseMsg.ResponseParams.StatusCode = StatusCode.OK;
            yield break;
        }
    }
}
