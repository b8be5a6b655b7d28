// Stand-in host for the devices the drivers talk to: starts the named device on 127.0.0.1.
using System;
using System.Linq;
using System.Net;
using System.Threading;

namespace Devices
{
    public static class Program
    {
        /// <summary>Devices NAME PORT... : NAME is a device class of this program (any case; "onvif" is OnvifDevice).</summary>
        public static int Main(string[] args)
        {
            var devices = typeof(Program).Assembly.GetTypes()
                .Where(t => typeof(IDevice).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && t.GetConstructor(Type.EmptyTypes) != null)
                .OrderBy(t => t.Name).ToList();
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: Devices <device> <port>...");
                Console.Error.WriteLine("devices: " + string.Join(", ", devices.Select(t => t.Name)));
                return 2;
            }
            var name = args[0].Equals("onvif", StringComparison.OrdinalIgnoreCase) ? nameof(OnvifDevice) : args[0];
            var type = devices.FirstOrDefault(t => t.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (type == null)
            {
                Console.Error.WriteLine("unknown device " + args[0] + "; devices: " + string.Join(", ", devices.Select(t => t.Name)));
                return 2;
            }
            var ports = args.Skip(1).Select(int.Parse).ToArray();
            var device = (IDevice)Activator.CreateInstance(type);
            // The ONVIF stand-ins check the WS-UsernameToken of the user their README row names.
            type.GetMethod("SetCredentials")?.Invoke(device, new object[] { "admin", device is SamsungCamera ? "4321" : "admin" });
            device.Start(IPAddress.Loopback, ports);
            Console.WriteLine(type.Name + " on 127.0.0.1:" + string.Join(",", ports));

            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            // Runs until Ctrl-C or until the process is stopped (so that it can run in the background).
            stop.WaitOne();
            device.Dispose();
            return 0;
        }
    }
}
