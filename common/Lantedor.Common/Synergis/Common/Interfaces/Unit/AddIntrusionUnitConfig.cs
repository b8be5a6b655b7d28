using System;
using System.Net;

namespace Lantedor.Synergis.Common.Interfaces.Unit
{
    /// <summary>An intrusion unit to add by hand, reached at an IP address and port or on a serial port.</summary>
    public class AddIntrusionUnitConfig : AddUnitConfig
    {
        public IPAddress IP { get; set; }
        public int CommandPort { get; set; }
        public string SerialPort { get; set; }
    }
}
