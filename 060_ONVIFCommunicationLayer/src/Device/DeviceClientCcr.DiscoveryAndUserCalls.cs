/*
 * Exposes ONVIF device-service operations for discovery mode, remote discovery, discovery proxy
 * addresses, endpoint reference, users, WSDL URL, capabilities and hostname as CCR port-based
 * asynchronous calls. Each public method creates a result port, schedules a task on the class's
 * DispatcherQueue that hands a wrapped request and a private iterator to
 * CcrHelpers.InvokeWithRetry, and returns the port at once. Each private iterator resolves the
 * service URL, builds a transport client with WS-Security settings for that URL and waits on the
 * transport's result. It then records any auth ticket with OnvifClientCcr and posts the response,
 * the exception, or a UnitDriverException for an unexpected result.
 */
namespace ONVIFCommunicationLayer.Device
{
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using Microsoft.Ccr.Core;
    using OnvifServicesLatest;
    using OnvifServicesLatest.Device;
    using UnitDriverBase;

    public partial class DeviceClientCcr
    {
        /// <summary>Asynchronous execution of GetDiscoveryMode()</summary>
        /// <param name="request">Wrapper type for operation call arguments</param>
        public PortSet<GetDiscoveryModeResponse, Exception> GetDiscoveryModeCcr(GetDiscoveryMode request)
        {
            // The port carries the success payload or an Exception. Each run of the internal
            // method posts exactly one item to whatever port it is given, so a caller should
            // listen for both item types.
            PortSet<GetDiscoveryModeResponse, Exception> resultPort = new PortSet<GetDiscoveryModeResponse, Exception>();
            // Activation only queues the work, so the remote call may not have started when this
            // method returns. The caller's argument is wrapped into GetDiscoveryModeRequest, and
            // the private iterator is passed as a delegate, so CcrHelpers.InvokeWithRetry controls
            // when that iterator runs.
            Arbiter.Activate(this.DispatcherQueue, new SafeIterativeTask(delegate
            { return (IEnumerator<ITask>)CcrHelpers.InvokeWithRetry<GetDiscoveryModeRequest, GetDiscoveryModeResponse>(new GetDiscoveryModeRequest(request), resultPort, new CcrHelpers.CcrInternalRequestDelegate<GetDiscoveryModeRequest, GetDiscoveryModeResponse>(this.GetDiscoveryModeCcrInternal), this.DispatcherQueue); }));
            // The port is returned before any result exists. Callers attach a receiver to it to
            // learn the outcome rather than reading a return value.
            return resultPort;
        }

        /// <summary>
        /// Runs as a CCR iterator and reports every outcome by posting to resultPort. Nothing is
        /// returned to the code that scheduled it.
        /// </summary>
        private IEnumerator<ITask> GetDiscoveryModeCcrInternal(GetDiscoveryModeRequest request, PortSet<GetDiscoveryModeResponse, Exception> resultPort)
        {
            // The URL is read once into a local, so the endpoint, the WS-Security settings and the
            // ticket key all use the same address. This holds even if a later getServiceUrl call
            // would return a different one.
            string serviceAddress = this.getServiceUrl();
            // A new transport client is built on every run, so no client state carries over
            // between runs. Its security argument comes from PerformWsSecurityAuthentication for
            // this exact address.
            Device xportClient = new Device(this.channelBinding, this.channelConnectParams, new EndpointAddress(serviceAddress), this.PerformWsSecurityAuthentication(serviceAddress));
            // The transport call returns a ResultPort instead of blocking, and nothing has been
            // received yet at this point.
            ResultPort result = xportClient.GetDiscoveryModeCcr(request);
            // Yielding hands the result to the CCR scheduler. The Test calls below rely on the
            // result holding an item once the iterator resumes.
            yield return result;

            // Test succeeds only when the result holds the expected response type. An Exception
            // held by the result falls through to the next branch.
            if (result.Test(out GetDiscoveryModeResponse response))
            {
                // The client exposes a ticket only if authentication produced one. When it is
                // null, this run leaves the stored tickets alone.
                if (xportClient.Authticket != null)
                {
                    // The ticket is stored under ServiceType.DEVICE and this address before the
                    // response is posted. A handler that reacts to the response and starts another
                    // call can therefore already rely on it. A failed call stores no ticket.
                    this.OnvifClientCcr.SetTicketForServiceWithOtherAuthAddress(ServiceType.DEVICE, serviceAddress, xportClient.Authticket);
                }

                // The whole response object is posted, so callers unpack its fields themselves.
                resultPort.Post(response);
            }
            else if (result.Test(out Exception exception))
            {
                // The exception is forwarded as a port item, not thrown, so the caller's Exception
                // receiver handles it.
                resultPort.Post(exception);
            }
            else
            {
                // This branch is reached when the result holds neither expected type. The message
                // joins the result's ResultType, the operation name from nameof (here
                // "GetDiscoveryMode") and the full names of the two expected types. This gives
                // text of the form: Invalid response type '…' for operation GetDiscoveryMode.
                // Expected '…GetDiscoveryModeResponse' or 'System.Exception'.
                resultPort.Post(
                    new UnitDriverBase.UnitDriverException(
                        "Invalid response type '" + result.ResultType + "' for operation " +
                        nameof(OnvifServicesLatest.Device.GetDiscoveryMode) +
                        ". Expected '" + typeof(GetDiscoveryModeResponse) + "' or '" + typeof(Exception) + "'."));
            }
        }

