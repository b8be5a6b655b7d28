using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Lantedor.Sentinel.Common.Config.Enumerations
{
    /// <summary>
    /// The kinds of stream a camera offers and what they are used for, each named by a Guid that
    /// stream descriptions and playback sources carry.
    /// </summary>
    public static class StreamingType
    {
        public static readonly Guid Video = new Guid("5a0f3c21-7d64-4c0e-9b1a-2e8f40a10001");
        public static readonly Guid AudioIn = new Guid("5a0f3c21-7d64-4c0e-9b1a-2e8f40a10002");
        public static readonly Guid AudioOut = new Guid("5a0f3c21-7d64-4c0e-9b1a-2e8f40a10003");
        public static readonly Guid OverlayStream = new Guid("5a0f3c21-7d64-4c0e-9b1a-2e8f40a10004");
        public static readonly Guid Export = new Guid("5a0f3c21-7d64-4c0e-9b1a-2e8f40a10005");
        public static readonly Guid Archiving = new Guid("5a0f3c21-7d64-4c0e-9b1a-2e8f40a10006");
        /// <summary>The single media type of recordings made before several streams per camera.</summary>
        public static readonly Guid Legacy = new Guid("5a0f3c21-7d64-4c0e-9b1a-2e8f40a10007");
        /// <summary>The events an archiver keeps for a whole camera (collection), not for one stream.</summary>
        public static readonly Guid CollectionEvents = new Guid("5a0f3c21-7d64-4c0e-9b1a-2e8f40a10008");
        public static readonly Guid EncryptionKey = new Guid("5a0f3c21-7d64-4c0e-9b1a-2e8f40a10009");
        public static readonly Guid Ptz = new Guid("5a0f3c21-7d64-4c0e-9b1a-2e8f40a1000a");
        /// <summary>PTZ commands an agent sends on behalf of a user.</summary>
        public static readonly Guid AgentPtz = new Guid("5a0f3c21-7d64-4c0e-9b1a-2e8f40a1000b");
        public static readonly Guid OverlayUpdate = new Guid("5a0f3c21-7d64-4c0e-9b1a-2e8f40a1000c");
        /// <summary>The encodings of a stream's media (051's media file import).</summary>
        public static readonly Guid H264 = new Guid("5a0f3c21-7d64-4c0e-9b1a-2e8f40a1000d");
        public static readonly Guid Mpeg4 = new Guid("5a0f3c21-7d64-4c0e-9b1a-2e8f40a1000e");
        public static readonly Guid Mjpeg = new Guid("5a0f3c21-7d64-4c0e-9b1a-2e8f40a1000f");
        public static readonly Guid G711 = new Guid("5a0f3c21-7d64-4c0e-9b1a-2e8f40a10010");
        public static readonly Guid AAC = new Guid("5a0f3c21-7d64-4c0e-9b1a-2e8f40a10011");
        public static readonly Guid L16 = new Guid("5a0f3c21-7d64-4c0e-9b1a-2e8f40a10012");
        public static readonly Guid ADPCM_MS = new Guid("5a0f3c21-7d64-4c0e-9b1a-2e8f40a10013");
        /// <summary>The stream of a camera's bitrate (054's CCTV keyboard reads it for its PTZ coordinates).</summary>
        public static readonly Guid Bitrate = new Guid("5a0f3c21-7d64-4c0e-9b1a-2e8f40a10014");

        private static readonly Dictionary<Guid, string> s_names = typeof(StreamingType)
            .GetFields(BindingFlags.Public | BindingFlags.Static)
            .Where(f => f.FieldType == typeof(Guid))
            .ToDictionary(f => (Guid)f.GetValue(null), f => f.Name);

        public static bool IsAudio(Guid mediaType)
        {
            return mediaType == AudioIn || mediaType == AudioOut;
        }

        /// <summary>A stream that flows into the device (audio sent to a camera's speaker).</summary>
        public static bool IsStreamOutput(Guid mediaType)
        {
            return mediaType == AudioOut;
        }

        public static bool IsOverlayStream(Guid mediaType)
        {
            return mediaType == OverlayStream;
        }

        /// <summary>The field name of a known type, else the Guid itself.</summary>
        public static string FriendlyName(Guid type)
        {
            string name;
            return s_names.TryGetValue(type, out name) ? name : type.ToString("B");
        }

        public static bool IsVideo(Guid mediaType)
        {
            return mediaType == Video;
        }
    }

    /// <summary>How media travels from a sender to a receiver.</summary>
    [Flags]
    public enum NetworkTransports
    {
        None = 0,
        Udp = 1,
        Tcp = 2,
        Multicast = 4,
        /// <summary>RTSP tunnelled in HTTP.</summary>
        TcpHttp = 8,
        Unknown = None,
        UnicastUdp = Udp,
        UDPUnicast = Udp,
        TCP = Tcp,
        TcpInterleaved = Tcp,
        UnicastTcpInterleaved = Tcp,
        MulticastDirect = Multicast,
        UDPMulticast = Multicast,
        /// <summary>What a consumer takes when it names nothing: UDP, TCP or multicast.</summary>
        Default = Udp | Tcp | Multicast,
        NetworkTransport_Default = Default,
        Any = Udp | Tcp | Multicast | TcpHttp,
        All = Any,
    }
}

namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>What a stream request is for, as its fusion stream URI says.</summary>
    public enum StreamingMode
    {
        Unknown = 0,
        Live,
        Playback,
        Ptz,
        PlayBack = Playback,
        Control,
        Export,
        Fusion,
        MediaRouter,
        MultifocalLive,
        RemoteServer,
        /// <summary>Sent to one receiver.</summary>
        Unicast,
        // Named by 054.
        Archive = 1000,
        Client,
        Default,
        DirectOptimized,
        ProxiedOnly,
        Proxy,
    }
}

namespace Lantedor.Configuration
{
    /// <summary>How a receiver of RTP streams reads its sockets.</summary>
    public interface IStreamReceptionParameters
    {
        int ConcurrentReceiveAsync { get; }
        bool CopyReceptionBuffer { get; }
        int DefaultTimestampingFrequency { get; }
        int MulticastLoopback { get; }
        int MulticastTimeToLive { get; }
        int NetworkReaderBufferSize { get; }
        int InitialReceptionCheckTimeout { get; }
        int ReceptionCheckTimeout { get; }
        int SocketReceiveBufferSize { get; }
        int StatsTrigger { get; }
        bool UseReceptionStatistics { get; }
    }
}

namespace Lantedor
{
    public static class TabifyExtensions
    {
        /// <summary>The text with <paramref name="tabCount"/> tabs put before each of its lines.</summary>
        public static string Tabify(this string text, int tabCount = 1)
        {
            if (text == null) return null;
            var tabs = new string('\t', Math.Max(0, tabCount));
            var lines = text.Replace("\r\n", "\n").Split('\n');
            return string.Join("\r\n", lines.Select(l => tabs + l));
        }
    }
}
