namespace Lantedor.AccessControl.Extensions.HID.VertX.Interfaces.FS
{
    /// <summary>A trace of the communication client, handed to the trace callback of its <see cref="ConnectionParams"/>.</summary>
    public class TraceEvent
    {
        public TraceEvent(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }

        public override string ToString()
        {
            return Message;
        }
    }
}
