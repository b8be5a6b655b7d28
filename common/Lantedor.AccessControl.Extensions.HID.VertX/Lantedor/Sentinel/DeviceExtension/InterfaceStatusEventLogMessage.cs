namespace Lantedor.Sentinel.DeviceExtension
{
    /// <summary>An interface board that came online (status 1) or went offline: "...;interface;status".</summary>
    public class InterfaceStatusEventLogMessage : EventLogMessage
    {
        public InterfaceStatusEventLogMessage(string[] fields)
            : base(fields)
        {
        }

        public byte InterfaceId => byte.Parse(Fields[9]);

        public int Status => int.Parse(Fields[10]);
    }
}
