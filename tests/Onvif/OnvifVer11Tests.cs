using System;
using System.Net;
using System.Threading;
using Devices;
using Microsoft.Ccr.Core;
using ONVIFCommunicationLayer;
using ONVIFCommunicationLayer.Media;
using UnitDriverBase;
using Xunit;
using Ptz11 = ONVIFCommunicationLayer.OnvifServiceReferencesVer11;
using Soap = ONVIFCommunicationLayer.OnvifServiceReferencesSoap;
using V11 = OnvifServicesVer11.OnvifServiceReferencesVer11;
using Med = OnvifServicesLatest.Media;
using Wsn = OnvifServicesSoap.OnvifServiceReferencesSoap;

namespace Tests.Onvif
{
    /// <summary>
    /// 060's ONVIF 1.1 PTZ client, WS-BaseNotification (Soap) clients and media client, as 019 uses
    /// them, against the ONVIF device stand-in.
    /// </summary>
    public class OnvifVer11Tests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each fact, so every test gets its own device and port.
        /// </summary>
        private readonly OnvifDevice m_device = new OnvifDevice();

        public OnvifVer11Tests()
        {
            m_device.Start(IPAddress.Loopback, new[] { OnvifProxyTests.FreePort() });
        }

        public void Dispose() { m_device.Dispose(); }

        /// <summary>What the port got: the response or the exception (the wait ends after 30 s).</summary>
        private static object Outcome<T>(DispatcherQueue queue, PortSet<T, Exception> port)
        {
            object outcome = null;
            // Choice takes only the first message to arrive, response or exception, and stores it
            // before the sync task returns; a false return (timeout) fails the test with "no
            // outcome".
            Assert.True(CcrHelpers.CcrSyncTask(queue, Arbiter.Choice(port, r => outcome = r, e => outcome = e), 30000), "no outcome");
            return outcome;
        }

        [Fact]
        public void Ver11_ptz_moves_and_stops_and_a_push_subscription_is_made_and_ended()
        {
            // The dispatcher outlives every client made inside this block, so disposing it last
            // leaves no client posting to a dead queue.
            using (var dispatcher = new Dispatcher(0, ThreadPriority.Normal, true, "OnvifVer11Tests"))
            {
                var queue = new DispatcherQueue("OnvifVer11Tests", dispatcher);
                var connectParams = new OnvifConnectParams();
                using (var ptz = new Ptz11.PTZClientCcr(queue, connectParams, m_device.BaseAddress + "onvif/ptz_service"))
                {
                    // Only the pan speed is set (x = 0.5); tilt and zoom keep their defaults.
                    var move = new V11.ContinuousMove { ProfileToken = "profile_1", Velocity = new V11.PTZSpeed { PanTilt = new V11.Vector2D { x = 0.5f } } };
                    Assert.IsType<V11.ContinuousMoveResponse>(Outcome(queue, ptz.ContinuousMoveCcr(new V11.ContinuousMoveRequest(move))));
                    Assert.True(m_device.Moving);
                    // PanTiltSpecified must be true or the serializer leaves the PanTilt flag out
                    // of the request.
                    var stop = new V11.Stop { ProfileToken = "profile_1", PanTilt = true, PanTiltSpecified = true };
                    Assert.IsType<V11.StopResponse>(Outcome(queue, ptz.StopCcr(new V11.StopRequest(stop))));
                    Assert.False(m_device.Moving);
                }
                using (var producer = new Soap.NotificationProducerClientCcr(queue, connectParams, m_device.BaseAddress + "onvif/event_service"))
                    Assert.IsType<Wsn.SubscribeResponse1>(Outcome(queue, producer.SubscribeCcr(new Wsn.SubscribeRequest(new Wsn.Subscribe()))));
                // The stand-in's first subscription; ending it succeeds only when the Subscribe made it.
                using (var manager = new Soap.SubscriptionManagerClientCcr(queue, connectParams, m_device.BaseAddress + "onvif/subscription/sub1"))
                    Assert.IsType<Wsn.UnsubscribeResponse1>(Outcome(queue, manager.UnsubscribeCcr(new Wsn.UnsubscribeRequest(new Wsn.Unsubscribe()))));
            }
        }

        [Fact]
        public void A_media_configuration_the_device_refuses_comes_back_as_its_fault()
        {
            using (var dispatcher = new Dispatcher(0, ThreadPriority.Normal, true, "OnvifVer11Tests"))
            {
                var queue = new DispatcherQueue("OnvifVer11Tests", dispatcher);
                // The stand-in does not support AddAudioEncoderConfiguration and answers with a SOAP fault.
                using (var media = new MediaClientCcr(queue, new OnvifConnectParams(), m_device.BaseAddress + "onvif/media_service"))
                    Assert.IsAssignableFrom<System.ServiceModel.FaultException>(Outcome(queue, media.AddAudioEncoderConfiguration(new Med.AddAudioEncoderConfigurationRequest(new Med.AddAudioEncoderConfiguration()))));
            }
        }
    }
}
