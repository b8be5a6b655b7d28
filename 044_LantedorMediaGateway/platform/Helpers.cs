// Platform helpers that only the Media Gateway calls, written from its calls.
using System;
using System.IO;
using System.Security.Claims;

namespace Lantedor
{
    /// <summary>How the platform's shared services (singletons) are reached from a process.</summary>
    public enum ServiceStrategy
    {
        /// <summary>Every shared service is created in this process.</summary>
        AllLocal,
        /// <summary>Shared services are reached in the server's main process.</summary>
        Remote,
    }

    /// <summary>Keeps the process's shared services and what they are reached by.</summary>
    public sealed class SingletonHideout
    {
        private SingletonHideout(ServiceStrategy strategy)
        {
            Strategy = strategy;
        }

        public static SingletonHideout Instance { get; private set; }

        public ServiceStrategy Strategy { get; }

        /// <summary>The URI of the service whose lifetime the shared services follow.</summary>
        public string LifetimeServiceUri { get; set; }

        /// <summary>Sets how the process reaches its shared services (again: the strategy is replaced).</summary>
        public static void Initialize(ServiceStrategy strategy)
        {
            Instance = new SingletonHideout(strategy);
        }
    }
}

namespace Lantedor.Utils
{
    /// <summary>The clock the code reads, so that a test may set it.</summary>
    public static class TimeProvider
    {
        public static Func<DateTime> FuncUtcNow { get; set; } = () => DateTime.UtcNow;
    }
}

namespace Lantedor.IO
{
    public static class StreamExtensions
    {
        /// <summary>The bytes from the stream's position to its end.</summary>
        public static byte[] ReadAllBytes(this Stream stream)
        {
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                return copy.ToArray();
            }
        }
    }
}

namespace Lantedor.VideoSurveillance.Common.Definitions
{
    public static class DateTimeExtensions
    {
        /// <summary>A local time turned to UTC; UTC and unspecified times are kept as they are.</summary>
        public static DateTime ToUtcIfLocal(this DateTime time)
        {
            return time.Kind == DateTimeKind.Local ? time.ToUniversalTime() : time;
        }
    }
}

namespace Lantedor.Configuration
{
    /// <summary>The multicast settings of the server's general settings.</summary>
    [ConfigurationClass(DefaultName = "Multicast")]
    public class MulticastConfigurationSection
    {
        /// <summary>A sender also joins the groups it sends to.</summary>
        [ConfigurationProperty(DefaultValue = false)]
        public bool SenderAddMembership { get; set; }
    }
}

namespace Lantedor.Media.Ptz
{
    /// <summary>How the PTZ commands carry positions in their two integer arguments.</summary>
    public static class PtzCoordinatesManagerHelpers
    {
        /// <summary>
        /// Pan and tilt in tenths of a degree, pan in the low 16 bits of the first argument and
        /// tilt in the high ones (each two's complement); the zoom in hundredths in the second.
        /// </summary>
        public static void ConvertPtzArgument(double pan, double tilt, double zoom, out int arg1, out int arg2)
        {
            var panTenths = (int)Math.Round(pan * 10) & 0xFFFF;
            var tiltTenths = (int)Math.Round(tilt * 10) & 0xFFFF;
            arg1 = panTenths | (tiltTenths << 16);
            arg2 = (int)Math.Round(zoom * 100);
        }
    }
}
