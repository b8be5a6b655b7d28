using System;

namespace Lantedor.AccessControl.Extensions.HID.VertX.Interfaces.FS
{
    /// <summary>One alarm message pushed by a controller, as its text ("1060;..."), with the time it waited before being read.</summary>
    public class Alarm
    {
        public Alarm(TimeSpan elapsed, string data)
        {
            Elapsed = elapsed;
            Data = data;
        }

        public TimeSpan Elapsed { get; private set; }

        public string Data { get; private set; }

        public override string ToString()
        {
            return Data;
        }
    }
}
