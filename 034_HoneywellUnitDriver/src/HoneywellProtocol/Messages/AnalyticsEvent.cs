// An event the unit pushes while the event channel is open (HoneywellUnit.ReceiveEvents): motion
// in zone N comes as algorithm "MDN" with description 1 (on) or 0 (off).
namespace HoneywellUnitDriver.HoneywellProtocol.Messages
{
    public class AnalyticsEvent : HoneywellMessage
    {
        /// <summary>
        /// The body that opens the event channel: the unit keeps the connection and sends each
        /// event as its own request.
        /// </summary>
        public override string GetRequestString()
        {
            return "<SubscribeAnalyticsEvent/>";
        }

        public string algorithmName { get; set; }

        public string description { get; set; }
    }
}
