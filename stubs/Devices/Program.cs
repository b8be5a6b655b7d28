// Stand-in devices: not the vendors' firmware, only what the drivers' jobs need on 127.0.0.1.
using System;
using System.Linq;
using System.Net;
using System.Threading;

namespace Devices
{
    /// <summary>
    /// A device stand-in, started on an address and the ports its driver uses.
    /// </summary>
    public interface IDevice : IDisposable
    {
        void Start(IPAddress address, int[] ports);
    }

    /// <summary>
    /// Devices NAME PORT...: starts the stand-in whose class is NAME on 127.0.0.1 until Ctrl+C or
    /// the process is stopped.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var type = args.Length == 0 ? null : typeof(Program).Assembly.GetTypes()
                .FirstOrDefault(t => typeof(IDevice).IsAssignableFrom(t) && !t.IsAbstract && string.Equals(t.Name, args[0], StringComparison.OrdinalIgnoreCase));
            if (type == null)
            {
                Console.Error.WriteLine("usage: Devices NAME PORT...   NAME one of: " + string.Join(", ",
                    typeof(Program).Assembly.GetTypes().Where(t => typeof(IDevice).IsAssignableFrom(t) && !t.IsAbstract).Select(t => t.Name)));
                return 2;
            }
            using (var device = (IDevice)Activator.CreateInstance(type))
            {
                device.Start(IPAddress.Loopback, args.Skip(1).Select(int.Parse).ToArray());
                Console.WriteLine("{0} listening on 127.0.0.1:{1}", type.Name, string.Join(",", args.Skip(1)));
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.Wait();
            }
            return 0;
        }
    }
}
