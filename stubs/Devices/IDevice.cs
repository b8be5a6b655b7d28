// The contract of every device stand-in in this program (see Program.cs).
using System;
using System.Net;

namespace Devices
{
    /// <summary>
    /// A device stand-in: listens on <c>address</c> at the given ports (the first one is its main
    /// port) until disposed. Program starts one by its class name: <c>Devices NAME PORT...</c>.
    /// </summary>
    public interface IDevice : IDisposable
    {
        void Start(IPAddress address, int[] ports);
    }
}
