using System;

namespace Lantedor.AccessControl.Extensions.HID.VertX.Interfaces.FS
{
    /// <summary>One alarm message pushed by a controller, as its text ("1060;...").</summary>
    public class Alarm
    {
        /// <summary>The first argument is how long the alarm waited before being read; nothing reads it back.</summary>
        public Alarm(TimeSpan elapsed, string data)
        {
            Data = data;
        }

        public string Data { get; private set; }

        public override string ToString()
        {
            return Data;
        }
    }
}
