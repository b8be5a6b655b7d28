/*
 * Starts one device call per method on a fresh channel and reports its outcome by invoking a
 * completion handler that each call takes from DerivedCompletion. Each XxxAsync passes
 * StartEventAsync three lambdas: the Begin call, the matching End call, and a raise step. The
 * raise step wraps the response, or for interfaces and protocols the array it carries, in the
 * matching XxxCompletedEventArgs. StartEventAsync takes the handler first, then begins the call,
 * and waits for completion on a thread-pool wait rather than an AsyncCallback. End, the channel
 * close and the handler call all run on that pool thread.
 */
using System;
using System.Threading;
using ONVIFCommunicationLayer.ServiceWrappers;
using OnvifServicesLatest.Device;

namespace ONVIFCommunicationLayer.Device
{
    /// <summary>
    /// The event-based calls the root DeviceClientCcr.cs makes (XxxAsync, completed through the
    /// handler its iterator made with Arbiter.FromHandler and handed to DerivedErrorCallback): the
    /// call runs on its own channel and raises that handler with XxxCompletedEventArgs.
    /// </summary>
    public partial class DeviceClientCcr
    {
        /// <summary>
        /// The raise lambda puts the whole response in the one-element results array only when e is
        /// null. On failure the array holds null and e travels as the error, with cancelled false
        /// and no user state.
        /// </summary>
        private void GetDNSAsync(GetDNSRequest request) { StartEventAsync<GetDNSResponse, GetDNSCompletedEventHandler>(channel => channel.BeginGetDNS(request, null, null), (channel, ar) => channel.EndGetDNS(ar), (handler, r, e) => handler(this, new GetDNSCompletedEventArgs(new object[] { e == null ? (object)(r) : null }, e, false, null))); }
        private void GetDynamicDNSAsync(GetDynamicDNSRequest request) { StartEventAsync<GetDynamicDNSResponse, GetDynamicDNSCompletedEventHandler>(channel => channel.BeginGetDynamicDNS(request, null, null), (channel, ar) => channel.EndGetDynamicDNS(ar), (handler, r, e) => handler(this, new GetDynamicDNSCompletedEventArgs(new object[] { e == null ? (object)(r) : null }, e, false, null))); }
        private void GetNTPAsync(GetNTPRequest request) { StartEventAsync<GetNTPResponse, GetNTPCompletedEventHandler>(channel => channel.BeginGetNTP(request, null, null), (channel, ar) => channel.EndGetNTP(ar), (handler, r, e) => handler(this, new GetNTPCompletedEventArgs(new object[] { e == null ? (object)(r) : null }, e, false, null))); }
        private void GetNetworkDefaultGatewayAsync(GetNetworkDefaultGatewayRequest request) { StartEventAsync<GetNetworkDefaultGatewayResponse, GetNetworkDefaultGatewayCompletedEventHandler>(channel => channel.BeginGetNetworkDefaultGateway(request, null, null), (channel, ar) => channel.EndGetNetworkDefaultGateway(ar), (handler, r, e) => handler(this, new GetNetworkDefaultGatewayCompletedEventArgs(new object[] { e == null ? (object)(r) : null }, e, false, null))); }
        private void GetZeroConfigurationAsync(GetZeroConfigurationRequest request) { StartEventAsync<GetZeroConfigurationResponse, GetZeroConfigurationCompletedEventHandler>(channel => channel.BeginGetZeroConfiguration(request, null, null), (channel, ar) => channel.EndGetZeroConfiguration(ar), (handler, r, e) => handler(this, new GetZeroConfigurationCompletedEventArgs(new object[] { e == null ? (object)(r) : null }, e, false, null))); }
        /// <summary>
        /// Unlike the DNS and NTP calls, the results slot carries r?.NetworkInterfaces rather than
        /// the response, so a null response gives null there even without an error.
        /// </summary>
        private void GetNetworkInterfacesAsync(GetNetworkInterfacesRequest request) { StartEventAsync<GetNetworkInterfacesResponse, GetNetworkInterfacesCompletedEventHandler>(channel => channel.BeginGetNetworkInterfaces(request, null, null), (channel, ar) => channel.EndGetNetworkInterfaces(ar), (handler, r, e) => handler(this, new GetNetworkInterfacesCompletedEventArgs(new object[] { e == null ? (object)(r?.NetworkInterfaces) : null }, e, false, null))); }
        /// <summary>
        /// Same unwrapping as GetNetworkInterfacesAsync: the handler sees the NetworkProtocols
        /// array, or null when the response is null or e is set.
        /// </summary>
        private void GetNetworkProtocolsAsync(GetNetworkProtocolsRequest request) { StartEventAsync<GetNetworkProtocolsResponse, GetNetworkProtocolsCompletedEventHandler>(channel => channel.BeginGetNetworkProtocols(request, null, null), (channel, ar) => channel.EndGetNetworkProtocols(ar), (handler, r, e) => handler(this, new GetNetworkProtocolsCompletedEventArgs(new object[] { e == null ? (object)(r?.NetworkProtocols) : null }, e, false, null))); }
        /// <summary>
        /// The Set calls all report the whole response object, the same way the plain Get calls
        /// above do.
        /// </summary>
        private void SetDNSAsync(SetDNSRequest request) { StartEventAsync<SetDNSResponse, SetDNSCompletedEventHandler>(channel => channel.BeginSetDNS(request, null, null), (channel, ar) => channel.EndSetDNS(ar), (handler, r, e) => handler(this, new SetDNSCompletedEventArgs(new object[] { e == null ? (object)(r) : null }, e, false, null))); }
        private void SetDynamicDNSAsync(SetDynamicDNSRequest request) { StartEventAsync<SetDynamicDNSResponse, SetDynamicDNSCompletedEventHandler>(channel => channel.BeginSetDynamicDNS(request, null, null), (channel, ar) => channel.EndSetDynamicDNS(ar), (handler, r, e) => handler(this, new SetDynamicDNSCompletedEventArgs(new object[] { e == null ? (object)(r) : null }, e, false, null))); }
        private void SetHostnameFromDHCPAsync(SetHostnameFromDHCPRequest request) { StartEventAsync<SetHostnameFromDHCPResponse, SetHostnameFromDHCPCompletedEventHandler>(channel => channel.BeginSetHostnameFromDHCP(request, null, null), (channel, ar) => channel.EndSetHostnameFromDHCP(ar), (handler, r, e) => handler(this, new SetHostnameFromDHCPCompletedEventArgs(new object[] { e == null ? (object)(r) : null }, e, false, null))); }
        private void SetHostnameAsync(SetHostnameRequest request) { StartEventAsync<SetHostnameResponse, SetHostnameCompletedEventHandler>(channel => channel.BeginSetHostname(request, null, null), (channel, ar) => channel.EndSetHostname(ar), (handler, r, e) => handler(this, new SetHostnameCompletedEventArgs(new object[] { e == null ? (object)(r) : null }, e, false, null))); }
        private void SetNTPAsync(SetNTPRequest request) { StartEventAsync<SetNTPResponse, SetNTPCompletedEventHandler>(channel => channel.BeginSetNTP(request, null, null), (channel, ar) => channel.EndSetNTP(ar), (handler, r, e) => handler(this, new SetNTPCompletedEventArgs(new object[] { e == null ? (object)(r) : null }, e, false, null))); }
        private void SetNetworkDefaultGatewayAsync(SetNetworkDefaultGatewayRequest request) { StartEventAsync<SetNetworkDefaultGatewayResponse, SetNetworkDefaultGatewayCompletedEventHandler>(channel => channel.BeginSetNetworkDefaultGateway(request, null, null), (channel, ar) => channel.EndSetNetworkDefaultGateway(ar), (handler, r, e) => handler(this, new SetNetworkDefaultGatewayCompletedEventArgs(new object[] { e == null ? (object)(r) : null }, e, false, null))); }
        private void SetNetworkInterfacesAsync(SetNetworkInterfacesRequest request) { StartEventAsync<SetNetworkInterfacesResponse, SetNetworkInterfacesCompletedEventHandler>(channel => channel.BeginSetNetworkInterfaces(request, null, null), (channel, ar) => channel.EndSetNetworkInterfaces(ar), (handler, r, e) => handler(this, new SetNetworkInterfacesCompletedEventArgs(new object[] { e == null ? (object)(r) : null }, e, false, null))); }
        private void SetNetworkProtocolsAsync(SetNetworkProtocolsRequest request) { StartEventAsync<SetNetworkProtocolsResponse, SetNetworkProtocolsCompletedEventHandler>(channel => channel.BeginSetNetworkProtocols(request, null, null), (channel, ar) => channel.EndSetNetworkProtocols(ar), (handler, r, e) => handler(this, new SetNetworkProtocolsCompletedEventArgs(new object[] { e == null ? (object)(r) : null }, e, false, null))); }
        private void SetZeroConfigurationAsync(SetZeroConfigurationRequest request) { StartEventAsync<SetZeroConfigurationResponse, SetZeroConfigurationCompletedEventHandler>(channel => channel.BeginSetZeroConfiguration(request, null, null), (channel, ar) => channel.EndSetZeroConfiguration(ar), (handler, r, e) => handler(this, new SetZeroConfigurationCompletedEventArgs(new object[] { e == null ? (object)(r) : null }, e, false, null))); }

