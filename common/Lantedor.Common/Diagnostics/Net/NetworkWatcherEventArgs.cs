// Written from its callers in 054 (the hardware information views).
namespace Lantedor.Diagnostics.Net
{
    /// <summary>The traffic of the busiest network card over the last interval.</summary>
    public class NetworkWatcherEventArgs : System.EventArgs
    {
        public NetworkWatcherEventArgs(string networkCard, int sent, int received, int networkUsage)
        {
            NetworkCard = networkCard;
            Sent = sent;
            Received = received;
            NetworkUsage = networkUsage;
        }

        /// <summary>The card's name.</summary>
        public string NetworkCard { get; }

        /// <summary>What the card sent, in kilobytes a second.</summary>
        public int Sent { get; }

        /// <summary>What the card received, in kilobytes a second.</summary>
        public int Received { get; }

        /// <summary>The card's traffic over its speed, in percent (more than 100 when the card reports a lower speed than it carries).</summary>
        public int NetworkUsage { get; }
    }
}
