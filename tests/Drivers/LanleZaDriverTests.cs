using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using PacketForwarder;
using Xunit;

namespace Tests.Drivers
{
    /// <summary>
    /// Driver 006 (LanleZa, the Zalsanix/Digipryn video server) with 007 (SyteVan). Every job of
    /// 006 goes through the native Prynvision.dll on a WinForms/WindowsBase message pump, neither
    /// of which runs here, so no job runs from the driver host; they were followed through the
    /// code. What runs here is the managed end of the live-video job: a picture the SDK hands to
    /// SyteVan.OnReceiveData goes to the archiver as RTP through the channel's UDP forwarder.
    /// </summary>
    public class LanleZaDriverTests
    {
        [Fact]
        public unsafe void A_live_picture_reaches_the_archiver_as_rtp_on_its_channel_only()
        {
            var scan = Enumerable.Range(0, 3000).Select(i => (byte)(i * 7 % 255)).ToArray();
            var jpeg = BuildJpeg(32, 16, scan);
            using (var archiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            using (var syteVan = new SyteVan.SyteVan())
            {
                archiver.Client.ReceiveTimeout = 5000;
                var forwarder = new Forwarder("127.0.0.1", ((IPEndPoint)archiver.Client.LocalEndPoint).Port, ConnectionType.Udp);
                syteVan.SetVideoForwarder(0, forwarder);
                Assert.True(forwarder.Connect());
                fixed (byte* pData = jpeg)
                {
                    // Channel 1 has no forwarder: its picture is dropped.
                    syteVan.OnReceiveData(pData, (uint)jpeg.Length, 1);
                    syteVan.OnReceiveData(pData, (uint)jpeg.Length, 0);
                }

                var frame = new List<byte[]>();
                IPEndPoint from = null;
                do
                {
                    frame.Add(archiver.Receive(ref from));
                } while ((frame.Last()[1] & 0x80) == 0);
                forwarder.Close();

                Assert.True(frame.Count > 2);
                Assert.All(frame, p => Assert.Equal(2, p[0] >> 6));
                Assert.All(frame, p => Assert.Equal(26, p[1] & 0x7F));
                Assert.Equal(0, frame[0][13] << 16 | frame[0][14] << 8 | frame[0][15]);
                Assert.Equal(0, archiver.Available);
            }
        }

        private static byte[] BuildJpeg(int width, int height, byte[] scan)
        {
            var jpeg = new List<byte> { 0xFF, 0xD8, 0xFF, 0xDB, 0, 132, 0x00 };
            jpeg.AddRange(Enumerable.Range(1, 64).Select(i => (byte)i));
            jpeg.Add(0x01);
            jpeg.AddRange(Enumerable.Range(1, 64).Select(i => (byte)(100 + i)));
            jpeg.AddRange(new byte[] { 0xFF, 0xC0, 0, 17, 8, (byte)(height >> 8), (byte)height, (byte)(width >> 8), (byte)width, 3, 1, 0x22, 0, 2, 0x11, 1, 3, 0x11, 1 });
            jpeg.AddRange(new byte[] { 0xFF, 0xDA, 0, 12, 3, 1, 0x00, 2, 0x11, 3, 0x11, 0, 0x3F, 0 });
            jpeg.AddRange(scan);
            jpeg.AddRange(new byte[] { 0xFF, 0xD9 });
            return jpeg.ToArray();
        }
    }
}