        /// <summary>Asynchronous execution of SetDiscoveryMode()</summary>
        /// <param name="request">Wrapper type for operation call arguments</param>
        public PortSet<SetDiscoveryModeResponse, Exception> SetDiscoveryModeCcr(SetDiscoveryMode request)
        {
            // Same scheduling as GetDiscoveryModeCcr, with a SetDiscoveryModeResponse item as the
            // success signal.
            PortSet<SetDiscoveryModeResponse, Exception> resultPort = new PortSet<SetDiscoveryModeResponse, Exception>();
            // The caller's SetDiscoveryMode object is wrapped into SetDiscoveryModeRequest and
            // handed to InvokeWithRetry. The internal method receives its request from that
            // helper, not from this method.
            Arbiter.Activate(this.DispatcherQueue, new SafeIterativeTask(delegate
            { return (IEnumerator<ITask>)CcrHelpers.InvokeWithRetry<SetDiscoveryModeRequest, SetDiscoveryModeResponse>(new SetDiscoveryModeRequest(request), resultPort, new CcrHelpers.CcrInternalRequestDelegate<SetDiscoveryModeRequest, SetDiscoveryModeResponse>(this.SetDiscoveryModeCcrInternal), this.DispatcherQueue); }));
            return resultPort;
        }

        /// <summary>
        /// Follows the same steps as GetDiscoveryModeCcrInternal. Only the transport call and the
        /// expected response type differ.
        /// </summary>
        private IEnumerator<ITask> SetDiscoveryModeCcrInternal(SetDiscoveryModeRequest request, PortSet<SetDiscoveryModeResponse, Exception> resultPort)
        {
            // Resolved on each run, so a service URL change between calls takes effect on the next
            // run.
            string serviceAddress = this.getServiceUrl();
            Device xportClient = new Device(this.channelBinding, this.channelConnectParams, new EndpointAddress(serviceAddress), this.PerformWsSecurityAuthentication(serviceAddress));
            // The wrapper goes to the transport unchanged, so any adjustment to the request has to
            // happen before this line.
            ResultPort result = xportClient.SetDiscoveryModeCcr(request);
            yield return result;

            if (result.Test(out SetDiscoveryModeResponse response))
            {
                if (xportClient.Authticket != null)
                {
                    // A set operation also records the ticket, keeping the stored ticket for the
                    // device address current whether the last call read or changed settings.
                    this.OnvifClientCcr.SetTicketForServiceWithOtherAuthAddress(ServiceType.DEVICE, serviceAddress, xportClient.Authticket);
                }

                resultPort.Post(response);
            }
            else if (result.Test(out Exception exception))
            {
                // The posted exception is the one the transport produced, with no wrapping or
                // extra context added.
                resultPort.Post(exception);
            }
            else
            {
                // nameof yields "SetDiscoveryMode" here. That is the only thing telling this
                // failure apart from the Get variant, since the rest of the code is identical.
                resultPort.Post(
                    new UnitDriverBase.UnitDriverException(
                        "Invalid response type '" + result.ResultType + "' for operation " +
                        nameof(OnvifServicesLatest.Device.SetDiscoveryMode) +
                        ". Expected '" + typeof(SetDiscoveryModeResponse) + "' or '" + typeof(Exception) + "'."));
            }
        }

        /// <summary>Asynchronous execution of GetRemoteDiscoveryMode()</summary>
        /// <param name="request">Wrapper type for operation call arguments</param>
        public PortSet<GetRemoteDiscoveryModeResponse, Exception> GetRemoteDiscoveryModeCcr(GetRemoteDiscoveryMode request)
        {
            // Same port shape as the local discovery-mode calls, with
            // GetRemoteDiscoveryModeResponse as the success item.
            PortSet<GetRemoteDiscoveryModeResponse, Exception> resultPort = new PortSet<GetRemoteDiscoveryModeResponse, Exception>();
            // The delegate binds GetRemoteDiscoveryModeCcrInternal. The generic arguments of
            // InvokeWithRetry must match both the request wrapper and the port's success type.
            Arbiter.Activate(this.DispatcherQueue, new SafeIterativeTask(delegate
            { return (IEnumerator<ITask>)CcrHelpers.InvokeWithRetry<GetRemoteDiscoveryModeRequest, GetRemoteDiscoveryModeResponse>(new GetRemoteDiscoveryModeRequest(request), resultPort, new CcrHelpers.CcrInternalRequestDelegate<GetRemoteDiscoveryModeRequest, GetRemoteDiscoveryModeResponse>(this.GetRemoteDiscoveryModeCcrInternal), this.DispatcherQueue); }));
            return resultPort;
        }

        /// <summary>
        /// Follows the common internal pattern for the remote discovery read.
        /// </summary>
        private IEnumerator<ITask> GetRemoteDiscoveryModeCcrInternal(GetRemoteDiscoveryModeRequest request, PortSet<GetRemoteDiscoveryModeResponse, Exception> resultPort)
        {
            // Remote discovery mode is requested from the same device service URL as every other
            // call here, not from a separate address.
            string serviceAddress = this.getServiceUrl();
            Device xportClient = new Device(this.channelBinding, this.channelConnectParams, new EndpointAddress(serviceAddress), this.PerformWsSecurityAuthentication(serviceAddress));
            ResultPort result = xportClient.GetRemoteDiscoveryModeCcr(request);
            yield return result;

            if (result.Test(out GetRemoteDiscoveryModeResponse response))
            {
                if (xportClient.Authticket != null)
                {
                    // The ticket is keyed by ServiceType.DEVICE as in every method of this class,
                    // so all these operations share one ticket entry per address.
                    this.OnvifClientCcr.SetTicketForServiceWithOtherAuthAddress(ServiceType.DEVICE, serviceAddress, xportClient.Authticket);
                }

                resultPort.Post(response);
            }
            else if (result.Test(out Exception exception))
            {
                resultPort.Post(exception);
            }
            else
            {
                // The message names GetRemoteDiscoveryMode, which separates it from the local
                // GetDiscoveryMode failure.
                resultPort.Post(
                    new UnitDriverBase.UnitDriverException(
                        "Invalid response type '" + result.ResultType + "' for operation " +
                        nameof(OnvifServicesLatest.Device.GetRemoteDiscoveryMode) +
                        ". Expected '" + typeof(GetRemoteDiscoveryModeResponse) + "' or '" + typeof(Exception) + "'."));
            }
        }

