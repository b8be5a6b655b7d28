/*
 * Runs two drivers' stream paths end to end over loopback and checks the RTP that reaches a UDP
 * socket standing in for the archiver. In the first, an HttpListener serves a hand-built JPEG, and
 * a Streamer polls it at 5 fps, packetizes it as RFC 2435 and forwards it. In the second, an
 * MPEG-TS H.264 program (PAT, PMT, PES) is built by hand and fed to MpegTsDepacketizer.
 * ReceiveFrame collects one frame's packets up to the marker bit, and the assertions read RTP and
 * payload headers at fixed byte offsets. The private helpers build every input byte by byte
 * following those formats.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Ccr.Core;
using MPEGTSDepacketizer;
using PacketForwarder;
using UnitDriverBase;
using UnitDriverBase.DataReceivers;
using UnitDriverCommon;
using Xunit;

namespace Tests.DriverKit
{
    /// <summary>
    /// The stream kit as the drivers use it: a JPEG camera's snapshots polled, packetized and
    /// forwarded as RTP (017's live path), and an encoder's MPEG-TS taken apart into RTP video
    /// (004's and 010's path).
    /// </summary>
    public class StreamKitTests
    {
        [Fact]
        public void Polled_jpeg_reaches_the_archiver_as_rfc2435_rtp()
        {
            // i * 7 % 255 never exceeds 254, so the scan holds no 0xFF byte and no JPEG marker can
            // appear inside it.
            var scan = Enumerable.Range(0, 3000).Select(i => (byte)(i * 7 % 255)).ToArray();
            var jpeg = BuildJpeg(32, 16, scan);
            int httpPort = FreeTcpPort();
            using (var archiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            using (var camera = new HttpListener())
            using (var dispatcher = new Dispatcher(0, ThreadPriority.Normal, true, "StreamKitTests"))
            {
                camera.Prefixes.Add($"http://127.0.0.1:{httpPort}/");
                camera.Start();
                ServeForever(camera, jpeg);

                var connectParams = new ConnectParams { IPv4 = "127.0.0.1", ControlPort = (uint)httpPort, UserName = "user", Password = "pass" };
                var queue = new DispatcherQueue("StreamKitTests", dispatcher);
                int archiverPort = ((IPEndPoint)archiver.Client.LocalEndPoint).Port;
                var streamer = new Streamer(new Forwarder("127.0.0.1", archiverPort, ConnectionType.Udp),
                    new JPEGPoller(connectParams, "snapshot.jpg", queue), new JPEGPacketizer.JPEGPacketizer());
                var config = new ParamValuePairContainer();
                config.UpdateOrAdd(ParameterType.FPS, 5);
                Assert.True(streamer.SetConfig(config));
                Assert.True(streamer.StartStreaming());

                // Bytes 13..15 hold the RFC 2435 fragment offset; offset 0 marks a frame's first
                // packet, so any frame already in progress is skipped.
                var frame = ReceiveFrame(archiver, packet => (packet[13] << 16 | packet[14] << 8 | packet[15]) == 0);
                // Polling stops before the assertions run on the frame already collected.
                streamer.Dispose();

                // In the RTP header, the top two bits of byte 0 are version 2, and payload type 26
                // is JPEG.
                Assert.All(frame, p => Assert.Equal(2, p[0] >> 6));
                Assert.All(frame, p => Assert.Equal(26, p[1] & 0x7F));
                Assert.True(frame.Count > 2);
                // Only the frame's last packet carries the marker bit (0x80 of byte 1).
                Assert.Equal(new[] { true }, frame.Select(p => (p[1] & 0x80) != 0).Skip(frame.Count - 1));
                Assert.All(frame.Take(frame.Count - 1), p => Assert.Equal(0, p[1] & 0x80));
                // Byte order is irrelevant here: the SSRC must simply be the same in every packet.
                Assert.Single(frame.Select(p => BitConverter.ToUInt32(p, 4)).Distinct());
                for (int i = 1; i < frame.Count; i++)
                {
                    // The ushort cast makes 65535 followed by 0 count as consecutive.
                    Assert.Equal((ushort)(Sequence(frame[i - 1]) + 1), Sequence(frame[i]));
                }
                // Type 1 (4:2:0), Q 255 with the two tables in band, 32x16 pixels.
                Assert.All(frame, p => Assert.Equal(new byte[] { 1, 255, 4, 2 }, p.Skip(16).Take(4).ToArray()));
                var first = frame[0];
                // The quantization-table header on the first packet: zero, precision 0, then
                // length 128 for the two 64-byte tables.
                Assert.Equal(new byte[] { 0, 0, 0, 128 }, first.Skip(20).Take(4).ToArray());
                // The tables sit at 7 and 72 in the JPEG (7 + 64 + the second table's id byte),
                // and follow in the packet from 24.
                Assert.Equal(jpeg.Skip(7).Take(64).Concat(jpeg.Skip(72).Take(64)), first.Skip(24).Take(128));

                var reassembled = new MemoryStream();
                // In the first packet, the scan data starts at 152 = 12 RTP + 8 JPEG header + 4
                // table header + 128 tables; later packets carry it from 20.
                reassembled.Write(first, 152, first.Length - 152);
                foreach (var packet in frame.Skip(1))
                {
                    // Each fragment offset must equal the scan bytes received so far, so the
                    // packets tile the scan with no gap or overlap.
                    Assert.Equal(reassembled.Length, packet[13] << 16 | packet[14] << 8 | packet[15]);
                    reassembled.Write(packet, 20, packet.Length - 20);
                }
                Assert.Equal(scan, reassembled.ToArray());
            }
        }

        [Fact]
        public void Mpeg_ts_h264_program_goes_out_as_rfc6184_rtp()
        {
            var sps = new byte[] { 0x67, 0x42, 0x00, 0x1E, 0x95, 0xA0, 0x50, 0x5B };
            var pps = new byte[] { 0x68, 0xCE, 0x38, 0x80 };
            // An IDR NAL of 3001 bytes, too big for one packet, so it must be split into FU-A
            // fragments.
            var idr = new byte[] { 0x65 }.Concat(Enumerable.Range(0, 3000).Select(i => (byte)(1 + i % 250))).ToArray();
            // Four-byte start codes before SPS and PPS and a three-byte one before the IDR, so
            // both start code lengths are parsed.
            var accessUnit = new byte[] { 0, 0, 0, 1 }.Concat(sps).Concat(new byte[] { 0, 0, 0, 1 }).Concat(pps)
                .Concat(new byte[] { 0, 0, 1 }).Concat(idr).ToArray();

            var datagrams = new List<byte[]>
            {
                TsPacket(0x000, true, 0, Psi(new byte[] { 0x00, 0xB0, 13, 0, 1, 0xC1, 0, 0, 0, 1, 0xE1, 0x00 })),
                TsPacket(0x100, true, 0, Psi(new byte[] { 0x02, 0xB0, 18, 0, 1, 0xC1, 0, 0, 0xE1, 0x01, 0xF0, 0, 0x1B, 0xE1, 0x01, 0xF0, 0 }))
            };
            // The PES packets start at continuity 0.
            datagrams.AddRange(PesPackets(0x101, 0, Pes(0x1234567, accessUnit)));
            // The next access unit's start closes the first.
            datagrams.AddRange(PesPackets(0x101, (datagrams.Count - 2) & 0x0F, Pes(0x1237777, new byte[] { 0, 0, 1, 0x41, 0x9A })));

            using (var archiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            using (var depacketizer = new MpegTsDepacketizer(1, false))
            {
                depacketizer.Attach(0, new Forwarder("127.0.0.1", ((IPEndPoint)archiver.Client.LocalEndPoint).Port));
                // Seven TS packets a datagram, as the encoders send them.
                for (int i = 0; i < datagrams.Count; i += 7)
                {
                    depacketizer.ParseNewPacket(datagrams.Skip(i).Take(7).SelectMany(p => p).ToArray());
                }

                // Every packet counts as a start here, so collection runs from the first packet
                // that arrives up to the marker.
                var unit = ReceiveFrame(archiver, packet => true);

                // 0x80 is version 2 with no padding, extension or CSRC; payload type 96 is
                // dynamic.
                Assert.All(unit, p => Assert.Equal(0x80, p[0]));
                Assert.All(unit, p => Assert.Equal(96, p[1] & 0x7F));
                Assert.Single(unit.Select(p => ReadUInt32(p, 4)).Distinct());
                // SPS and PPS are small, so each goes out whole in its own packet right after the
                // 12-byte RTP header.
                Assert.Equal(sps, unit[0].Skip(12));
                Assert.Equal(pps, unit[1].Skip(12));
                var fragments = unit.Skip(2).ToList();
                Assert.True(fragments.Count > 1);
                // The FU indicator keeps the IDR header's 0x60 bits with type 28 (FU-A).
                Assert.All(fragments, p => Assert.Equal(0x60 | 28, p[12]));
                // The FU header's S bit (0x80) opens the fragments and its E bit (0x40) closes
                // them; the middle ones carry only NAL type 5.
                Assert.Equal(0x80 | 5, fragments[0][13]);
                Assert.Equal(0x40 | 5, fragments.Last()[13]);
                Assert.All(fragments.Skip(1).Take(fragments.Count - 2), p => Assert.Equal(5, p[13]));
                // The fragment payloads after the 14-byte RTP and FU headers, behind the IDR
                // header byte, must rebuild the IDR exactly.
                Assert.Equal(idr, new byte[] { 0x65 }.Concat(fragments.SelectMany(p => p.Skip(14))));
                Assert.All(unit.Take(unit.Count - 1), p => Assert.Equal(0, p[1] & 0x80));
            }
        }

        /// <summary>
        /// The packets from the first one accepted by isStart to the first with the marker bit.
        /// </summary>
        private static List<byte[]> ReceiveFrame(UdpClient archiver, Func<byte[], bool> isStart)
        {
            // Receive throws SocketException after 10 s without a datagram, which fails the test
            // instead of hanging it.
            archiver.Client.ReceiveTimeout = 10000;
            var frame = new List<byte[]>();
            var from = new IPEndPoint(IPAddress.Any, 0);
            while (true)
            {
                var packet = archiver.Receive(ref from);
                // Packets before the first accepted start are dropped; after that every packet is
                // kept.
                if (frame.Count == 0 && !isStart(packet))
                {
                    continue;
                }
                frame.Add(packet);
                if ((packet[1] & 0x80) != 0)
                {
                    return frame;
                }
            }
        }

        private static ushort Sequence(byte[] packet)
        {
            // The RTP sequence number, big-endian in bytes 2 and 3.
            return (ushort)(packet[2] << 8 | packet[3]);
        }

        private static uint ReadUInt32(byte[] data, int offset)
        {
            // Big-endian read; the H.264 test compares SSRCs with it.
            return (uint)(data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3]);
        }

        private static byte[] BuildJpeg(int width, int height, byte[] scan)
        {
            // SOI, then a DQT of length 132 = 2 + 2 × 65 holding two 8-bit tables, the first with
            // id 0.
            var jpeg = new List<byte> { 0xFF, 0xD8, 0xFF, 0xDB, 0, 132, 0x00 };
            jpeg.AddRange(Enumerable.Range(1, 64).Select(i => (byte)i));
            jpeg.Add(0x01);
            jpeg.AddRange(Enumerable.Range(1, 64).Select(i => (byte)(100 + i)));
            // SOF0: 8-bit precision, height and width, and three components; Y sampled 2x2 and Cb
            // and Cr 1x1 is 4:2:0, which the test expects as RTP type 1.
            jpeg.AddRange(new byte[] { 0xFF, 0xC0, 0, 17, 8, (byte)(height >> 8), (byte)height, (byte)(width >> 8), (byte)width, 3, 1, 0x22, 0, 2, 0x11, 1, 3, 0x11, 1 });
            // SOS for the three components with spectral range 0..63, then the scan and EOI.
            jpeg.AddRange(new byte[] { 0xFF, 0xDA, 0, 12, 3, 1, 0x00, 2, 0x11, 3, 0x11, 0, 0x3F, 0 });
            jpeg.AddRange(scan);
            jpeg.AddRange(new byte[] { 0xFF, 0xD9 });
            return jpeg.ToArray();
        }

        private static void ServeForever(HttpListener listener, byte[] body)
        {
            // A background thread answers one request at a time, each with the same JPEG, until
            // the listener is closed.
            new Thread(() =>
            {
                try
                {
                    while (listener.IsListening)
                    {
                        var context = listener.GetContext();
                        context.Response.ContentType = "image/jpeg";
                        context.Response.ContentLength64 = body.Length;
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                }
                catch (Exception)
                {
                    // The listener was closed.
                }
            }) { IsBackground = true }.Start();
        }

        private static int FreeTcpPort()
        {
            // Binding to port 0 makes the OS pick a free port, which is released so HttpListener
            // can take it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private static byte[] Psi(byte[] section)
        {
            // CRC-32 as MPEG-2 sections use it: polynomial 0x04C11DB7, start value all ones, MSB
            // first, no final inversion.
            uint crc = 0xFFFFFFFF;
            foreach (var b in section)
            {
                crc ^= (uint)b << 24;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 0x80000000) != 0 ? (crc << 1) ^ 0x04C11DB7 : crc << 1;
                }
            }
            // A pointer field of 0 comes first, since the section starts right after it, and the
            // CRC follows big-endian.
            return new byte[] { 0 }.Concat(section).Concat(new[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc }).ToArray();
        }

        private static byte[] Pes(long pts, byte[] elementaryStream)
        {
            return new byte[]
            {
                0, 0, 1, 0xE0, 0, 0, 0x80, 0x80, 5,
                (byte)(0x21 | (pts >> 29 & 0x0E)), (byte)(pts >> 22), (byte)(pts >> 14 | 1), (byte)(pts >> 7), (byte)(pts << 1 | 1)
            }.Concat(elementaryStream).ToArray();
        }

        private static IEnumerable<byte[]> PesPackets(int pid, int continuity, byte[] pes)
        {
            // Each TS packet carries up to 184 bytes of the PES, with continuity rising by one per
            // packet; only the first sets payload_unit_start.
            for (int offset = 0; offset < pes.Length; offset += 184, continuity++)
            {
                yield return TsPacket(pid, offset == 0, continuity, pes.Skip(offset).Take(184).ToArray());
            }
        }

        /// <summary>
        /// One 188-byte TS packet; a short payload is preceded by adaptation-field stuffing.
        /// </summary>
        private static byte[] TsPacket(int pid, bool unitStart, int continuity, byte[] payload)
        {
            // Sync byte 0x47, then payload_unit_start (0x40) and the 13-bit PID.
            var packet = new List<byte> { 0x47, (byte)((unitStart ? 0x40 : 0) | pid >> 8), (byte)pid };
            if (payload.Length < 184)
            {
                // A payload of 100 bytes gives adaptation length 83: 4 header + 1 length + 83 +
                // 100 = 188. A payload of 183 gives length 0, and then no flags byte follows.
                int adaptationLength = 183 - payload.Length;
                packet.Add((byte)(0x30 | continuity & 0x0F));
                packet.Add((byte)adaptationLength);
                if (adaptationLength > 0)
                {
                    // A flags byte of 0, then 0xFF stuffing fills the rest of the adaptation
                    // field.
                    packet.Add(0);
                    packet.AddRange(Enumerable.Repeat((byte)0xFF, adaptationLength - 1));
                }
            }
            else
            {
                // 0x10 is payload only, used when the payload fills all 184 bytes.
                packet.Add((byte)(0x10 | continuity & 0x0F));
            }
            packet.AddRange(payload);
            return packet.ToArray();
        }
    }
}
