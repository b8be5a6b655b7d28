using System;
using System.ServiceModel.Channels;
using OnvifServicesVer11.OnvifServiceReferencesVer11;
using UnitDriverBase;

namespace ONVIFCommunicationLayer.OnvifServiceReferencesVer11
{
    /// <summary>The channel each call of the Ver11 event port client is made on, and its end.</summary>
    public partial class EventPortTypeClientCcr
    {
        private EventPortTypeChannel CreateChannel()
        {
            return EventPortTypeChannelFactory.CreateChannel();
        }

        /// <summary>Closes the call's channel; aborts it when it faulted or will not close.</summary>
        private static void CloseProxy(IChannel channel)
        {
            CcrHelpers.SafeClose(channel);
        }
    }

    /// <summary>The channel each call of the Ver11 pull-point subscription client is made on, and its end.</summary>
    public partial class PullPointSubscriptionClientCcr
    {
        private PullPointSubscriptionChannel CreateChannel()
        {
            return PullPointSubscriptionChannelFactory.CreateChannel();
        }

        /// <summary>Closes the call's channel; aborts it when it faulted or will not close.</summary>
        private static void CloseProxy(IChannel channel)
        {
            CcrHelpers.SafeClose(channel);
        }
    }
}
