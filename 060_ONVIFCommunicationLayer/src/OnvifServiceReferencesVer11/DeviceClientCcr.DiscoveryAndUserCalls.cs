/*
 * Exposes device-service calls (discovery mode, remote discovery mode, DP addresses, users, WSDL
 * URL, capabilities, hostname and DNS) as Concurrency and Coordination Runtime operations that
 * report through a PortSet holding either a response or an Exception. Each public method builds a
 * new result port, schedules a SafeIterativeTask on the shared DispatcherQueue and returns the
 * port at once, before any device call has run. The scheduled task passes the request, the port, a
 * private iterator method and the same queue to InvokeWithRetry. Each private iterator binds the
 * port to a SafeTaskExecutor and yields the task that the executor builds around the matching
 * asynchronous client call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Ccr.Core;
using OnvifServicesVer11.OnvifServiceReferencesVer11;
using UnitDriverBase;
using static UnitDriverBase.CcrHelpers;

namespace ONVIFCommunicationLayer.OnvifServiceReferencesVer11
{
    public partial class DeviceClientCcr : IDisposable
    {

        /// <summary>
        /// Nothing blocks here: the caller gets back a port and must attach receivers for both the
        /// response branch and the Exception branch to learn the outcome. The public method never
        /// dereferences request, so a null request does not throw from this method itself.
        /// </summary>
        public PortSet<GetDiscoveryModeResponse, Exception> GetDiscoveryModeCcr(GetDiscoveryModeRequest request)
        {
            // The port is created before activation because the anonymous delegate captures this
            // variable, so the scheduled task and the caller share the same port instance.
            PortSet<GetDiscoveryModeResponse, Exception> resultPort = new PortSet<GetDiscoveryModeResponse, Exception>();

            // Arbiter.Activate only queues the task on DispatcherQueue; it does not run the
            // delegate on the calling thread, so the return below can happen before the request is
            // sent.
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(delegate
                {
                    // GetDiscoveryModeCcrInternal is passed as a method group and is not called
                    // here; InvokeWithRetry receives it together with the request, the port and
                    // the queue, and decides when to run it.
                    return InvokeWithRetry(request, resultPort, GetDiscoveryModeCcrInternal, DispatcherQueue);
                }));

            // This is the same instance captured by the delegate above, so anything posted to it
            // by the scheduled work reaches the caller.
            return resultPort;
        }


        /// <summary>
        /// Has the signature InvokeWithRetry expects: it takes the request and result port and
        /// returns a CCR iterator of tasks. It yields only once, so its whole job is to hand one
        /// executor task to the runtime.
        /// </summary>
        private IEnumerator<ITask> GetDiscoveryModeCcrInternal(GetDiscoveryModeRequest request, PortSet<GetDiscoveryModeResponse, Exception> resultPort)
        {
			// The executor is constructed with resultPort, the port the caller holds, which ties
			// this call's outcome to the port returned by the public method.
			SafeTaskExecutor safeTaskExecutor = new SafeTaskExecutor(resultPort);
            // The lambda delays the client call until the executor runs it, so request.RequestData
            // is read at that point and not when the iterator is created. Yielding suspends the
            // iterator in CCR until the yielded task completes.
            yield return safeTaskExecutor.ExecuteTask(() => GetDiscoveryModeAsync(request.RequestData));

        }



        /// <summary>
        /// Same pattern as GetDiscoveryModeCcr, with SetDiscoveryModeCcrInternal as the iterator
        /// passed to InvokeWithRetry.
        /// </summary>
        public PortSet<SetDiscoveryModeResponse, Exception> SetDiscoveryModeCcr(SetDiscoveryModeRequest request)
        {
            PortSet<SetDiscoveryModeResponse, Exception> resultPort = new PortSet<SetDiscoveryModeResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(delegate
                {
                    return InvokeWithRetry(request, resultPort, SetDiscoveryModeCcrInternal, DispatcherQueue);
                }));

            return resultPort;
        }


        private IEnumerator<ITask> SetDiscoveryModeCcrInternal(SetDiscoveryModeRequest request, PortSet<SetDiscoveryModeResponse, Exception> resultPort)
        {
			SafeTaskExecutor safeTaskExecutor = new SafeTaskExecutor(resultPort);
            // Forwards only request.RequestData to the client call; the request wrapper itself
            // does not reach SetDiscoveryModeAsync.
            yield return safeTaskExecutor.ExecuteTask(() => SetDiscoveryModeAsync(request.RequestData));

        }



        /// <summary>
        /// Same scheduling pattern. The result comes back as GetRemoteDiscoveryModeResponse on the
        /// first branch of the returned port.
        /// </summary>
        public PortSet<GetRemoteDiscoveryModeResponse, Exception> GetRemoteDiscoveryModeCcr(GetRemoteDiscoveryModeRequest request)
        {
            PortSet<GetRemoteDiscoveryModeResponse, Exception> resultPort = new PortSet<GetRemoteDiscoveryModeResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(delegate
                {
                    return InvokeWithRetry(request, resultPort, GetRemoteDiscoveryModeCcrInternal, DispatcherQueue);
                }));

            return resultPort;
        }


        private IEnumerator<ITask> GetRemoteDiscoveryModeCcrInternal(GetRemoteDiscoveryModeRequest request, PortSet<GetRemoteDiscoveryModeResponse, Exception> resultPort)
        {
			SafeTaskExecutor safeTaskExecutor = new SafeTaskExecutor(resultPort);
            yield return safeTaskExecutor.ExecuteTask(() => GetRemoteDiscoveryModeAsync(request.RequestData));

        }



        /// <summary>
        /// Same pattern; the caller must still watch the Exception branch, because failures come
        /// back through the port and are not thrown.
        /// </summary>
        public PortSet<SetRemoteDiscoveryModeResponse, Exception> SetRemoteDiscoveryModeCcr(SetRemoteDiscoveryModeRequest request)
        {
            PortSet<SetRemoteDiscoveryModeResponse, Exception> resultPort = new PortSet<SetRemoteDiscoveryModeResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(delegate
                {
                    return InvokeWithRetry(request, resultPort, SetRemoteDiscoveryModeCcrInternal, DispatcherQueue);
                }));

            return resultPort;
        }


        private IEnumerator<ITask> SetRemoteDiscoveryModeCcrInternal(SetRemoteDiscoveryModeRequest request, PortSet<SetRemoteDiscoveryModeResponse, Exception> resultPort)
        {
			SafeTaskExecutor safeTaskExecutor = new SafeTaskExecutor(resultPort);
            yield return safeTaskExecutor.ExecuteTask(() => SetRemoteDiscoveryModeAsync(request.RequestData));

        }



        /// <summary>
        /// The public method still takes a GetDPAddressesRequest, and the request is passed on to
        /// InvokeWithRetry, although the iterator below does not read it.
        /// </summary>
        public PortSet<GetDPAddressesResponse, Exception> GetDPAddressesCcr(GetDPAddressesRequest request)
        {
            PortSet<GetDPAddressesResponse, Exception> resultPort = new PortSet<GetDPAddressesResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(delegate
                {
                    return InvokeWithRetry(request, resultPort, GetDPAddressesCcrInternal, DispatcherQueue);
                }));

            return resultPort;
        }


        private IEnumerator<ITask> GetDPAddressesCcrInternal(GetDPAddressesRequest request, PortSet<GetDPAddressesResponse, Exception> resultPort)
        {
			SafeTaskExecutor safeTaskExecutor = new SafeTaskExecutor(resultPort);
            // GetDPAddressesAsync is called with no arguments, so nothing from the request affects
            // the call made by this iterator.
            yield return safeTaskExecutor.ExecuteTask(() => GetDPAddressesAsync());

        }



        public PortSet<SetDPAddressesResponse, Exception> SetDPAddressesCcr(SetDPAddressesRequest request)
        {
            PortSet<SetDPAddressesResponse, Exception> resultPort = new PortSet<SetDPAddressesResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(delegate
                {
                    return InvokeWithRetry(request, resultPort, SetDPAddressesCcrInternal, DispatcherQueue);
                }));

            return resultPort;
        }


        private IEnumerator<ITask> SetDPAddressesCcrInternal(SetDPAddressesRequest request, PortSet<SetDPAddressesResponse, Exception> resultPort)
        {
			SafeTaskExecutor safeTaskExecutor = new SafeTaskExecutor(resultPort);
            // Unlike the getter above, this call forwards request.RequestData, so a null request
            // surfaces only when the lambda runs inside the executor.
            yield return safeTaskExecutor.ExecuteTask(() => SetDPAddressesAsync(request.RequestData));

        }



        /// <summary>
        /// Same pattern; like GetDPAddressesCcr, its iterator ignores the request contents.
        /// </summary>
        public PortSet<GetUsersResponse, Exception> GetUsersCcr(GetUsersRequest request)
        {
            PortSet<GetUsersResponse, Exception> resultPort = new PortSet<GetUsersResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(delegate
                {
                    return InvokeWithRetry(request, resultPort, GetUsersCcrInternal, DispatcherQueue);
                }));

            return resultPort;
        }


        private IEnumerator<ITask> GetUsersCcrInternal(GetUsersRequest request, PortSet<GetUsersResponse, Exception> resultPort)
        {
			SafeTaskExecutor safeTaskExecutor = new SafeTaskExecutor(resultPort);
            // GetUsersAsync takes no arguments, so request serves only as the value passed through
            // InvokeWithRetry.
            yield return safeTaskExecutor.ExecuteTask(() => GetUsersAsync());

        }



        /// <summary>
        /// Same scheduling pattern, with CreateUsersCcrInternal as the iterator handed to
        /// InvokeWithRetry.
        /// </summary>
        public PortSet<CreateUsersResponse, Exception> CreateUsersCcr(CreateUsersRequest request)
        {
            PortSet<CreateUsersResponse, Exception> resultPort = new PortSet<CreateUsersResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(delegate
                {
                    return InvokeWithRetry(request, resultPort, CreateUsersCcrInternal, DispatcherQueue);
                }));

            return resultPort;
        }


        private IEnumerator<ITask> CreateUsersCcrInternal(CreateUsersRequest request, PortSet<CreateUsersResponse, Exception> resultPort)
        {
			SafeTaskExecutor safeTaskExecutor = new SafeTaskExecutor(resultPort);
            // The payload of users to create is request.RequestData, read when the executor
            // invokes the lambda.
            yield return safeTaskExecutor.ExecuteTask(() => CreateUsersAsync(request.RequestData));

        }



        /// <summary>
        /// Same scheduling pattern, with DeleteUsersCcrInternal as the iterator.
        /// </summary>
        public PortSet<DeleteUsersResponse, Exception> DeleteUsersCcr(DeleteUsersRequest request)
        {
            PortSet<DeleteUsersResponse, Exception> resultPort = new PortSet<DeleteUsersResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(delegate
                {
                    return InvokeWithRetry(request, resultPort, DeleteUsersCcrInternal, DispatcherQueue);
                }));

            return resultPort;
        }


        private IEnumerator<ITask> DeleteUsersCcrInternal(DeleteUsersRequest request, PortSet<DeleteUsersResponse, Exception> resultPort)
        {
        	SafeTaskExecutor safeTaskExecutor = new SafeTaskExecutor(resultPort);
            // Passes request.RequestData unchanged; no check on its contents is made in this
            // method.
            yield return safeTaskExecutor.ExecuteTask(() => DeleteUsersAsync(request.RequestData));

        }



        /// <summary>
        /// Same scheduling pattern, with SetUserCcrInternal as the iterator.
        /// </summary>
        public PortSet<SetUserResponse, Exception> SetUserCcr(SetUserRequest request)
        {
            PortSet<SetUserResponse, Exception> resultPort = new PortSet<SetUserResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(delegate
                {
                    return InvokeWithRetry(request, resultPort, SetUserCcrInternal, DispatcherQueue);
                }));

            return resultPort;
        }


        private IEnumerator<ITask> SetUserCcrInternal(SetUserRequest request, PortSet<SetUserResponse, Exception> resultPort)
        {
		    SafeTaskExecutor safeTaskExecutor = new SafeTaskExecutor(resultPort);
            // Forwards request.RequestData to SetUserAsync inside the deferred lambda.
            yield return safeTaskExecutor.ExecuteTask(() => SetUserAsync(request.RequestData));

        }

        /// <summary>
        /// Same scheduling pattern; the request is passed on to InvokeWithRetry, but the iterator
        /// below does not read it.
        /// </summary>
        public PortSet<GetWsdlUrlResponse, Exception> GetWsdlUrlCcr(GetWsdlUrlRequest request)
        {
            PortSet<GetWsdlUrlResponse, Exception> resultPort = new PortSet<GetWsdlUrlResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(delegate
                {
                    return InvokeWithRetry(request, resultPort, GetWsdlUrlCcrInternal, DispatcherQueue);
                }));

            return resultPort;
        }

        private IEnumerator<ITask> GetWsdlUrlCcrInternal(GetWsdlUrlRequest request, PortSet<GetWsdlUrlResponse, Exception> resultPort)
        {
			SafeTaskExecutor safeTaskExecutor = new SafeTaskExecutor(resultPort);
            // GetWsdlUrlAsync takes no arguments, so the request contents play no part in this
            // call.
            yield return safeTaskExecutor.ExecuteTask(() => GetWsdlUrlAsync());

        }

        /// <summary>
        /// Same scheduling pattern. Unlike the parameterless getters, its iterator forwards request
        /// data.
        /// </summary>
        public PortSet<GetCapabilitiesResponse, Exception> GetCapabilitiesCcr(GetCapabilitiesRequest request)
        {
            PortSet<GetCapabilitiesResponse, Exception> resultPort = new PortSet<GetCapabilitiesResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(delegate
                {
                    return InvokeWithRetry(request, resultPort, GetCapabilitiesCcrInternal, DispatcherQueue);
                }));

            return resultPort;
        }


        private IEnumerator<ITask> GetCapabilitiesCcrInternal(GetCapabilitiesRequest request, PortSet<GetCapabilitiesResponse, Exception> resultPort)
        {
			SafeTaskExecutor safeTaskExecutor = new SafeTaskExecutor(resultPort);
            // The contents of request.RequestData, read when the lambda runs, are what
            // GetCapabilitiesAsync is called with.
            yield return safeTaskExecutor.ExecuteTask(() => GetCapabilitiesAsync(request.RequestData));

        }



        /// <summary>
        /// Same scheduling pattern; its iterator ignores the request contents.
        /// </summary>
        public PortSet<GetHostnameResponse, Exception> GetHostnameCcr(GetHostnameRequest request)
        {
            PortSet<GetHostnameResponse, Exception> resultPort = new PortSet<GetHostnameResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(delegate
                {
                    return InvokeWithRetry(request, resultPort, GetHostnameCcrInternal, DispatcherQueue);
                }));

            return resultPort;
        }


        private IEnumerator<ITask> GetHostnameCcrInternal(GetHostnameRequest request, PortSet<GetHostnameResponse, Exception> resultPort)
        {
			SafeTaskExecutor safeTaskExecutor = new SafeTaskExecutor(resultPort);
            // GetHostnameAsync is called with no arguments, so request matters only to
            // InvokeWithRetry.
            yield return safeTaskExecutor.ExecuteTask(() => GetHostnameAsync());

        }



        /// <summary>
        /// Same scheduling pattern, paired with SetHostnameCcrInternal.
        /// </summary>
        public PortSet<SetHostnameResponse, Exception> SetHostnameCcr(SetHostnameRequest request)
        {
            PortSet<SetHostnameResponse, Exception> resultPort = new PortSet<SetHostnameResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(delegate
                {
                    return InvokeWithRetry(request, resultPort, SetHostnameCcrInternal, DispatcherQueue);
                }));

            return resultPort;
        }


        private IEnumerator<ITask> SetHostnameCcrInternal(SetHostnameRequest request, PortSet<SetHostnameResponse, Exception> resultPort)
        {
        	SafeTaskExecutor safeTaskExecutor = new SafeTaskExecutor(resultPort);
            // Sends request.RequestData as the new hostname settings when the executor runs the
            // lambda.
            yield return safeTaskExecutor.ExecuteTask(() => SetHostnameAsync(request.RequestData));

        }



        /// <summary>
        /// Follows the same pattern: it returns a fresh port at once and queues InvokeWithRetry
        /// with GetDNSCcrInternal as the iterator.
        /// </summary>
        public PortSet<GetDNSResponse, Exception> GetDNSCcr(GetDNSRequest request)
        {
            PortSet<GetDNSResponse, Exception> resultPort = new PortSet<GetDNSResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(delegate
                {
                    return InvokeWithRetry(request, resultPort, GetDNSCcrInternal, DispatcherQueue);
                }));

            return resultPort;
        }

    }
}