        /// <summary>
        /// THandler is the event handler type that the raise lambda calls. The class constraint
        /// lets the taken handler be cast with as, so a handler of another type yields null instead
        /// of an InvalidCastException.
        /// </summary>
        private void StartEventAsync<TResponse, THandler>(Func<DeviceChannel, IAsyncResult> begin, Func<DeviceChannel, IAsyncResult, TResponse> end,
            Action<THandler, TResponse, Exception> raise) where THandler : class
        {
            // The handler is taken before any channel is created, so a missing or mismatched
            // handler throws here with no request sent and no channel to close.
            var handler = DerivedCompletion.Take() as THandler;
            if (handler == null)
                throw new InvalidOperationException("No completion handler was made for " + typeof(THandler).Name + ".");
            // A new channel is made for every call. It is closed in the wait callback after
            // success and handed to CloseServiceChannel after failure.
            var channel = DeviceChannelFactory.CreateChannel();
            // Begin gets no AsyncCallback and no state, so completion is seen only through the
            // AsyncWaitHandle registered below.
            var asyncResult = begin(channel);
            // A timeout of -1 waits with no limit, so timedOut is never true and is not checked.
            // With executeOnlyOnce set to true, the wait is unregistered after its single signal.
            ThreadPool.RegisterWaitForSingleObject(asyncResult.AsyncWaitHandle, (state, timedOut) =>
            {
                // These defaults stay in place on failure, so the raise step then gets
                // default(TResponse) together with the exception.
                TResponse response = default(TResponse);
                Exception error = null;
                try
                {
                    // If Close throws after End succeeded, response is already set but error is
                    // set too. The raise lambdas test e first, so they put null in the results
                    // array and the response that was read is not reported.
                    response = end(channel, asyncResult);
                    channel.Close();
                }
                catch (Exception e)
                {
                    error = e;
                    // Closed, not aborted, after a fault reply (aborted only when it cannot close):
                    // under Mono an abort also aborts the factory's shared transport, and every
                    // later call of this client would fail.
                    CcrServiceHelpers.CloseServiceChannel(channel);
                }
                // This runs outside the try and after the channel has been dealt with, so exactly
                // one raise follows each begun call, whichever way it ended.
                raise(handler, response, error);
            }, null, -1, true);
        }
    }
}
