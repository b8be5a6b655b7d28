using System;
using System.Net;
using Lantedor.Synergis.Routables.Actions;

namespace Lantedor.Synergis.Routables.Actions.Unit
{
    /// <summary>An intrusion unit to enrol, reached at an IP address and port or on a serial port.</summary>
    public class AddIntrusionUnitInfo : AddUnitInfo
    {
        public AddIntrusionUnitInfo()
        {
        }

        public AddIntrusionUnitInfo(Guid extension) : base(extension)
        {
        }

        public AddIntrusionUnitInfo(Guid extension, IPAddress address, int port) : base(extension)
        {
            Address = address?.ToString();
            Port = port;
            EndPointType = UnitEndPointType.Tcp;
        }

        public AddIntrusionUnitInfo(Guid extension, string serialPort) : base(extension)
        {
            SerialPort = serialPort;
            EndPointType = UnitEndPointType.Serial;
        }

        /// <summary>A unit on the numbered serial port (COM1 is 1).</summary>
        public AddIntrusionUnitInfo(Guid extension, int comPort) : this(extension, "COM" + comPort)
        {
        }

        public UnitEndPointType EndPointType { get; set; }
        /// <summary>The serial port's name (COM1, ...).</summary>
        public string SerialPort { get; set; }

        /// <summary>The name the unit gets in the directory.</summary>
        public string AlarmPanelName { get; set; }

        /// <summary>The unit is created even if the role cannot connect to it.</summary>
        public bool CreateEvenWhenUnconnected { get; set; }

        /// <summary>The extension's own settings of the unit (its XML).</summary>
        public string Settings { get; set; }
    }
}
