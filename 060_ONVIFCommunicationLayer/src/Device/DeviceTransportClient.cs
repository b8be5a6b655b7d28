/*
 * Runs the discovery and user calls of the device service on a single-use transport client.
 * DeviceClientCcr supplies the binding and connect parameters from its own factory and settings.
 * It picks the authentication for an address through a lazily made OnvifClientCcr. The nested
 * Device builds its own ChannelFactory from these values and applies credentials to it once. Each
 * XxxCcr goes through Call, which begins the request, waits for it on a thread-pool wait, and
 * posts either the response or the exception to a new ResultPort before aborting the factory.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using ONVIFCommunicationLayer.ServiceWrappers;
using OnvifServicesLatest.Device;

namespace ONVIFCommunicationLayer.Device
{
    /// <summary>
    /// What the DeviceClientCcr.DiscoveryAndUserCalls operations call: a transport client built per attempt on the
    /// client's binding and credentials, whose XxxCcr calls post their one outcome (the response
    /// or the exception) on a <see cref="ResultPort"/>.
    /// </summary>
    public partial class DeviceClientCcr
    {
        /// <summary>The binding every channel of this client uses.</summary>
        private Binding channelBinding { get { return DeviceChannelFactory.Endpoint.Binding; } }

        /// <summary>The connect parameters (credentials, clock offset) of every call.</summary>
        private OnvifConnectParams channelConnectParams { get { return ConnectParams; } }

        /// <summary>Where the device service answers.</summary>
        private string getServiceUrl() { return ServiceAddress; }

        /// <summary>The authentication a call to <paramref name="serviceAddress"/> is made with:
        /// the one recorded for that address, else the connect parameters' method.</summary>
        private AuthenticationMethod PerformWsSecurityAuthentication(string serviceAddress)
        {
            return OnvifClientCcr.GetAuthenticationForAddress(serviceAddress, ConnectParams.AuthMethod);
        }

        /// <summary>
        /// Stays null until the OnvifClientCcr property is first read; reading through that
        /// property is what creates it.
        /// </summary>
        private OnvifClientCcr m_onvifClientCcr;

        /// <summary>What this client learnt about the device's services (per-address tickets).</summary>
        private OnvifClientCcr OnvifClientCcr { get { return m_onvifClientCcr ?? (m_onvifClientCcr = new OnvifClientCcr()); } }

        /// <summary>
        /// Owns one ChannelFactory for one call. Call aborts that factory once its call ends or
        /// fails to start, so a Device serves a single request and a new one must be built for the
        /// next attempt.
        /// </summary>
        private sealed class Device
        {
            private readonly ChannelFactory<DeviceChannel> m_factory;

            public Device(Binding binding, OnvifConnectParams connectParams, EndpointAddress address, AuthenticationMethod authentication)
            {
                // AuthMethod is assigned on a new OnvifConnectParams made from connectParams, not
                // on connectParams itself, so the caller's object is not assigned to here.
                var callParams = new OnvifConnectParams(connectParams) { AuthMethod = authentication };
                m_factory = new ChannelFactory<DeviceChannel>(binding, address);
                // Credentials go on the factory before Call creates any channel from it, since WCF
                // makes a factory's credentials read-only once it opens.
                ClientBuilder.ApplyCredentials(m_factory, callParams, null);
            }

            /// <summary>A ticket the device handed out for another address: set by no ONVIF
            /// reply this client reads, so it stays null.</summary>
            public object Authticket { get; private set; }

            /// <summary>
            /// Every XxxCcr hands its Begin/End pair to Call. T is inferred from the End method's
            /// return type, and that response object is what the port receives on success.
            /// </summary>
            public ResultPort CreateUsersCcr(CreateUsersRequest request) { return Call(channel => channel.BeginCreateUsers(request, null, null), (channel, ar) => channel.EndCreateUsers(ar)); }
            public ResultPort DeleteUsersCcr(DeleteUsersRequest request) { return Call(channel => channel.BeginDeleteUsers(request, null, null), (channel, ar) => channel.EndDeleteUsers(ar)); }
            public ResultPort GetCapabilitiesCcr(GetCapabilitiesRequest request) { return Call(channel => channel.BeginGetCapabilities(request, null, null), (channel, ar) => channel.EndGetCapabilities(ar)); }
            public ResultPort GetDPAddressesCcr(GetDPAddressesRequest request) { return Call(channel => channel.BeginGetDPAddresses(request, null, null), (channel, ar) => channel.EndGetDPAddresses(ar)); }
            public ResultPort GetDiscoveryModeCcr(GetDiscoveryModeRequest request) { return Call(channel => channel.BeginGetDiscoveryMode(request, null, null), (channel, ar) => channel.EndGetDiscoveryMode(ar)); }
            public ResultPort GetEndpointReferenceCcr(GetEndpointReferenceRequest request) { return Call(channel => channel.BeginGetEndpointReference(request, null, null), (channel, ar) => channel.EndGetEndpointReference(ar)); }
            public ResultPort GetHostnameCcr(GetHostnameRequest request) { return Call(channel => channel.BeginGetHostname(request, null, null), (channel, ar) => channel.EndGetHostname(ar)); }
            public ResultPort GetRemoteDiscoveryModeCcr(GetRemoteDiscoveryModeRequest request) { return Call(channel => channel.BeginGetRemoteDiscoveryMode(request, null, null), (channel, ar) => channel.EndGetRemoteDiscoveryMode(ar)); }
            public ResultPort GetRemoteUserCcr(GetRemoteUserRequest request) { return Call(channel => channel.BeginGetRemoteUser(request, null, null), (channel, ar) => channel.EndGetRemoteUser(ar)); }
            public ResultPort GetUsersCcr(GetUsersRequest request) { return Call(channel => channel.BeginGetUsers(request, null, null), (channel, ar) => channel.EndGetUsers(ar)); }
            public ResultPort GetWsdlUrlCcr(GetWsdlUrlRequest request) { return Call(channel => channel.BeginGetWsdlUrl(request, null, null), (channel, ar) => channel.EndGetWsdlUrl(ar)); }
            public ResultPort SetDPAddressesCcr(SetDPAddressesRequest request) { return Call(channel => channel.BeginSetDPAddresses(request, null, null), (channel, ar) => channel.EndSetDPAddresses(ar)); }
            public ResultPort SetDiscoveryModeCcr(SetDiscoveryModeRequest request) { return Call(channel => channel.BeginSetDiscoveryMode(request, null, null), (channel, ar) => channel.EndSetDiscoveryMode(ar)); }
            public ResultPort SetRemoteDiscoveryModeCcr(SetRemoteDiscoveryModeRequest request) { return Call(channel => channel.BeginSetRemoteDiscoveryMode(request, null, null), (channel, ar) => channel.EndSetRemoteDiscoveryMode(ar)); }
            public ResultPort SetRemoteUserCcr(SetRemoteUserRequest request) { return Call(channel => channel.BeginSetRemoteUser(request, null, null), (channel, ar) => channel.EndSetRemoteUser(ar)); }
            public ResultPort SetUserCcr(SetUserRequest request) { return Call(channel => channel.BeginSetUser(request, null, null), (channel, ar) => channel.EndSetUser(ar)); }

            /// <summary>
            /// Failures of Begin, End or Close are posted to the returned port rather than thrown
            /// to the caller, and every path that reaches Begin ends with the factory aborted.
            /// </summary>
            private ResultPort Call<T>(Func<DeviceChannel, IAsyncResult> begin, Func<DeviceChannel, IAsyncResult, T> end)
            {
                var result = new ResultPort();
                var channel = m_factory.CreateChannel();
                // Runs on the pool thread in the order End, Close, post. A Close failure therefore
                // posts the exception, and the response is not posted.
                AsyncCallback completed = ar =>
                {
                    try
                    {
                        var response = end(channel, ar);
                        channel.Close();
                        result.Post(response);
                    }
                    catch (Exception e)
                    {
                        // Abort is used instead of Close after any failure here, including a
                        // failure from Close itself.
                        channel.Abort();
                        result.Post(e);
                    }
                    finally
                    {
                        // Aborts the factory after success and failure alike, once the outcome is
                        // already on the port.
                        m_factory.Abort();
                    }
                };
                try
                {
                    var asyncResult = begin(channel);
                    asyncResult.AsyncWaitHandle.WaitOne(0);
                    // Begin got no AsyncCallback, so this wait is the only completion path. A
                    // timeout of -1 waits with no limit, and the final true makes the wait fire
                    // once, passing the captured asyncResult to completed.
                    System.Threading.ThreadPool.RegisterWaitForSingleObject(asyncResult.AsyncWaitHandle,
                        (state, timedOut) => completed(asyncResult), null, -1, true);
                }
                catch (Exception e)
                {
                    // A Begin failure never reaches completed, so the channel and factory are torn
                    // down here and the exception is posted in place of a response.
                    channel.Abort();
                    m_factory.Abort();
                    result.Post(e);
                }
                // The port is returned at once. Its post arrives later from the pool thread, or
                // the port already holds the Begin exception.
                return result;
            }
        }
    }
}