        /// <summary>Asynchronous execution of SetRemoteDiscoveryMode()</summary>
        /// <param name="request">Wrapper type for operation call arguments</param>
        public PortSet<SetRemoteDiscoveryModeResponse, Exception> SetRemoteDiscoveryModeCcr(SetRemoteDiscoveryMode request)
        {
            // Schedules the remote discovery write, with SetRemoteDiscoveryModeResponse as the
            // success item.
            PortSet<SetRemoteDiscoveryModeResponse, Exception> resultPort = new PortSet<SetRemoteDiscoveryModeResponse, Exception>();
            // The caller's SetRemoteDiscoveryMode object is wrapped here. The internal delegate
            // receives the wrapped form.
            Arbiter.Activate(this.DispatcherQueue, new SafeIterativeTask(delegate
            { return (IEnumerator<ITask>)CcrHelpers.InvokeWithRetry<SetRemoteDiscoveryModeRequest, SetRemoteDiscoveryModeResponse>(new SetRemoteDiscoveryModeRequest(request), resultPort, new CcrHelpers.CcrInternalRequestDelegate<SetRemoteDiscoveryModeRequest, SetRemoteDiscoveryModeResponse>(this.SetRemoteDiscoveryModeCcrInternal), this.DispatcherQueue); }));
            return resultPort;
        }

        /// <summary>
        /// Posts exactly one item per run: the response, the transport exception, or a
        /// UnitDriverException.
        /// </summary>
        private IEnumerator<ITask> SetRemoteDiscoveryModeCcrInternal(SetRemoteDiscoveryModeRequest request, PortSet<SetRemoteDiscoveryModeResponse, Exception> resultPort)
        {
            string serviceAddress = this.getServiceUrl();
            Device xportClient = new Device(this.channelBinding, this.channelConnectParams, new EndpointAddress(serviceAddress), this.PerformWsSecurityAuthentication(serviceAddress));
            // The remote discovery write goes through the same transport client type as every
            // other operation here.
            ResultPort result = xportClient.SetRemoteDiscoveryModeCcr(request);
            yield return result;

            if (result.Test(out SetRemoteDiscoveryModeResponse response))
            {
                if (xportClient.Authticket != null)
                {
                    // Stored before the post so that follow-up calls issued from the response
                    // handler can use the ticket.
                    this.OnvifClientCcr.SetTicketForServiceWithOtherAuthAddress(ServiceType.DEVICE, serviceAddress, xportClient.Authticket);
                }

                resultPort.Post(response);
            }
            else if (result.Test(out Exception exception))
            {
                resultPort.Post(exception);
            }
            else
            {
                // The expected-type text names SetRemoteDiscoveryModeResponse, which helps match a
                // failure to this call.
                resultPort.Post(
                    new UnitDriverBase.UnitDriverException(
                        "Invalid response type '" + result.ResultType + "' for operation " +
                        nameof(OnvifServicesLatest.Device.SetRemoteDiscoveryMode) +
                        ". Expected '" + typeof(SetRemoteDiscoveryModeResponse) + "' or '" + typeof(Exception) + "'."));
            }
        }

        /// <summary>Asynchronous execution of GetDPAddresses()</summary>
        /// <param name="request">Wrapper type for operation call arguments</param>
        public PortSet<NetworkHost[], Exception> GetDPAddressesCcr(GetDPAddresses request)
        {
            // Unlike most methods here, the port's success type is the NetworkHost array itself
            // rather than the response wrapper, so callers receive the addresses directly.
            PortSet<NetworkHost[], Exception> resultPort = new PortSet<NetworkHost[], Exception>();
            // The second generic argument of InvokeWithRetry is NetworkHost[] to match the port,
            // and the internal delegate's signature must use the same type.
            Arbiter.Activate(this.DispatcherQueue, new SafeIterativeTask(delegate
            { return (IEnumerator<ITask>)CcrHelpers.InvokeWithRetry<GetDPAddressesRequest, NetworkHost[]>(new GetDPAddressesRequest(request), resultPort, new CcrHelpers.CcrInternalRequestDelegate<GetDPAddressesRequest, NetworkHost[]>(this.GetDPAddressesCcrInternal), this.DispatcherQueue); }));
            return resultPort;
        }

        /// <summary>
        /// Takes a port typed on NetworkHost[], while the transport still delivers a
        /// GetDPAddressesResponse, so this method does the unwrapping.
        /// </summary>
        private IEnumerator<ITask> GetDPAddressesCcrInternal(GetDPAddressesRequest request, PortSet<NetworkHost[], Exception> resultPort)
        {
            string serviceAddress = this.getServiceUrl();
            Device xportClient = new Device(this.channelBinding, this.channelConnectParams, new EndpointAddress(serviceAddress), this.PerformWsSecurityAuthentication(serviceAddress));
            ResultPort result = xportClient.GetDPAddressesCcr(request);
            yield return result;

            // The test still checks for the wrapper type GetDPAddressesResponse. Only the posted
            // item is unwrapped.
            if (result.Test(out GetDPAddressesResponse response))
            {
                if (xportClient.Authticket != null)
                {
                    this.OnvifClientCcr.SetTicketForServiceWithOtherAuthAddress(ServiceType.DEVICE, serviceAddress, xportClient.Authticket);
                }

                // Only the DPAddress array is posted. The item is whatever that property holds,
                // which, being an array reference, may be null.
                resultPort.Post(response.DPAddress);
            }
            else if (result.Test(out Exception exception))
            {
                resultPort.Post(exception);
            }
            else
            {
                // The message names GetDPAddressesResponse, the type tested for, not the
                // NetworkHost array the caller expects.
                resultPort.Post(
                    new UnitDriverBase.UnitDriverException(
                        "Invalid response type '" + result.ResultType + "' for operation " +
                        nameof(OnvifServicesLatest.Device.GetDPAddresses) +
                        ". Expected '" + typeof(GetDPAddressesResponse) + "' or '" + typeof(Exception) + "'."));
            }
        }

