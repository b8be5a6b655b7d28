/*
 * Turns ONVIF 1.1 device service operations into CCR ports, one port per call. Almost every
 * operation goes through the shared Call helper. Call opens a fresh channel from
 * DeviceChannelFactory, starts the Begin half, runs the End half in the completion callback,
 * closes the channel, and posts either the response or the exception. The security operations use
 * the same helper through DeviceChannelsV11, which keeps a reference to this client. The last few
 * members supply the relay operations with credentials, the send timeout and the known addresses,
 * and CreateChannelWithEndpoint gives them a channel for any endpoint.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.ServiceModel;
using Microsoft.Ccr.Core;
using OnvifServicesVer11.OnvifServiceReferencesVer11;
using ONVIFCommunicationLayer.ServiceWrappers;
using UnitDriverBase;

namespace ONVIFCommunicationLayer.OnvifServiceReferencesVer11
{
    /// <summary>
    /// What the pieces of the Ver11 device client call: the device operations as ports (the Do
    /// operations of .cs, the XxxAsync operations of DiscoveryAndUserCalls, the channel operations of SecurityCalls), each on a
    /// channel of its own from the client's factory, and what the relay operations of the Auto
    /// piece build their channels with.
    /// </summary>
    public partial class DeviceClientCcr : IDisposable
    {
        /// <summary>
        /// The call on a new channel: End's result or the exception (one thrown by Begin too) on
        /// the port returned. The channel is closed, and aborted only when it faulted: under Mono
        /// aborting a channel also aborts the factory it came from, which the other calls share.
        /// </summary>
        private PortSet<T, Exception> Call<T>(Func<DeviceChannel, AsyncCallback, IAsyncResult> begin, Func<DeviceChannel, IAsyncResult, T> end)
        {
            // The port is created before Begin runs, because the completion callback can fire on
            // this thread when the call finishes synchronously, and it must already have somewhere
            // to post.
            var outcome = new PortSet<T, Exception>();
            // Declared outside the try so that both the callback and the catch can close the same
            // channel. It stays null only if CreateChannel itself throws.
            DeviceChannel channel = null;
            try
            {
                // Each call gets its own channel, so concurrent operations never share channel
                // state, and a fault on one call cannot break the others.
                channel = DeviceChannelFactory.CreateChannel();
                // The lambda captures channel after it has been assigned, so End and SafeClose
                // inside the callback always see the channel that Begin was started on.
                begin(channel, asyncResult =>
                {
                    T response;
                    try
                    {
                        // End rethrows any fault from the service or the transport here, on the
                        // completion thread. The catch below turns it into a posted Exception
                        // instead of letting it escape into the WCF callback.
                        response = end(channel, asyncResult);
                    }
                    catch (Exception e)
                    {
                        // The channel is closed before posting, so whatever the receiver does next
                        // runs after this call's channel has been released.
                        CcrHelpers.SafeClose(channel);
                        outcome.Post(e);
                        // The early return keeps the success post below from running as well. On
                        // this path the port gets only the Exception.
                        return;
                    }
                    CcrHelpers.SafeClose(channel);
                    // On success the port gets only the typed response, so a receiver on the
                    // PortSet sees exactly one of its two items.
                    outcome.Post(response);
                });
            }
            catch (Exception e)
            {
                // This covers failures before the operation is under way, such as CreateChannel or
                // Begin throwing synchronously. They are reported on the same port as asynchronous
                // failures, so callers handle a single path.
                CcrHelpers.SafeClose(channel);
                outcome.Post(e);
            }
            // The port is returned right away. Its result comes later, from the completion
            // callback or from the catch above.
            return outcome;
        }

        /// <summary>
        /// Every Do operation works the same way: it hands its request to the matching Begin/End
        /// pair through Call. The only thing that goes to the device is request.
        /// </summary>
        private PortSet<GetDeviceInformationResponse, Exception> DoGetDeviceInformation(GetDeviceInformationRequest request, string serviceAddress, OnvifConnectParams connectParams, DispatcherQueue dispatcherQueue, ChannelFactory<DeviceChannel> channelFactory)
            => Call((channel, callback) => channel.BeginGetDeviceInformation(request, callback, null), (channel, asyncResult) => channel.EndGetDeviceInformation(asyncResult));

        private PortSet<SetSystemDateAndTimeResponse, Exception> DoSetSystemDateAndTime(SetSystemDateAndTimeRequest request, string serviceAddress, OnvifConnectParams connectParams, DispatcherQueue dispatcherQueue, ChannelFactory<DeviceChannel> channelFactory)
            => Call((channel, callback) => channel.BeginSetSystemDateAndTime(request, callback, null), (channel, asyncResult) => channel.EndSetSystemDateAndTime(asyncResult));

        private PortSet<GetSystemDateAndTimeResponse, Exception> DoGetSystemDateAndTime(GetSystemDateAndTimeRequest request, string serviceAddress, OnvifConnectParams connectParams, DispatcherQueue dispatcherQueue, ChannelFactory<DeviceChannel> channelFactory)
            => Call((channel, callback) => channel.BeginGetSystemDateAndTime(request, callback, null), (channel, asyncResult) => channel.EndGetSystemDateAndTime(asyncResult));

        private PortSet<SetSystemFactoryDefaultResponse, Exception> DoSetSystemFactoryDefault(SetSystemFactoryDefaultRequest request, string serviceAddress, OnvifConnectParams connectParams, DispatcherQueue dispatcherQueue, ChannelFactory<DeviceChannel> channelFactory)
            => Call((channel, callback) => channel.BeginSetSystemFactoryDefault(request, callback, null), (channel, asyncResult) => channel.EndSetSystemFactoryDefault(asyncResult));

        private PortSet<UpgradeSystemFirmwareResponse, Exception> DoUpgradeSystemFirmware(UpgradeSystemFirmwareRequest request, string serviceAddress, OnvifConnectParams connectParams, DispatcherQueue dispatcherQueue, ChannelFactory<DeviceChannel> channelFactory)
            => Call((channel, callback) => channel.BeginUpgradeSystemFirmware(request, callback, null), (channel, asyncResult) => channel.EndUpgradeSystemFirmware(asyncResult));

        private PortSet<SystemRebootResponse, Exception> DoSystemReboot(SystemRebootRequest request, string serviceAddress, OnvifConnectParams connectParams, DispatcherQueue dispatcherQueue, ChannelFactory<DeviceChannel> channelFactory)
            => Call((channel, callback) => channel.BeginSystemReboot(request, callback, null), (channel, asyncResult) => channel.EndSystemReboot(asyncResult));

        private PortSet<RestoreSystemResponse, Exception> DoRestoreSystem(RestoreSystemRequest request, string serviceAddress, OnvifConnectParams connectParams, DispatcherQueue dispatcherQueue, ChannelFactory<DeviceChannel> channelFactory)
            => Call((channel, callback) => channel.BeginRestoreSystem(request, callback, null), (channel, asyncResult) => channel.EndRestoreSystem(asyncResult));

        private PortSet<GetSystemBackupResponse, Exception> DoGetSystemBackup(GetSystemBackupRequest request, string serviceAddress, OnvifConnectParams connectParams, DispatcherQueue dispatcherQueue, ChannelFactory<DeviceChannel> channelFactory)
            => Call((channel, callback) => channel.BeginGetSystemBackup(request, callback, null), (channel, asyncResult) => channel.EndGetSystemBackup(asyncResult));

        private PortSet<GetSystemLogResponse, Exception> DoGetSystemLog(GetSystemLogRequest request, string serviceAddress, OnvifConnectParams connectParams, DispatcherQueue dispatcherQueue, ChannelFactory<DeviceChannel> channelFactory)
            => Call((channel, callback) => channel.BeginGetSystemLog(request, callback, null), (channel, asyncResult) => channel.EndGetSystemLog(asyncResult));

        private PortSet<GetSystemSupportInformationResponse, Exception> DoGetSystemSupportInformation(GetSystemSupportInformationRequest request, string serviceAddress, OnvifConnectParams connectParams, DispatcherQueue dispatcherQueue, ChannelFactory<DeviceChannel> channelFactory)
            => Call((channel, callback) => channel.BeginGetSystemSupportInformation(request, callback, null), (channel, asyncResult) => channel.EndGetSystemSupportInformation(asyncResult));

        /// <summary>
        /// The scope operations follow the same pattern as the other Do operations. Set, Add and
        /// Remove each go out as a separate request on a separate channel, so their order on the
        /// device depends on the order in which callers wait on the ports.
        /// </summary>
        private PortSet<GetScopesResponse, Exception> DoGetScopes(GetScopesRequest request, string serviceAddress, OnvifConnectParams connectParams, DispatcherQueue dispatcherQueue, ChannelFactory<DeviceChannel> channelFactory)
            => Call((channel, callback) => channel.BeginGetScopes(request, callback, null), (channel, asyncResult) => channel.EndGetScopes(asyncResult));

        private PortSet<SetScopesResponse, Exception> DoSetScopes(SetScopesRequest request, string serviceAddress, OnvifConnectParams connectParams, DispatcherQueue dispatcherQueue, ChannelFactory<DeviceChannel> channelFactory)
            => Call((channel, callback) => channel.BeginSetScopes(request, callback, null), (channel, asyncResult) => channel.EndSetScopes(asyncResult));

        private PortSet<AddScopesResponse, Exception> DoAddScopes(AddScopesRequest request, string serviceAddress, OnvifConnectParams connectParams, DispatcherQueue dispatcherQueue, ChannelFactory<DeviceChannel> channelFactory)
            => Call((channel, callback) => channel.BeginAddScopes(request, callback, null), (channel, asyncResult) => channel.EndAddScopes(asyncResult));

        private PortSet<RemoveScopesResponse, Exception> DoRemoveScopes(RemoveScopesRequest request, string serviceAddress, OnvifConnectParams connectParams, DispatcherQueue dispatcherQueue, ChannelFactory<DeviceChannel> channelFactory)
            => Call((channel, callback) => channel.BeginRemoveScopes(request, callback, null), (channel, asyncResult) => channel.EndRemoveScopes(asyncResult));

        /// <summary>
        /// The XxxAsync operations differ from the Do operations only in signature: they take just
        /// the request.
        /// </summary>
        private PortSet<GetDiscoveryModeResponse, Exception> GetDiscoveryModeAsync(GetDiscoveryModeRequest request)
            => Call((channel, callback) => channel.BeginGetDiscoveryMode(request, callback, null), (channel, asyncResult) => channel.EndGetDiscoveryMode(asyncResult));

        private PortSet<SetDiscoveryModeResponse, Exception> SetDiscoveryModeAsync(SetDiscoveryModeRequest request)
            => Call((channel, callback) => channel.BeginSetDiscoveryMode(request, callback, null), (channel, asyncResult) => channel.EndSetDiscoveryMode(asyncResult));

        private PortSet<GetRemoteDiscoveryModeResponse, Exception> GetRemoteDiscoveryModeAsync(GetRemoteDiscoveryModeRequest request)
            => Call((channel, callback) => channel.BeginGetRemoteDiscoveryMode(request, callback, null), (channel, asyncResult) => channel.EndGetRemoteDiscoveryMode(asyncResult));

        private PortSet<SetRemoteDiscoveryModeResponse, Exception> SetRemoteDiscoveryModeAsync(SetRemoteDiscoveryModeRequest request)
            => Call((channel, callback) => channel.BeginSetRemoteDiscoveryMode(request, callback, null), (channel, asyncResult) => channel.EndSetRemoteDiscoveryMode(asyncResult));

        /// <summary>
        /// Operations that need no input build an empty request here, wrapping a new
        /// GetDPAddresses, so callers pass nothing.
        /// </summary>
        private PortSet<GetDPAddressesResponse, Exception> GetDPAddressesAsync()
            => Call((channel, callback) => channel.BeginGetDPAddresses(new GetDPAddressesRequest(new GetDPAddresses()), callback, null), (channel, asyncResult) => channel.EndGetDPAddresses(asyncResult));

        private PortSet<SetDPAddressesResponse, Exception> SetDPAddressesAsync(SetDPAddressesRequest request)
            => Call((channel, callback) => channel.BeginSetDPAddresses(request, callback, null), (channel, asyncResult) => channel.EndSetDPAddresses(asyncResult));

        /// <summary>
        /// GetUsers is built the same way as GetDPAddresses, with an empty GetUsers wrapped in its
        /// request.
        /// </summary>
        private PortSet<GetUsersResponse, Exception> GetUsersAsync()
            => Call((channel, callback) => channel.BeginGetUsers(new GetUsersRequest(new GetUsers()), callback, null), (channel, asyncResult) => channel.EndGetUsers(asyncResult));

        private PortSet<CreateUsersResponse, Exception> CreateUsersAsync(CreateUsersRequest request)
            => Call((channel, callback) => channel.BeginCreateUsers(request, callback, null), (channel, asyncResult) => channel.EndCreateUsers(asyncResult));

        private PortSet<DeleteUsersResponse, Exception> DeleteUsersAsync(DeleteUsersRequest request)
            => Call((channel, callback) => channel.BeginDeleteUsers(request, callback, null), (channel, asyncResult) => channel.EndDeleteUsers(asyncResult));

        private PortSet<SetUserResponse, Exception> SetUserAsync(SetUserRequest request)
            => Call((channel, callback) => channel.BeginSetUser(request, callback, null), (channel, asyncResult) => channel.EndSetUser(asyncResult));

        /// <summary>
        /// The WSDL URL and hostname reads also take no arguments and send an empty request body.
        /// </summary>
        private PortSet<GetWsdlUrlResponse, Exception> GetWsdlUrlAsync()
            => Call((channel, callback) => channel.BeginGetWsdlUrl(new GetWsdlUrlRequest(new GetWsdlUrl()), callback, null), (channel, asyncResult) => channel.EndGetWsdlUrl(asyncResult));

        private PortSet<GetCapabilitiesResponse, Exception> GetCapabilitiesAsync(GetCapabilitiesRequest request)
            => Call((channel, callback) => channel.BeginGetCapabilities(request, callback, null), (channel, asyncResult) => channel.EndGetCapabilities(asyncResult));

        private PortSet<GetHostnameResponse, Exception> GetHostnameAsync()
            => Call((channel, callback) => channel.BeginGetHostname(new GetHostnameRequest(new GetHostname()), callback, null), (channel, asyncResult) => channel.EndGetHostname(asyncResult));

        private PortSet<SetHostnameResponse, Exception> SetHostnameAsync(SetHostnameRequest request)
            => Call((channel, callback) => channel.BeginSetHostname(request, callback, null), (channel, asyncResult) => channel.EndSetHostname(asyncResult));

        /// <summary>The client's channels as the ONVIF 1.1 device service offers them.</summary>
        private DeviceChannelsV11 Channel_V11
        {
            // A new wrapper is made on every read. It holds only a reference to this client, so it
            // carries no state between calls, and every operation still goes through this client's
            // Call and factory.
            get { return new DeviceChannelsV11(this); }
        }

        /// <summary>The device service's operations that SecurityCalls calls, as ports.</summary>
        private class DeviceChannelsV11
        {
            /// <summary>
            /// This is the client whose Call, and therefore whose DeviceChannelFactory, every
            /// operation here uses.
            /// </summary>
            private readonly DeviceClientCcr m_owner;

            public DeviceChannelsV11(DeviceClientCcr owner)
            {
                m_owner = owner;
            }

            /// <summary>
            /// Returns the same instance, so callers can write Channel_V11.IDevice_Channel.X and
            /// reach the operations below.
            /// </summary>
            public DeviceChannelsV11 IDevice_Channel
            {
                get { return this; }
            }

            /// <summary>
            /// Each security operation runs as its own Call on the owner, so it gets a fresh
            /// channel that is closed once the response or fault arrives.
            /// </summary>
            public PortSet<SetIPAddressFilterResponse, Exception> SetIPAddressFilterCcr(SetIPAddressFilterRequest request)
                => m_owner.Call((channel, callback) => channel.BeginSetIPAddressFilter(request, callback, null), (channel, asyncResult) => channel.EndSetIPAddressFilter(asyncResult));

            public PortSet<AddIPAddressFilterResponse, Exception> AddIPAddressFilterCcr(AddIPAddressFilterRequest request)
                => m_owner.Call((channel, callback) => channel.BeginAddIPAddressFilter(request, callback, null), (channel, asyncResult) => channel.EndAddIPAddressFilter(asyncResult));

            public PortSet<RemoveIPAddressFilterResponse, Exception> RemoveIPAddressFilterCcr(RemoveIPAddressFilterRequest request)
                => m_owner.Call((channel, callback) => channel.BeginRemoveIPAddressFilter(request, callback, null), (channel, asyncResult) => channel.EndRemoveIPAddressFilter(asyncResult));

            public PortSet<GetAccessPolicyResponse, Exception> GetAccessPolicyCcr(GetAccessPolicyRequest request)
                => m_owner.Call((channel, callback) => channel.BeginGetAccessPolicy(request, callback, null), (channel, asyncResult) => channel.EndGetAccessPolicy(asyncResult));

            public PortSet<SetAccessPolicyResponse, Exception> SetAccessPolicyCcr(SetAccessPolicyRequest request)
                => m_owner.Call((channel, callback) => channel.BeginSetAccessPolicy(request, callback, null), (channel, asyncResult) => channel.EndSetAccessPolicy(asyncResult));

            /// <summary>
            /// Certificate creation, listing, status, deletion, PKCS#10 and loading all take the
            /// same route. None of them shares a channel with the others.
            /// </summary>
            public PortSet<CreateCertificateResponse, Exception> CreateCertificateCcr(CreateCertificateRequest request)
                => m_owner.Call((channel, callback) => channel.BeginCreateCertificate(request, callback, null), (channel, asyncResult) => channel.EndCreateCertificate(asyncResult));

            public PortSet<GetCertificatesResponse, Exception> GetCertificatesCcr(GetCertificatesRequest request)
                => m_owner.Call((channel, callback) => channel.BeginGetCertificates(request, callback, null), (channel, asyncResult) => channel.EndGetCertificates(asyncResult));

            public PortSet<GetCertificatesStatusResponse, Exception> GetCertificatesStatusCcr(GetCertificatesStatusRequest request)
                => m_owner.Call((channel, callback) => channel.BeginGetCertificatesStatus(request, callback, null), (channel, asyncResult) => channel.EndGetCertificatesStatus(asyncResult));

            public PortSet<SetCertificatesStatusResponse, Exception> SetCertificatesStatusCcr(SetCertificatesStatusRequest request)
                => m_owner.Call((channel, callback) => channel.BeginSetCertificatesStatus(request, callback, null), (channel, asyncResult) => channel.EndSetCertificatesStatus(asyncResult));

            public PortSet<DeleteCertificatesResponse, Exception> DeleteCertificatesCcr(DeleteCertificatesRequest request)
                => m_owner.Call((channel, callback) => channel.BeginDeleteCertificates(request, callback, null), (channel, asyncResult) => channel.EndDeleteCertificates(asyncResult));

            public PortSet<GetPkcs10RequestResponse, Exception> GetPkcs10RequestCcr(GetPkcs10RequestRequest request)
                => m_owner.Call((channel, callback) => channel.BeginGetPkcs10Request(request, callback, null), (channel, asyncResult) => channel.EndGetPkcs10Request(asyncResult));

            public PortSet<LoadCertificatesResponse, Exception> LoadCertificatesCcr(LoadCertificatesRequest request)
                => m_owner.Call((channel, callback) => channel.BeginLoadCertificates(request, callback, null), (channel, asyncResult) => channel.EndLoadCertificates(asyncResult));

            /// <summary>
            /// The client certificate mode get/set pair completes the security operations, with the
            /// same port-per-call behaviour.
            /// </summary>
            public PortSet<GetClientCertificateModeResponse, Exception> GetClientCertificateModeCcr(GetClientCertificateModeRequest request)
                => m_owner.Call((channel, callback) => channel.BeginGetClientCertificateMode(request, callback, null), (channel, asyncResult) => channel.EndGetClientCertificateMode(asyncResult));

            public PortSet<SetClientCertificateModeResponse, Exception> SetClientCertificateModeCcr(SetClientCertificateModeRequest request)
                => m_owner.Call((channel, callback) => channel.BeginSetClientCertificateMode(request, callback, null), (channel, asyncResult) => channel.EndSetClientCertificateMode(asyncResult));

        }

        /// <summary>The client whose credentials the relay operations are made with.</summary>
        private DeviceClientCcr Owner
        {
            // Returns this client itself, so credentials and channels for relay operations come
            // from the same connect parameters as the direct calls.
            get { return this; }
        }

        /// <summary>The connect parameters' user and password.</summary>
        private NetworkCredential Credentials
        {
            // With no connect parameters the result is null. Otherwise a new NetworkCredential is
            // built on every read, so changes to ConnectParams show up on the next read.
            get { return ConnectParams == null ? null : new NetworkCredential(ConnectParams.UserName, ConnectParams.Password); }
        }

        private TimeSpan SendTimeout
        {
            // Every relay channel uses the same send timeout, the one ClientBuilder sets for ONVIF
            // WCF calls.
            get { return ClientBuilder.OnvifWCFSendTimeout; }
        }

        /// <summary>The address of each service this client knows, by service name.</summary>
        private Dictionary<string, string> EndpointAddresses
        {
            // Only the device service is known, under the key "Device". A new dictionary is built
            // on every read, so callers that change it don't affect later reads.
            get { return new Dictionary<string, string> { { "Device", ServiceAddress } }; }
        }

        /// <summary>
        /// A channel to <paramref name="endpoint"/> with the given send timeout: from the client's
        /// factory when that is its address, else from a factory built for it with the same
        /// connect parameters.
        /// </summary>
        private TChannel CreateChannelWithEndpoint<TContract, TChannel>(DispatcherQueue dispatcherQueue, TimeSpan sendTimeout, Uri endpoint)
        {
            // The cast to object lets the type pattern test DeviceChannelFactory against
            // ChannelFactory<TChannel>. Example: when TChannel is DeviceChannel and endpoint
            // equals the factory's address URI, the existing factory is used. A different TChannel
            // or a different address builds a new factory with ConnectParams and no WS-Addressing.
            var factory = (object)DeviceChannelFactory is ChannelFactory<TChannel> own && own.Endpoint.Address.Uri == endpoint
                ? own
                : ClientBuilder.BuildChannelFactory<TChannel>(ConnectParams, endpoint.ToString(), false);
            // The timeout is set on the binding of whichever factory was chosen, before
            // CreateChannel, so the channel returned uses it.
            factory.Endpoint.Binding.SendTimeout = sendTimeout;
            return factory.CreateChannel();
        }
    }
}
