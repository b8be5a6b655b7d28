// The platform types that only the Media Gateway calls, written from its calls.
using System;
using System.Security;
using System.Security.Cryptography.X509Certificates;

namespace Lantedor.Sentinel.Resources
{
    /// <summary>Resource numbers of the Media Gateway's translated strings.</summary>
    public static class TIdRes
    {
        public const int TId_Role = 12001;
        public const int TId_NetworkRTSPRole = 12002;
        public const int TId_FailedToStartRTSPStreaming = 12003;
        public const int TId_ServerHostedOnXDidNotFulfillT = 12004;
        public const int TId_MediaRouterNotRunning = 12005;
    }
}

namespace Lantedor.Platform.Common.Logging
{
    /// <summary>The platform's event log (named by the gateway, which writes nothing to it).</summary>
    public static class EventLog
    {
    }
}

namespace Lantedor.Utils
{
    /// <summary>A span between two times, start first.</summary>
    public struct DateTimeSpan
    {
        public DateTimeSpan(DateTime startTime, DateTime endTime)
        {
            if (endTime < startTime)
                throw new ArgumentException($"The span ends ({endTime:o}) before it starts ({startTime:o}).");
            StartTime = startTime;
            EndTime = endTime;
        }

        public DateTime StartTime { get; }
        public DateTime EndTime { get; }
        public TimeSpan Duration => EndTime - StartTime;

        public override string ToString() => $"[{StartTime:o} - {EndTime:o}]";
    }
}

namespace Lantedor.Net.Streaming.Rtcp
{
    /// <summary>An RTCP sender report (RFC 3550, 6.4.1) without reception blocks.</summary>
    public class SenderReport
    {
        private static readonly DateTime NtpEpoch = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public SenderReport(DateTime ntpTime, uint rtpTime, uint packetCount, uint octetCount)
        {
            NtpTime = ntpTime;
            RtpTime = rtpTime;
            PacketCount = packetCount;
            OctetCount = octetCount;
        }

        public uint Ssrc { get; set; }
        public DateTime NtpTime { get; }
        public uint RtpTime { get; }
        public uint PacketCount { get; }
        public uint OctetCount { get; }

        /// <summary>The report as it goes on the wire: 28 bytes, version 2, payload type 200.</summary>
        public byte[] RfcSerialize()
        {
            var elapsed = NtpTime.ToUniversalTime() - NtpEpoch;
            var seconds = (ulong)elapsed.Ticks / TimeSpan.TicksPerSecond;
            var fraction = (ulong)(elapsed.Ticks % TimeSpan.TicksPerSecond) * 0x100000000UL / TimeSpan.TicksPerSecond;
            var bytes = new byte[28];
            bytes[0] = 0x80;
            bytes[1] = 200;
            bytes[3] = 6;
            Put(bytes, 4, Ssrc);
            Put(bytes, 8, (uint)seconds);
            Put(bytes, 12, (uint)fraction);
            Put(bytes, 16, RtpTime);
            Put(bytes, 20, PacketCount);
            Put(bytes, 24, OctetCount);
            return bytes;
        }

        private static void Put(byte[] bytes, int offset, uint value)
        {
            bytes[offset] = (byte)(value >> 24);
            bytes[offset + 1] = (byte)(value >> 16);
            bytes[offset + 2] = (byte)(value >> 8);
            bytes[offset + 3] = (byte)value;
        }

        public override string ToString() => $"SR ssrc={Ssrc:X8} ntp={NtpTime:o} rtp={RtpTime} packets={PacketCount} octets={OctetCount}";
    }
}

namespace Lantedor.Serialization
{
    /// <summary>Marks a service interface whose members may be called synchronously across domains.</summary>
    [AttributeUsage(AttributeTargets.Interface)]
    public sealed class AllowSynchronousCallsAttribute : Attribute
    {
    }
}