        /// <summary>Asynchronous execution of SetDPAddresses()</summary>
        /// <param name="request">Wrapper type for operation call arguments</param>
        public PortSet<SetDPAddressesResponse, Exception> SetDPAddressesCcr(NetworkHost[] request)
        {
            // Takes the NetworkHost array directly instead of an operation object. No check is
            // made on the array before it is wrapped.
            PortSet<SetDPAddressesResponse, Exception> resultPort = new PortSet<SetDPAddressesResponse, Exception>();
            // The array is wrapped into SetDPAddressesRequest. The success item is the full
            // SetDPAddressesResponse, not an array, so this is asymmetric with GetDPAddressesCcr.
            Arbiter.Activate(this.DispatcherQueue, new SafeIterativeTask(delegate
            { return (IEnumerator<ITask>)CcrHelpers.InvokeWithRetry<SetDPAddressesRequest, SetDPAddressesResponse>(new SetDPAddressesRequest(request), resultPort, new CcrHelpers.CcrInternalRequestDelegate<SetDPAddressesRequest, SetDPAddressesResponse>(this.SetDPAddressesCcrInternal), this.DispatcherQueue); }));
            return resultPort;
        }

        /// <summary>
        /// Follows the common internal pattern for writing the discovery proxy addresses.
        /// </summary>
        private IEnumerator<ITask> SetDPAddressesCcrInternal(SetDPAddressesRequest request, PortSet<SetDPAddressesResponse, Exception> resultPort)
        {
            string serviceAddress = this.getServiceUrl();
            Device xportClient = new Device(this.channelBinding, this.channelConnectParams, new EndpointAddress(serviceAddress), this.PerformWsSecurityAuthentication(serviceAddress));
            // The addresses travel inside the request wrapper built by the public method.
            ResultPort result = xportClient.SetDPAddressesCcr(request);
            yield return result;

            if (result.Test(out SetDPAddressesResponse response))
            {
                if (xportClient.Authticket != null)
                {
                    this.OnvifClientCcr.SetTicketForServiceWithOtherAuthAddress(ServiceType.DEVICE, serviceAddress, xportClient.Authticket);
                }

                // The response object is posted whole, unlike the read counterpart, which unwraps
                // its array.
                resultPort.Post(response);
            }
            else if (result.Test(out Exception exception))
            {
                resultPort.Post(exception);
            }
            else
            {
                // The message names SetDPAddresses and its response type.
                resultPort.Post(
                    new UnitDriverBase.UnitDriverException(
                        "Invalid response type '" + result.ResultType + "' for operation " +
                        nameof(OnvifServicesLatest.Device.SetDPAddresses) +
                        ". Expected '" + typeof(SetDPAddressesResponse) + "' or '" + typeof(Exception) + "'."));
            }
        }

        /// <summary>Asynchronous execution of GetEndpointReference()</summary>
        /// <param name="request">Wrapper type for operation call arguments</param>
        public PortSet<GetEndpointReferenceResponse, Exception> GetEndpointReferenceCcr(GetEndpointReference request)
        {
            // Schedules the endpoint-reference read, with GetEndpointReferenceResponse as the
            // success item.
            PortSet<GetEndpointReferenceResponse, Exception> resultPort = new PortSet<GetEndpointReferenceResponse, Exception>();
            // Wraps the caller's GetEndpointReference object and passes the matching internal
            // iterator as the delegate.
            Arbiter.Activate(this.DispatcherQueue, new SafeIterativeTask(delegate
            { return (IEnumerator<ITask>)CcrHelpers.InvokeWithRetry<GetEndpointReferenceRequest, GetEndpointReferenceResponse>(new GetEndpointReferenceRequest(request), resultPort, new CcrHelpers.CcrInternalRequestDelegate<GetEndpointReferenceRequest, GetEndpointReferenceResponse>(this.GetEndpointReferenceCcrInternal), this.DispatcherQueue); }));
            return resultPort;
        }

        /// <summary>
        /// Same steps as the other internal methods. The endpoint reference is returned inside the
        /// response object, not extracted.
        /// </summary>
        private IEnumerator<ITask> GetEndpointReferenceCcrInternal(GetEndpointReferenceRequest request, PortSet<GetEndpointReferenceResponse, Exception> resultPort)
        {
            string serviceAddress = this.getServiceUrl();
            // A new client is built per run, so credentials are recomputed by
            // PerformWsSecurityAuthentication on every attempt.
            Device xportClient = new Device(this.channelBinding, this.channelConnectParams, new EndpointAddress(serviceAddress), this.PerformWsSecurityAuthentication(serviceAddress));
            ResultPort result = xportClient.GetEndpointReferenceCcr(request);
            yield return result;

            if (result.Test(out GetEndpointReferenceResponse response))
            {
                if (xportClient.Authticket != null)
                {
                    this.OnvifClientCcr.SetTicketForServiceWithOtherAuthAddress(ServiceType.DEVICE, serviceAddress, xportClient.Authticket);
                }

                // Callers read the endpoint reference from the response object themselves.
                resultPort.Post(response);
            }
            else if (result.Test(out Exception exception))
            {
                resultPort.Post(exception);
            }
            else
            {
                // The message uses nameof GetEndpointReference, keeping the operation name in step
                // with the generated type if that type is renamed.
                resultPort.Post(
                    new UnitDriverBase.UnitDriverException(
                        "Invalid response type '" + result.ResultType + "' for operation " +
                        nameof(OnvifServicesLatest.Device.GetEndpointReference) +
                        ". Expected '" + typeof(GetEndpointReferenceResponse) + "' or '" + typeof(Exception) + "'."));
            }
        }

