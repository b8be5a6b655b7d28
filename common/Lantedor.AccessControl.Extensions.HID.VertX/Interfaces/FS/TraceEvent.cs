namespace Lantedor.AccessControl.Extensions.HID.VertX.Interfaces.FS
{
    /// <summary>A trace of the communication client, handed to the trace callback of its <see cref="ConnectionParams"/>.</summary>
    public class TraceEvent
    {
        private readonly string m_message;

        public TraceEvent(string message)
        {
            m_message = message;
        }

        public override string ToString()
        {
            return m_message;
        }
    }
}
