/*
 * Drives the live-video control channel of a unit. StartDevice asks the unit to stream to a given
 * UDP address and port and keeps the parsed reply, and IsVideoConnected combines that reply with
 * the base connection state. GetBitmapHeader fetches the stream parameters, turns their XML bitmap
 * description into a BITMAPINFOHEADER and passes it to a callback. StopDevice closes the control
 * connection. Every command goes through the base class's ProtocolClient, and the outcome is
 * reported in a ResponseMsg.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using System.Xml;

namespace GarvoNo.Sdk.Live
{
    internal sealed class LiveVideoController : ControllerBase
    {
        /// <summary>
        /// Set only by a StartDevice call whose reply was OK, and null until then.
        /// </summary>
        private StartDeviceResponse m_connectionResponse;

        private GetParamResponse m_getParamResponse;

        private IPAddress m_receptionAddress;

        private int m_udpReceptionPort;

        public bool IsVideoConnected
        {
            get
            {
                // Stays false until StartDevice has received an OK reply, even when the control
                // connection is up.
                if (m_connectionResponse == null)
                {
                    return false;
                }

                if (!m_connectionResponse.IsOk)
                {
                    return false;
                }

                return IsConnected;
            }
        }

        public LiveVideoController(string name, int controlPort, DispatcherQueue dispatcherQueue)
            : base(name, controlPort, dispatcherQueue)
        {
            
        }

        public IEnumerator<ITask> GetBitmapHeader(ResponseCallback responseCallback, ResponseMsg responseMsg)
        { 
            string getParamsResults = null;
            yield return new SafeIterativeTask(
                    () => ProtocolClient.SendReceiveCommand(Protocol.GetParamsCommand, s => getParamsResults = s,
                        responseMsg));

            // Starts zeroed, so the callback receives an empty header in three cases: the reply is
            // not OK, it carries no bitmap info, or parsing fails.
            BITMAPINFOHEADER res = new BITMAPINFOHEADER(); 
            if (responseMsg.IsOk())
            {
                try
                {
                    m_getParamResponse = new GetParamResponse(getParamsResults);
                    var bmpInfo = m_getParamResponse.BitmapHeaderInfo;
                    if (bmpInfo != null)
                    {
                        res = GetBitmapInfoHeader(bmpInfo);
                    }
                }
                catch (Exception)
                {
                    // Any parse failure, including a missing tag or non-numeric text, falls back
                    // to a zeroed header instead of propagating.
                    res = new BITMAPINFOHEADER();
                }
            }

            responseCallback(res);
        }

        public IEnumerator<ITask> StartDevice(IPAddress destination, int udpPort, ResponseMsg responseMsg)
        {
            m_receptionAddress = destination;
            m_udpReceptionPort = udpPort;

            string connectionResult = null;
            yield return new SafeIterativeTask(
                    () =>
                        ProtocolClient.SendReceiveCommand(Protocol.GetAddUdpClient(m_receptionAddress, m_udpReceptionPort),
                            s => connectionResult = s, responseMsg));

            // When the reply is not OK, m_connectionResponse keeps whatever an earlier call
            // stored.
            if (responseMsg.IsOk())
            {
                m_connectionResponse = new StartDeviceResponse(connectionResult);
            }
        }

        /// <summary>
        /// Closes the control connection held by ProtocolClient.
        /// </summary>
        public void  StopDevice()
        {
            ProtocolClient.Disconnect();
        }

        private BITMAPINFOHEADER GetBitmapInfoHeader(XmlDocument bmpInfo)
        {
            BITMAPINFOHEADER res = new BITMAPINFOHEADER();
            // biBitCount and biPlanes are 16-bit fields, so their parsed values are cast to short.
            res.biBitCount   = (short)GetIntValue(bmpInfo, "biBitCount");
            res.biClrImportant = GetIntValue(bmpInfo, "biClrImportant");
            res.biClrUsed     = GetIntValue(bmpInfo, "biClrUsed");
            res.biCompression = GetIntValue(bmpInfo, "biCompression");
            res.biHeight      = GetIntValue(bmpInfo, "biHeight");
            res.biPlanes      = (short)GetIntValue(bmpInfo, "biPlanes");
            res.biSize        = GetIntValue(bmpInfo, "biSize");
            res.biSizeImage   = GetIntValue(bmpInfo, "biSizeImage");
            res.biWidth       = GetIntValue(bmpInfo, "biWidth");
            res.biXPelsPerMeter = GetIntValue(bmpInfo, "biXPelsPerMeter");
            res.biYPelsPerMeter = GetIntValue(bmpInfo, "biYPelsPerMeter");
            return res;
        }

        private int GetIntValue(XmlDocument doc, string tagName)
        {
            // Reads the first element with the tag name. When the tag is absent, the list indexer
            // returns null and the property access throws; int.Parse throws on non-numeric text.
            // GetBitmapHeader catches both.
            return doc.GetElementsByTagName(tagName)[0].InnerText.IntValue();
        }

        public delegate void ResponseCallback(BITMAPINFOHEADER bitMapInfoHeader);
    }
}