        /// <summary>Asynchronous execution of GetRemoteUser()</summary>
        /// <param name="request">Wrapper type for operation call arguments</param>
        public PortSet<GetRemoteUserResponse, Exception> GetRemoteUserCcr(GetRemoteUser request)
        {
            // Schedules the remote-user read, with GetRemoteUserResponse as the success item.
            PortSet<GetRemoteUserResponse, Exception> resultPort = new PortSet<GetRemoteUserResponse, Exception>();
            // The delegate captures this instance, so the internal method uses this client's
            // binding, connection parameters and ticket store.
            Arbiter.Activate(this.DispatcherQueue, new SafeIterativeTask(delegate
            { return (IEnumerator<ITask>)CcrHelpers.InvokeWithRetry<GetRemoteUserRequest, GetRemoteUserResponse>(new GetRemoteUserRequest(request), resultPort, new CcrHelpers.CcrInternalRequestDelegate<GetRemoteUserRequest, GetRemoteUserResponse>(this.GetRemoteUserCcrInternal), this.DispatcherQueue); }));
            return resultPort;
        }

        /// <summary>
        /// Follows the common internal pattern for reading the remote user.
        /// </summary>
        private IEnumerator<ITask> GetRemoteUserCcrInternal(GetRemoteUserRequest request, PortSet<GetRemoteUserResponse, Exception> resultPort)
        {
            string serviceAddress = this.getServiceUrl();
            // The remote user is read through the same WS-Security setup as the other calls.
            Device xportClient = new Device(this.channelBinding, this.channelConnectParams, new EndpointAddress(serviceAddress), this.PerformWsSecurityAuthentication(serviceAddress));
            ResultPort result = xportClient.GetRemoteUserCcr(request);
            yield return result;

            if (result.Test(out GetRemoteUserResponse response))
            {
                if (xportClient.Authticket != null)
                {
                    this.OnvifClientCcr.SetTicketForServiceWithOtherAuthAddress(ServiceType.DEVICE, serviceAddress, xportClient.Authticket);
                }

                // The response is passed through as received.
                resultPort.Post(response);
            }
            else if (result.Test(out Exception exception))
            {
                resultPort.Post(exception);
            }
            else
            {
                // The message names GetRemoteUser and GetRemoteUserResponse.
                resultPort.Post(
                    new UnitDriverBase.UnitDriverException(
                        "Invalid response type '" + result.ResultType + "' for operation " +
                        nameof(OnvifServicesLatest.Device.GetRemoteUser) +
                        ". Expected '" + typeof(GetRemoteUserResponse) + "' or '" + typeof(Exception) + "'."));
            }
        }

        /// <summary>Asynchronous execution of SetRemoteUser()</summary>
        /// <param name="request">Wrapper type for operation call arguments</param>
        public PortSet<SetRemoteUserResponse, Exception> SetRemoteUserCcr(SetRemoteUser request)
        {
            // Schedules the remote-user write, with SetRemoteUserResponse as the success item.
            PortSet<SetRemoteUserResponse, Exception> resultPort = new PortSet<SetRemoteUserResponse, Exception>();
            // Wraps the caller's SetRemoteUser object. The remote user data is not inspected here.
            Arbiter.Activate(this.DispatcherQueue, new SafeIterativeTask(delegate
            { return (IEnumerator<ITask>)CcrHelpers.InvokeWithRetry<SetRemoteUserRequest, SetRemoteUserResponse>(new SetRemoteUserRequest(request), resultPort, new CcrHelpers.CcrInternalRequestDelegate<SetRemoteUserRequest, SetRemoteUserResponse>(this.SetRemoteUserCcrInternal), this.DispatcherQueue); }));
            return resultPort;
        }

        /// <summary>
        /// Same internal pattern. The user data goes to the device inside the wrapper.
        /// </summary>
        private IEnumerator<ITask> SetRemoteUserCcrInternal(SetRemoteUserRequest request, PortSet<SetRemoteUserResponse, Exception> resultPort)
        {
            string serviceAddress = this.getServiceUrl();
            Device xportClient = new Device(this.channelBinding, this.channelConnectParams, new EndpointAddress(serviceAddress), this.PerformWsSecurityAuthentication(serviceAddress));
            ResultPort result = xportClient.SetRemoteUserCcr(request);
            yield return result;

            if (result.Test(out SetRemoteUserResponse response))
            {
                if (xportClient.Authticket != null)
                {
                    // The ticket is recorded even for this write, so later calls to the device
                    // address can reuse it.
                    this.OnvifClientCcr.SetTicketForServiceWithOtherAuthAddress(ServiceType.DEVICE, serviceAddress, xportClient.Authticket);
                }

                resultPort.Post(response);
            }
            else if (result.Test(out Exception exception))
            {
                // Errors from the device or transport reach the caller as Exception items.
                resultPort.Post(exception);
            }
            else
            {
                // The message names SetRemoteUser and its response type.
                resultPort.Post(
                    new UnitDriverBase.UnitDriverException(
                        "Invalid response type '" + result.ResultType + "' for operation " +
                        nameof(OnvifServicesLatest.Device.SetRemoteUser) +
                        ". Expected '" + typeof(SetRemoteUserResponse) + "' or '" + typeof(Exception) + "'."));
            }
        }

        /// <summary>Asynchronous execution of GetUsers()</summary>
        /// <param name="request">Wrapper type for operation call arguments</param>
        public PortSet<User[], Exception> GetUsersCcr(GetUsers request)
        {
            // Like GetDPAddressesCcr, the success item is the unwrapped array, here User[], not
            // the response wrapper.
            PortSet<User[], Exception> resultPort = new PortSet<User[], Exception>();
            // The second generic argument of InvokeWithRetry is User[] to match the port and the
            // internal delegate.
            Arbiter.Activate(this.DispatcherQueue, new SafeIterativeTask(delegate
            { return (IEnumerator<ITask>)CcrHelpers.InvokeWithRetry<GetUsersRequest, User[]>(new GetUsersRequest(request), resultPort, new CcrHelpers.CcrInternalRequestDelegate<GetUsersRequest, User[]>(this.GetUsersCcrInternal), this.DispatcherQueue); }));
            return resultPort;
        }

