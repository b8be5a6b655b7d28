using System;
using System.ServiceModel;

namespace ONVIFCommunicationLayer.Common
{
    /// <summary>How a channel ended when it was asked to close.</summary>
    public enum CloseStatus
    {
        /// <summary>It closed.</summary>
        Closed,
        /// <summary>It could not close (faulted, or closing failed) and was aborted.</summary>
        Aborted
    }

    public static class ChannelCloseExtensions
    {
        /// <summary>Closes the channel, or aborts it when it cannot close; never throws.</summary>
        public static CloseStatus TryClose(this IClientChannel channel)
        {
            if (channel.State == CommunicationState.Closed)
                return CloseStatus.Closed;
            if (channel.State == CommunicationState.Faulted)
            {
                channel.Abort();
                return CloseStatus.Aborted;
            }
            try
            {
                channel.Close();
                return CloseStatus.Closed;
            }
            catch (Exception)
            {
                channel.Abort();
                return CloseStatus.Aborted;
            }
        }
    }
}
