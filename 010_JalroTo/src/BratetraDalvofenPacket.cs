/*
 * Plain data carriers for the driver: a packet tagged with a camera id, per-camera UDP receive
 * state with shared flags and a CCR port, a receive endpoint record, serial line settings, and a
 * mutable boolean wrapper.
 */
using System.Net;
using System.Net.Sockets;
using Cameras.Common.Parameters;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using UnitDriverCommon;

namespace JalroTo
{
    class BratetraDALVOFENPacket
    {
        public int CameraId { get; set; }
        public byte[] Buffer { get; set; }
    }

    class UdpState
    {
        public int CameraId { get; set; }
        public IPEndPoint EndPoint { get; set; }
        public UdpClient Client { get; set; }
        public RefBoolean Pinged { get; set; }
        public RefBoolean Closed { get; set; }
        public Port<BratetraDALVOFENPacket> CcrPort { get; set; }
    }

    class VtInfo
    {
        public int CameraId { get; set; }
        public IPAddress VtAddr { get; set; }
        public int VtPort { get; set; }
        public UdpClient RxUdpClient { get; set; }
    }

    public class BratetraSerialConfig
    {
        public BratetraSerialConfig(int baudrate, int databits, int stopBits)
        {
            this.Baudrate = baudrate;
            this.DataBits = databits;
            this.StopBits = stopBits;
        }

        public int DataBits { get; set; }
        public int StopBits { get; set; }
        public int Baudrate { get; set; }
    }

    /// <summary>
    /// Wraps a bool in a reference type so several UdpState holders can share one flag. Volatile
    /// makes a write on one thread visible to readers on others, and the flag starts true.
    /// </summary>
    class RefBoolean
    {
        public volatile bool Value = true;
    }
}