        /// <summary>
        /// Receives a port typed on User[] and unwraps the response before posting.
        /// </summary>
        private IEnumerator<ITask> GetUsersCcrInternal(GetUsersRequest request, PortSet<User[], Exception> resultPort)
        {
            string serviceAddress = this.getServiceUrl();
            Device xportClient = new Device(this.channelBinding, this.channelConnectParams, new EndpointAddress(serviceAddress), this.PerformWsSecurityAuthentication(serviceAddress));
            ResultPort result = xportClient.GetUsersCcr(request);
            yield return result;

            // The test is against GetUsersResponse. A result holding a bare User array would fall
            // to the invalid-type branch.
            if (result.Test(out GetUsersResponse response))
            {
                if (xportClient.Authticket != null)
                {
                    this.OnvifClientCcr.SetTicketForServiceWithOtherAuthAddress(ServiceType.DEVICE, serviceAddress, xportClient.Authticket);
                }

                // Only the User array is posted. As an array reference it may be null, so
                // receivers see whatever the response carried.
                resultPort.Post(response.User);
            }
            else if (result.Test(out Exception exception))
            {
                resultPort.Post(exception);
            }
            else
            {
                // The expected type in the message is GetUsersResponse, not the User array the
                // caller receives.
                resultPort.Post(
                    new UnitDriverBase.UnitDriverException(
                        "Invalid response type '" + result.ResultType + "' for operation " +
                        nameof(OnvifServicesLatest.Device.GetUsers) +
                        ". Expected '" + typeof(GetUsersResponse) + "' or '" + typeof(Exception) + "'."));
            }
        }

        /// <summary>Asynchronous execution of CreateUsers()</summary>
        /// <param name="request">Wrapper type for operation call arguments</param>
        public PortSet<CreateUsersResponse, Exception> CreateUsersCcr(User[] request)
        {
            // Takes the users to create as a User array rather than an operation object. The array
            // is wrapped into CreateUsersRequest without checks.
            PortSet<CreateUsersResponse, Exception> resultPort = new PortSet<CreateUsersResponse, Exception>();
            // Success is signalled by a CreateUsersResponse item. Per the ONVIF CreateUsers
            // operation, this response confirms the request rather than returning the created
            // users.
            Arbiter.Activate(this.DispatcherQueue, new SafeIterativeTask(delegate
            { return (IEnumerator<ITask>)CcrHelpers.InvokeWithRetry<CreateUsersRequest, CreateUsersResponse>(new CreateUsersRequest(request), resultPort, new CcrHelpers.CcrInternalRequestDelegate<CreateUsersRequest, CreateUsersResponse>(this.CreateUsersCcrInternal), this.DispatcherQueue); }));
            return resultPort;
        }

        /// <summary>
        /// Follows the common internal pattern for creating users.
        /// </summary>
        private IEnumerator<ITask> CreateUsersCcrInternal(CreateUsersRequest request, PortSet<CreateUsersResponse, Exception> resultPort)
        {
            string serviceAddress = this.getServiceUrl();
            Device xportClient = new Device(this.channelBinding, this.channelConnectParams, new EndpointAddress(serviceAddress), this.PerformWsSecurityAuthentication(serviceAddress));
            // The User array travels inside the request wrapper to the transport.
            ResultPort result = xportClient.CreateUsersCcr(request);
            yield return result;

            if (result.Test(out CreateUsersResponse response))
            {
                if (xportClient.Authticket != null)
                {
                    this.OnvifClientCcr.SetTicketForServiceWithOtherAuthAddress(ServiceType.DEVICE, serviceAddress, xportClient.Authticket);
                }

                // The response is posted whole and carries no user list back.
                resultPort.Post(response);
            }
            else if (result.Test(out Exception exception))
            {
                resultPort.Post(exception);
            }
            else
            {
                // The message names CreateUsers and its response type.
                resultPort.Post(
                    new UnitDriverBase.UnitDriverException(
                        "Invalid response type '" + result.ResultType + "' for operation " +
                        nameof(OnvifServicesLatest.Device.CreateUsers) +
                        ". Expected '" + typeof(CreateUsersResponse) + "' or '" + typeof(Exception) + "'."));
            }
        }

        /// <summary>Asynchronous execution of DeleteUsers()</summary>
        /// <param name="request">Wrapper type for operation call arguments</param>
        public PortSet<DeleteUsersResponse, Exception> DeleteUsersCcr(string[] request)
        {
            // Takes a string array, which per the ONVIF DeleteUsers operation holds user names. It
            // is wrapped into DeleteUsersRequest without checks.
            PortSet<DeleteUsersResponse, Exception> resultPort = new PortSet<DeleteUsersResponse, Exception>();
            // The internal delegate and InvokeWithRetry share the request and response types, so
            // the type arguments must stay in step if either changes.
            Arbiter.Activate(this.DispatcherQueue, new SafeIterativeTask(delegate
            { return (IEnumerator<ITask>)CcrHelpers.InvokeWithRetry<DeleteUsersRequest, DeleteUsersResponse>(new DeleteUsersRequest(request), resultPort, new CcrHelpers.CcrInternalRequestDelegate<DeleteUsersRequest, DeleteUsersResponse>(this.DeleteUsersCcrInternal), this.DispatcherQueue); }));
            return resultPort;
        }

        /// <summary>
        /// Follows the common internal pattern for deleting users.
        /// </summary>
        private IEnumerator<ITask> DeleteUsersCcrInternal(DeleteUsersRequest request, PortSet<DeleteUsersResponse, Exception> resultPort)
        {
            string serviceAddress = this.getServiceUrl();
            Device xportClient = new Device(this.channelBinding, this.channelConnectParams, new EndpointAddress(serviceAddress), this.PerformWsSecurityAuthentication(serviceAddress));
            // The names travel inside the request wrapper to the transport.
            ResultPort result = xportClient.DeleteUsersCcr(request);
            yield return result;

            if (result.Test(out DeleteUsersResponse response))
            {
                if (xportClient.Authticket != null)
                {
                    this.OnvifClientCcr.SetTicketForServiceWithOtherAuthAddress(ServiceType.DEVICE, serviceAddress, xportClient.Authticket);
                }

                // A DeleteUsersResponse item is the only success signal.
                resultPort.Post(response);
            }
            else if (result.Test(out Exception exception))
            {
                resultPort.Post(exception);
            }
            else
            {
                // The message names DeleteUsers and its response type.
                resultPort.Post(
                    new UnitDriverBase.UnitDriverException(
                        "Invalid response type '" + result.ResultType + "' for operation " +
                        nameof(OnvifServicesLatest.Device.DeleteUsers) +
                        ". Expected '" + typeof(DeleteUsersResponse) + "' or '" + typeof(Exception) + "'."));
            }
        }

        /// <summary>Asynchronous execution of SetUser()</summary>
        /// <param name="request">Wrapper type for operation call arguments</param>
        public PortSet<SetUserResponse, Exception> SetUserCcr(User[] request)
        {
            // Takes a User array like CreateUsersCcr, but the array is wrapped into SetUserRequest
            // for the device's SetUser operation.
            PortSet<SetUserResponse, Exception> resultPort = new PortSet<SetUserResponse, Exception>();
            // Success is signalled by a SetUserResponse item, with the same port shape as the
            // other write calls.
            Arbiter.Activate(this.DispatcherQueue, new SafeIterativeTask(delegate
            { return (IEnumerator<ITask>)CcrHelpers.InvokeWithRetry<SetUserRequest, SetUserResponse>(new SetUserRequest(request), resultPort, new CcrHelpers.CcrInternalRequestDelegate<SetUserRequest, SetUserResponse>(this.SetUserCcrInternal), this.DispatcherQueue); }));
            return resultPort;
        }

        /// <summary>
        /// Follows the common internal pattern for updating users.
        /// </summary>
        private IEnumerator<ITask> SetUserCcrInternal(SetUserRequest request, PortSet<SetUserResponse, Exception> resultPort)
        {
            string serviceAddress = this.getServiceUrl();
            Device xportClient = new Device(this.channelBinding, this.channelConnectParams, new EndpointAddress(serviceAddress), this.PerformWsSecurityAuthentication(serviceAddress));
            // The User array travels inside the wrapper to the transport's SetUser call.
            ResultPort result = xportClient.SetUserCcr(request);
            yield return result;

            if (result.Test(out SetUserResponse response))
            {
                if (xportClient.Authticket != null)
                {
                    this.OnvifClientCcr.SetTicketForServiceWithOtherAuthAddress(ServiceType.DEVICE, serviceAddress, xportClient.Authticket);
                }

                // The response is posted whole.
                resultPort.Post(response);
            }
            else if (result.Test(out Exception exception))
            {
                resultPort.Post(exception);
            }
            else
            {
                // The message names SetUser and its response type.
                resultPort.Post(
                    new UnitDriverBase.UnitDriverException(
                        "Invalid response type '" + result.ResultType + "' for operation " +
                        nameof(OnvifServicesLatest.Device.SetUser) +
                        ". Expected '" + typeof(SetUserResponse) + "' or '" + typeof(Exception) + "'."));
            }
        }

        /// <summary>Asynchronous execution of GetWsdlUrl()</summary>
        /// <param name="request">Wrapper type for operation call arguments</param>
        public PortSet<GetWsdlUrlResponse, Exception> GetWsdlUrlCcr(GetWsdlUrl request)
        {
            // Schedules the WSDL URL read, with GetWsdlUrlResponse as the success item.
            PortSet<GetWsdlUrlResponse, Exception> resultPort = new PortSet<GetWsdlUrlResponse, Exception>();
            // Wraps the caller's GetWsdlUrl object and binds GetWsdlUrlCcrInternal as the
            // delegate.
            Arbiter.Activate(this.DispatcherQueue, new SafeIterativeTask(delegate
            { return (IEnumerator<ITask>)CcrHelpers.InvokeWithRetry<GetWsdlUrlRequest, GetWsdlUrlResponse>(new GetWsdlUrlRequest(request), resultPort, new CcrHelpers.CcrInternalRequestDelegate<GetWsdlUrlRequest, GetWsdlUrlResponse>(this.GetWsdlUrlCcrInternal), this.DispatcherQueue); }));
            return resultPort;
        }

        /// <summary>
        /// Follows the common internal pattern. The URL stays inside the response object.
        /// </summary>
        private IEnumerator<ITask> GetWsdlUrlCcrInternal(GetWsdlUrlRequest request, PortSet<GetWsdlUrlResponse, Exception> resultPort)
        {
            string serviceAddress = this.getServiceUrl();
            Device xportClient = new Device(this.channelBinding, this.channelConnectParams, new EndpointAddress(serviceAddress), this.PerformWsSecurityAuthentication(serviceAddress));
            ResultPort result = xportClient.GetWsdlUrlCcr(request);
            yield return result;

            if (result.Test(out GetWsdlUrlResponse response))
            {
                if (xportClient.Authticket != null)
                {
                    // Stored before the response is posted, as in the other methods.
                    this.OnvifClientCcr.SetTicketForServiceWithOtherAuthAddress(ServiceType.DEVICE, serviceAddress, xportClient.Authticket);
                }

                // Callers read the WSDL URL from the response object themselves.
                resultPort.Post(response);
            }
            else if (result.Test(out Exception exception))
            {
                resultPort.Post(exception);
            }
            else
            {
                // The message names GetWsdlUrl and its response type.
                resultPort.Post(
                    new UnitDriverBase.UnitDriverException(
                        "Invalid response type '" + result.ResultType + "' for operation " +
                        nameof(OnvifServicesLatest.Device.GetWsdlUrl) +
                        ". Expected '" + typeof(GetWsdlUrlResponse) + "' or '" + typeof(Exception) + "'."));
            }
        }

        /// <summary>Asynchronous execution of GetCapabilities()</summary>
        /// <param name="request">Wrapper type for operation call arguments</param>
        public PortSet<GetCapabilitiesResponse, Exception> GetCapabilitiesCcr(CapabilityCategory[] request)
        {
            // Takes the requested capability categories as an array and wraps it into
            // GetCapabilitiesRequest. The array is passed on as given.
            PortSet<GetCapabilitiesResponse, Exception> resultPort = new PortSet<GetCapabilitiesResponse, Exception>();
            // Success is signalled by the full GetCapabilitiesResponse, leaving callers to pick
            // the categories they need.
            Arbiter.Activate(this.DispatcherQueue, new SafeIterativeTask(delegate
            { return (IEnumerator<ITask>)CcrHelpers.InvokeWithRetry<GetCapabilitiesRequest, GetCapabilitiesResponse>(new GetCapabilitiesRequest(request), resultPort, new CcrHelpers.CcrInternalRequestDelegate<GetCapabilitiesRequest, GetCapabilitiesResponse>(this.GetCapabilitiesCcrInternal), this.DispatcherQueue); }));
            return resultPort;
        }

        /// <summary>
        /// Follows the common internal pattern for reading capabilities.
        /// </summary>
        private IEnumerator<ITask> GetCapabilitiesCcrInternal(GetCapabilitiesRequest request, PortSet<GetCapabilitiesResponse, Exception> resultPort)
        {
            string serviceAddress = this.getServiceUrl();
            Device xportClient = new Device(this.channelBinding, this.channelConnectParams, new EndpointAddress(serviceAddress), this.PerformWsSecurityAuthentication(serviceAddress));
            // The category array travels inside the request wrapper to the transport.
            ResultPort result = xportClient.GetCapabilitiesCcr(request);
            yield return result;

            if (result.Test(out GetCapabilitiesResponse response))
            {
                if (xportClient.Authticket != null)
                {
                    this.OnvifClientCcr.SetTicketForServiceWithOtherAuthAddress(ServiceType.DEVICE, serviceAddress, xportClient.Authticket);
                }

                // The response is posted whole, not narrowed to the requested categories.
                resultPort.Post(response);
            }
            else if (result.Test(out Exception exception))
            {
                resultPort.Post(exception);
            }
            else
            {
                // The message names GetCapabilities and its response type.
                resultPort.Post(
                    new UnitDriverBase.UnitDriverException(
                        "Invalid response type '" + result.ResultType + "' for operation " +
                        nameof(OnvifServicesLatest.Device.GetCapabilities) +
                        ". Expected '" + typeof(GetCapabilitiesResponse) + "' or '" + typeof(Exception) + "'."));
            }
        }

        /// <summary>Asynchronous execution of GetHostname()</summary>
        /// <param name="request">Wrapper type for operation call arguments</param>
        public PortSet<GetHostnameResponse, Exception> GetHostnameCcr(GetHostname request)
        {
            // Schedules the hostname read, with GetHostnameResponse as the success item.
            PortSet<GetHostnameResponse, Exception> resultPort = new PortSet<GetHostnameResponse, Exception>();
            // Wraps the caller's GetHostname object and binds GetHostnameCcrInternal as the
            // delegate.
            Arbiter.Activate(this.DispatcherQueue, new SafeIterativeTask(delegate
            { return (IEnumerator<ITask>)CcrHelpers.InvokeWithRetry<GetHostnameRequest, GetHostnameResponse>(new GetHostnameRequest(request), resultPort, new CcrHelpers.CcrInternalRequestDelegate<GetHostnameRequest, GetHostnameResponse>(this.GetHostnameCcrInternal), this.DispatcherQueue); }));
            return resultPort;
        }

        /// <summary>
        /// Follows the common internal pattern for reading the hostname.
        /// </summary>
        private IEnumerator<ITask> GetHostnameCcrInternal(GetHostnameRequest request, PortSet<GetHostnameResponse, Exception> resultPort)
        {
            string serviceAddress = this.getServiceUrl();
            Device xportClient = new Device(this.channelBinding, this.channelConnectParams, new EndpointAddress(serviceAddress), this.PerformWsSecurityAuthentication(serviceAddress));
            // The hostname request uses the same per-run client and WS-Security settings as every
            // other call here.
            ResultPort result = xportClient.GetHostnameCcr(request);
            yield return result;

            if (result.Test(out GetHostnameResponse response))
            {
                if (xportClient.Authticket != null)
                {
                    this.OnvifClientCcr.SetTicketForServiceWithOtherAuthAddress(ServiceType.DEVICE, serviceAddress, xportClient.Authticket);
                }

                // Callers read the hostname from the response object themselves.
                resultPort.Post(response);
            }
            else if (result.Test(out Exception exception))
            {
                resultPort.Post(exception);
            }
            else
            {
                // The message names GetHostname and its response type.
                resultPort.Post(
                    new UnitDriverBase.UnitDriverException(
                        "Invalid response type '" + result.ResultType + "' for operation " +
                        nameof(OnvifServicesLatest.Device.GetHostname) +
                        ". Expected '" + typeof(GetHostnameResponse) + "' or '" + typeof(Exception) + "'."));
            }
        }
    }
}
