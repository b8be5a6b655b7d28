using System;
using System.Collections.Generic;
using System.Runtime;
using UnitDriverBase;
using Microsoft.Ccr.Core;

using OnvifServicesLatest.Device;
using OnvifStats = OnvifServicesLatest;
using OnvifSettings = ONVIFCommunicationLayer.Settings;
using System.ServiceModel;
using OnvifServicesVer11;
using OnvifServicesSoap;

/* Property Documentation
< Bound Methods >
- SetHostnameCcr(SetHostname request)
- SetHostnameFromDHCPCcr(SetHostnameFromDHCP request)
- GetDNSCcr(GetDNS request)
- SetDNSCcr(SetDNS request)
- GetNTPCcr(GetNTP request)
- SetNTPCcr(SetNTP request)
- GetDynamicDNSCcr(GetDynamicDNS request)
- SetDynamicDNSCcr(SetDynamicDNS request)
- GetNetworkInterfacesCcr(GetNetworkInterfaces request)
- SetNetworkInterfacesCcr(SetNetworkInterfaces request)
- GetNetworkProtocolsCcr(GetNetworkProtocols request)
- SetNetworkProtocolsCcr(NetworkProtocol[] request)
- GetNetworkDefaultGatewayCcr(GetNetworkDefaultGateway request)
- SetNetworkDefaultGatewayCcr(SetNetworkDefaultGateway request)
- GetZeroConfigurationCcr(GetZeroConfiguration request)
- SetZeroConfigurationCcr(SetZeroConfiguration request)


< Class - CLASS >
DeviceClientCcr

Functions:
	Ccr to Client Mapping:
	- SetHostnameCcr -> SetHostname
    - SetHostnameFromDHCPCcr -> SetHostnameFromDHCP
	- GetDNSCcr -> GetDNS
	- SetDNSCcr -> SetDNS
	- GetNTPCcr -> GetNTP
	- SetNTPCcr -> SetNTP
	- GetDynamicDNSCcr -> GetDynamicDNS
	- SetDynamicDNSCcr -> SetDynamicDNS
	- GetNetworkInterfacesCcr -> GetNetworkInterfaces
	- SetNetworkInterfacesCcr -> SetNetworkInterfaces
	- GetNetworkProtocolsCcr -> GetNetworkProtocols
	- SetNetworkProtocolsCcr -> SetNetworkProtocols
	- GetNetworkDefaultGatewayCcr -> GetNetworkDefaultGateway
	- SetNetworkDefaultGatewayCcr -> SetNetworkDefaultGateway
	- GetZeroConfigurationCcr -> GetZeroConfiguration
	- SetZeroConfigurationCcr -> SetZeroConfiguration

*/

namespace ONVIFCommunicationLayer
{
    namespace Device
    {
        public partial class DeviceClientCcr
        {
            #region Hostname
            /// <summary>
            /// Sets the device hostname without blocking. The result arrives on the returned port
            /// as either the response or an Exception.
            /// </summary>
            public PortSet<SetHostnameResponse, Exception> SetHostnameCcr(SetHostname request)
            {
                // One port per call. Its Exception branch is the only place failures of this call
                // are reported, including failures after all retries.
                PortSet<SetHostnameResponse, Exception> resultPort = new PortSet<SetHostnameResponse, Exception>();
                // InvokeWithRetry receives the internal iterator as a delegate rather than a
                // running task, so a retry can run it again from the start. The wrapper request is
                // built only once, before the first attempt, and each attempt reuses it.
                Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => { return CcrHelpers.InvokeWithRetry<SetHostnameRequest, SetHostnameResponse>(new SetHostnameRequest(request), resultPort, new CcrHelpers.CcrInternalRequestDelegate<SetHostnameRequest, SetHostnameResponse>(this.SetHostnameCcrInternal), DispatcherQueue); }));
                // The port is returned before any network traffic happens. Callers must wait on
                // the response or Exception branch instead of reading a value directly.
                return resultPort;
            }
            /// <summary>
            /// Runs one attempt of SetHostname as a CCR iterator. Each yield suspends the iterator
            /// until the arbiter completes, so the steps must stay in this order: get the handler,
            /// start the call, then wait for completion.
            /// </summary>
            IEnumerator<ITask> SetHostnameCcrInternal(SetHostnameRequest request, PortSet<SetHostnameResponse, Exception> resultPort)
            {
                // Posts the successful response to resultPort when the completion event arrives.
                DerivedCallback<SetHostnameResponse> callback = new DerivedCallback<SetHostnameResponse>(resultPort);

                SetHostnameCompletedEventHandler asyncHandler;
                // The handler has to be obtained here, before the async call below is issued,
                // because the completion event is received through it and the error callback on
                // the next line is built around it. Moving the call above this yield would leave
                // nothing to receive the completion.
                yield return Arbiter.FromHandler(out asyncHandler); //Associate the event handler that will be called if the async call succeeds
                // Receives both the synchronous start failure below and the failing path of the
                // completion choice, so both kinds of error reach the same port branch.
                DerivedErrorCallback<SetHostnameResponse> ErrorCallback = new DerivedErrorCallback<SetHostnameResponse>(resultPort, asyncHandler);

                try
                {
                    // Starts the request and returns at once. The result comes back later through
                    // the completion event on asyncHandler, not through a return value.
                    SetHostnameAsync(request);
                }
                catch (Exception e)
                {
                    // if the call was not asynchronous, this handles the exception and sets an error on the resultPort
                    ErrorCallback.Invoke(e);
                }

                //Use a choice listener to receive evetually calls
                yield return Arbiter.Choice<SetHostnameCompletedEventArgs>(
                    Arbiter.FromEvent<SetHostnameCompletedEventArgs>(asyncHandler),
                    callback.Invoke, //associated callback in case of success
                    ErrorCallback.Invoke);          //associated callback in case of error
            }
            #endregion Hostname

            #region DhcpHostname
            /// <summary>
            /// Asks the device to take its hostname from DHCP. The call follows the same queue,
            /// retry and port pattern as SetHostnameCcr.
            /// </summary>
            public PortSet<SetHostnameFromDHCPResponse, Exception> SetHostnameFromDHCPCcr(SetHostnameFromDHCP request)
            {
                PortSet<SetHostnameFromDHCPResponse, Exception> resultPort = new PortSet<SetHostnameFromDHCPResponse, Exception>();
                // The request object is wrapped once and shared by every retry attempt.
                Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => { return CcrHelpers.InvokeWithRetry<SetHostnameFromDHCPRequest, SetHostnameFromDHCPResponse>(new SetHostnameFromDHCPRequest(request), resultPort, new CcrHelpers.CcrInternalRequestDelegate<SetHostnameFromDHCPRequest, SetHostnameFromDHCPResponse>(this.SetHostnameFromDHCPCcrInternal), DispatcherQueue); }));
                return resultPort;
            }
            /// <summary>
            /// One attempt of SetHostnameFromDHCP. Keep the handler step before the async call, in
            /// the same order as the other internal methods.
            /// </summary>
            IEnumerator<ITask> SetHostnameFromDHCPCcrInternal(SetHostnameFromDHCPRequest request, PortSet<SetHostnameFromDHCPResponse, Exception> resultPort)
            {
                DerivedCallback<SetHostnameFromDHCPResponse> callback = new DerivedCallback<SetHostnameFromDHCPResponse>(resultPort);
                
                SetHostnameFromDHCPCompletedEventHandler asyncHandler;
                // Must run before SetHostnameFromDHCPAsync is called, because the completion event
                // is delivered to this handler.
                yield return Arbiter.FromHandler(out asyncHandler); //Associate the event handler that will be called if the async call succeeds
                DerivedErrorCallback<SetHostnameFromDHCPResponse> ErrorCallback = new DerivedErrorCallback<SetHostnameFromDHCPResponse>(resultPort, asyncHandler);

                try
                {
                    // Returns immediately. The outcome arrives through asyncHandler.
                    SetHostnameFromDHCPAsync(request);
                }
                catch (Exception e)
                {
                    // if the call was not asynchronous, this handles the exception and sets an error on the resultPort
                    ErrorCallback.Invoke(e);
                }

                //Use a choice listener to receive evetually calls
                yield return Arbiter.Choice<SetHostnameFromDHCPCompletedEventArgs>(
                    Arbiter.FromEvent<SetHostnameFromDHCPCompletedEventArgs>(asyncHandler),
                    callback.Invoke, //associated callback in case of success
                    ErrorCallback.Invoke);          //associated callback in case of error
            }
            #endregion DhcpHostname

            #region DNS
            /// <summary>
            /// Reads the DNS settings without blocking. The response or an Exception is posted to
            /// the returned port.
            /// </summary>
            public PortSet<GetDNSResponse, Exception> GetDNSCcr(GetDNS request)
            {
                PortSet<GetDNSResponse, Exception> resultPort = new PortSet<GetDNSResponse, Exception>();
                // Runs on DispatcherQueue, so the calling thread never waits on the network.
                Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => { return CcrHelpers.InvokeWithRetry<GetDNSRequest, GetDNSResponse>(new GetDNSRequest(request), resultPort, new CcrHelpers.CcrInternalRequestDelegate<GetDNSRequest, GetDNSResponse>(this.GetDNSCcrInternal), DispatcherQueue); }));
                return resultPort;
            }
            /// <summary>
            /// One attempt of GetDNS, started by InvokeWithRetry and possibly run again on retry.
            /// </summary>
            IEnumerator<ITask> GetDNSCcrInternal(GetDNSRequest request, PortSet<GetDNSResponse, Exception> resultPort)
            {
                DerivedCallback<GetDNSResponse> callback = new DerivedCallback<GetDNSResponse>(resultPort);
                
                GetDNSCompletedEventHandler asyncHandler;
                // Must run before GetDNSAsync is called, so the completion event has a receiver.
                yield return Arbiter.FromHandler(out asyncHandler); //Associate the event handler that will be called if the async call succeeds
                DerivedErrorCallback<GetDNSResponse> ErrorCallback = new DerivedErrorCallback<GetDNSResponse>(resultPort, asyncHandler);

                try
                {
                    GetDNSAsync(request);
                }
                catch (Exception e)
                {
                    // if the call was not asynchronous, this handles the exception and sets an error on the resultPort
                    ErrorCallback.Invoke(e);
                }

                //Use a choice listener to receive evetually calls
                yield return Arbiter.Choice<GetDNSCompletedEventArgs>(
                    Arbiter.FromEvent<GetDNSCompletedEventArgs>(asyncHandler),
                    callback.Invoke, //associated callback in case of success
                    ErrorCallback.Invoke);          //associated callback in case of error
            }


            /// <summary>
            /// Writes the DNS settings. The response or an Exception comes back on the returned
            /// port.
            /// </summary>
            public PortSet<SetDNSResponse, Exception> SetDNSCcr(SetDNS request)
            {
                PortSet<SetDNSResponse, Exception> resultPort = new PortSet<SetDNSResponse, Exception>();
                Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => { return CcrHelpers.InvokeWithRetry<SetDNSRequest, SetDNSResponse>(new SetDNSRequest(request), resultPort, new CcrHelpers.CcrInternalRequestDelegate<SetDNSRequest, SetDNSResponse>(this.SetDNSCcrInternal), DispatcherQueue); }));
                return resultPort;
            }
            /// <summary>
            /// One attempt of SetDNS. Keep the same ordering as the other internal methods: handler
            /// first, then the call, then the choice.
            /// </summary>
            IEnumerator<ITask> SetDNSCcrInternal(SetDNSRequest request, PortSet<SetDNSResponse, Exception> resultPort)
            {
                DerivedCallback<SetDNSResponse> callback = new DerivedCallback<SetDNSResponse>(resultPort);
                
                SetDNSCompletedEventHandler asyncHandler;
                // Must run before SetDNSAsync is called, for the same reason as in the other
                // internal methods.
                yield return Arbiter.FromHandler(out asyncHandler); //Associate the event handler that will be called if the async call succeeds
                DerivedErrorCallback<SetDNSResponse> ErrorCallback = new DerivedErrorCallback<SetDNSResponse>(resultPort, asyncHandler);

                try
                {
                    SetDNSAsync(request);
                }
                catch (Exception e)
                {
                    // if the call was not asynchronous, this handles the exception and sets an error on the resultPort
                    ErrorCallback.Invoke(e);
                }

                //Use a choice listener to receive evetually calls
                yield return Arbiter.Choice<SetDNSCompletedEventArgs>(
                    Arbiter.FromEvent<SetDNSCompletedEventArgs>(asyncHandler),
                    callback.Invoke, //associated callback in case of success
                    ErrorCallback.Invoke);          //associated callback in case of error
            }
            #endregion Dns

            #region Ntp
            /// <summary>
            /// Reads the NTP settings without blocking. The result arrives on the returned port.
            /// </summary>
            public PortSet<GetNTPResponse, Exception> GetNTPCcr(GetNTP request)
            {
                PortSet<GetNTPResponse, Exception> resultPort = new PortSet<GetNTPResponse, Exception>();
                Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => { return CcrHelpers.InvokeWithRetry<GetNTPRequest, GetNTPResponse>(new GetNTPRequest(request), resultPort, new CcrHelpers.CcrInternalRequestDelegate<GetNTPRequest, GetNTPResponse>(this.GetNTPCcrInternal), DispatcherQueue); }));
                return resultPort;
            }
            /// <summary>
            /// One attempt of GetNTP, run by InvokeWithRetry.
            /// </summary>
            IEnumerator<ITask> GetNTPCcrInternal(GetNTPRequest request, PortSet<GetNTPResponse, Exception> resultPort)
            {
                DerivedCallback<GetNTPResponse> callback = new DerivedCallback<GetNTPResponse>(resultPort);
                
                GetNTPCompletedEventHandler asyncHandler;
                // Must run before GetNTPAsync is called, because the completion event is delivered
                // to this handler.
                yield return Arbiter.FromHandler(out asyncHandler); //Associate the event handler that will be called if the async call succeeds
                DerivedErrorCallback<GetNTPResponse> ErrorCallback = new DerivedErrorCallback<GetNTPResponse>(resultPort, asyncHandler);

                try
                {
                    GetNTPAsync(request);
                }
                catch (Exception e)
                {
                    // if the call was not asynchronous, this handles the exception and sets an error on the resultPort
                    ErrorCallback.Invoke(e);
                }

                //Use a choice listener to receive evetually calls
                yield return Arbiter.Choice<GetNTPCompletedEventArgs>(
                    Arbiter.FromEvent<GetNTPCompletedEventArgs>(asyncHandler),
                    callback.Invoke, //associated callback in case of success
                    ErrorCallback.Invoke);          //associated callback in case of error
            }


            /// <summary>
            /// Writes the NTP settings. The response or an Exception is posted to the returned
            /// port.
            /// </summary>
            public PortSet<SetNTPResponse, Exception> SetNTPCcr(SetNTP request)
            {
                PortSet<SetNTPResponse, Exception> resultPort = new PortSet<SetNTPResponse, Exception>();
                Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => { return CcrHelpers.InvokeWithRetry<SetNTPRequest, SetNTPResponse>(new SetNTPRequest(request), resultPort, new CcrHelpers.CcrInternalRequestDelegate<SetNTPRequest, SetNTPResponse>(this.SetNTPCcrInternal), DispatcherQueue); }));
                return resultPort;
            }
            /// <summary>
            /// One attempt of SetNTP, using the same handler, call and choice sequence.
            /// </summary>
            IEnumerator<ITask> SetNTPCcrInternal(SetNTPRequest request, PortSet<SetNTPResponse, Exception> resultPort)
            {
                DerivedCallback<SetNTPResponse> callback = new DerivedCallback<SetNTPResponse>(resultPort);
                
                SetNTPCompletedEventHandler asyncHandler;
                // Must run before SetNTPAsync is called.
                yield return Arbiter.FromHandler(out asyncHandler); //Associate the event handler that will be called if the async call succeeds
                DerivedErrorCallback<SetNTPResponse> ErrorCallback = new DerivedErrorCallback<SetNTPResponse>(resultPort, asyncHandler);

                try
                {
                    SetNTPAsync(request);
                }
                catch (Exception e)
                {
                    // if the call was not asynchronous, this handles the exception and sets an error on the resultPort
                    ErrorCallback.Invoke(e);
                }

                //Use a choice listener to receive evetually calls
                yield return Arbiter.Choice<SetNTPCompletedEventArgs>(
                    Arbiter.FromEvent<SetNTPCompletedEventArgs>(asyncHandler),
                    callback.Invoke, //associated callback in case of success
                    ErrorCallback.Invoke);          //associated callback in case of error
            }
            #endregion Ntp

            #region DynamicDns
            /// <summary>
            /// Reads the dynamic DNS settings without blocking.
            /// </summary>
            public PortSet<GetDynamicDNSResponse, Exception> GetDynamicDNSCcr(GetDynamicDNS request)
            {
                PortSet<GetDynamicDNSResponse, Exception> resultPort = new PortSet<GetDynamicDNSResponse, Exception>();
                Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => { return CcrHelpers.InvokeWithRetry<GetDynamicDNSRequest, GetDynamicDNSResponse>(new GetDynamicDNSRequest(request), resultPort, new CcrHelpers.CcrInternalRequestDelegate<GetDynamicDNSRequest, GetDynamicDNSResponse>(this.GetDynamicDNSCcrInternal), DispatcherQueue); }));
                return resultPort;
            }
            /// <summary>
            /// One attempt of GetDynamicDNS, run by InvokeWithRetry.
            /// </summary>
            IEnumerator<ITask> GetDynamicDNSCcrInternal(GetDynamicDNSRequest request, PortSet<GetDynamicDNSResponse, Exception> resultPort)
            {
                DerivedCallback<GetDynamicDNSResponse> callback = new DerivedCallback<GetDynamicDNSResponse>(resultPort);
                
                GetDynamicDNSCompletedEventHandler asyncHandler;
                // Must run before GetDynamicDNSAsync is called.
                yield return Arbiter.FromHandler(out asyncHandler); //Associate the event handler that will be called if the async call succeeds
                DerivedErrorCallback<GetDynamicDNSResponse> ErrorCallback = new DerivedErrorCallback<GetDynamicDNSResponse>(resultPort, asyncHandler);

                try
                {
                    GetDynamicDNSAsync(request);
                }
                catch (Exception e)
                {
                    // if the call was not asynchronous, this handles the exception and sets an error on the resultPort
                    ErrorCallback.Invoke(e);
                }

                //Use a choice listener to receive evetually calls
                yield return Arbiter.Choice<GetDynamicDNSCompletedEventArgs>(
                    Arbiter.FromEvent<GetDynamicDNSCompletedEventArgs>(asyncHandler),
                    callback.Invoke, //associated callback in case of success
                    ErrorCallback.Invoke);          //associated callback in case of error
            }


            /// <summary>
            /// Writes the dynamic DNS settings. The outcome arrives on the returned port.
            /// </summary>
            public PortSet<SetDynamicDNSResponse, Exception> SetDynamicDNSCcr(SetDynamicDNS request)
            {
                PortSet<SetDynamicDNSResponse, Exception> resultPort = new PortSet<SetDynamicDNSResponse, Exception>();
                Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => { return CcrHelpers.InvokeWithRetry<SetDynamicDNSRequest, SetDynamicDNSResponse>(new SetDynamicDNSRequest(request), resultPort, new CcrHelpers.CcrInternalRequestDelegate<SetDynamicDNSRequest, SetDynamicDNSResponse>(this.SetDynamicDNSCcrInternal), DispatcherQueue); }));
                return resultPort;
            }
            /// <summary>
            /// One attempt of SetDynamicDNS.
            /// </summary>
            IEnumerator<ITask> SetDynamicDNSCcrInternal(SetDynamicDNSRequest request, PortSet<SetDynamicDNSResponse, Exception> resultPort)
            {
                DerivedCallback<SetDynamicDNSResponse> callback = new DerivedCallback<SetDynamicDNSResponse>(resultPort);
                
                SetDynamicDNSCompletedEventHandler asyncHandler;
                // Must run before SetDynamicDNSAsync is called.
                yield return Arbiter.FromHandler(out asyncHandler); //Associate the event handler that will be called if the async call succeeds
                DerivedErrorCallback<SetDynamicDNSResponse> ErrorCallback = new DerivedErrorCallback<SetDynamicDNSResponse>(resultPort, asyncHandler);

                try
                {
                    SetDynamicDNSAsync(request);
                }
                catch (Exception e)
                {
                    // if the call was not asynchronous, this handles the exception and sets an error on the resultPort
                    ErrorCallback.Invoke(e);
                }

                //Use a choice listener to receive evetually calls
                yield return Arbiter.Choice<SetDynamicDNSCompletedEventArgs>(
                    Arbiter.FromEvent<SetDynamicDNSCompletedEventArgs>(asyncHandler),
                    callback.Invoke, //associated callback in case of success
                    ErrorCallback.Invoke);          //associated callback in case of error
            }
            #endregion DynamicDns

            #region NetworkInterfaces
            /// <summary>
            /// The success branch of this port carries the interface array itself rather than a
            /// response wrapper. Callers receive NetworkInterface[] directly.
            /// </summary>
            public PortSet<OnvifServicesLatest.NetworkInterface[], Exception> GetNetworkInterfacesCcr(GetNetworkInterfaces request)
            {
                PortSet<OnvifServicesLatest.NetworkInterface[], Exception> resultPort = new PortSet<OnvifServicesLatest.NetworkInterface[], Exception>();
                // The type arguments here must match the array type of the port, or the internal
                // delegate will not bind.
                Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => { return CcrHelpers.InvokeWithRetry<GetNetworkInterfacesRequest, OnvifServicesLatest.NetworkInterface[]>(new GetNetworkInterfacesRequest(request), resultPort, new CcrHelpers.CcrInternalRequestDelegate<GetNetworkInterfacesRequest, OnvifServicesLatest.NetworkInterface[]>(this.GetNetworkInterfacesCcrInternal), DispatcherQueue); }));
                return resultPort;
            }
            /// <summary>
            /// One attempt of GetNetworkInterfaces. The callback posts the array to resultPort.
            /// </summary>
            IEnumerator<ITask> GetNetworkInterfacesCcrInternal(GetNetworkInterfacesRequest request, PortSet<OnvifServicesLatest.NetworkInterface[], Exception> resultPort)
            {
                DerivedCallback<OnvifServicesLatest.NetworkInterface[]> callback = new DerivedCallback<OnvifServicesLatest.NetworkInterface[]>(resultPort);
                
                GetNetworkInterfacesCompletedEventHandler asyncHandler;
                // Must run before GetNetworkInterfacesAsync is called.
                yield return Arbiter.FromHandler(out asyncHandler); //Associate the event handler that will be called if the async call succeeds
                DerivedErrorCallback<OnvifServicesLatest.NetworkInterface[]> ErrorCallback = new DerivedErrorCallback<OnvifServicesLatest.NetworkInterface[]>(resultPort, asyncHandler);

                try
                {
                    GetNetworkInterfacesAsync(request);
                }
                catch (Exception e)
                {
                    // if the call was not asynchronous, this handles the exception and sets an error on the resultPort
                    ErrorCallback.Invoke(e);
                }

                //Use a choice listener to receive evetually calls
                yield return Arbiter.Choice<GetNetworkInterfacesCompletedEventArgs>(
                    Arbiter.FromEvent<GetNetworkInterfacesCompletedEventArgs>(asyncHandler),
                    callback.Invoke, //associated callback in case of success
                    ErrorCallback.Invoke);          //associated callback in case of error
            }


            /// <summary>
            /// Writes the network interface settings. The response or an Exception is posted to the
            /// returned port.
            /// </summary>
            public PortSet<SetNetworkInterfacesResponse, Exception> SetNetworkInterfacesCcr(SetNetworkInterfaces request)
            {
                PortSet<SetNetworkInterfacesResponse, Exception> resultPort = new PortSet<SetNetworkInterfacesResponse, Exception>();
                Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => { return CcrHelpers.InvokeWithRetry<SetNetworkInterfacesRequest, SetNetworkInterfacesResponse>(new SetNetworkInterfacesRequest(request), resultPort, new CcrHelpers.CcrInternalRequestDelegate<SetNetworkInterfacesRequest, SetNetworkInterfacesResponse>(this.SetNetworkInterfacesCcrInternal), DispatcherQueue); }));
                return resultPort;
            }
            /// <summary>
            /// One attempt of SetNetworkInterfaces.
            /// </summary>
            IEnumerator<ITask> SetNetworkInterfacesCcrInternal(SetNetworkInterfacesRequest request, PortSet<SetNetworkInterfacesResponse, Exception> resultPort)
            {
                DerivedCallback<SetNetworkInterfacesResponse> callback = new DerivedCallback<SetNetworkInterfacesResponse>(resultPort);
                
                SetNetworkInterfacesCompletedEventHandler asyncHandler;
                // Must run before SetNetworkInterfacesAsync is called.
                yield return Arbiter.FromHandler(out asyncHandler); //Associate the event handler that will be called if the async call succeeds
                DerivedErrorCallback<SetNetworkInterfacesResponse> ErrorCallback = new DerivedErrorCallback<SetNetworkInterfacesResponse>(resultPort, asyncHandler);

                try
                {
                    SetNetworkInterfacesAsync(request);
                }
                catch (Exception e)
                {
                    // if the call was not asynchronous, this handles the exception and sets an error on the resultPort
                    ErrorCallback.Invoke(e);
                }

                //Use a choice listener to receive evetually calls
                yield return Arbiter.Choice<SetNetworkInterfacesCompletedEventArgs>(
                    Arbiter.FromEvent<SetNetworkInterfacesCompletedEventArgs>(asyncHandler),
                    callback.Invoke, //associated callback in case of success
                    ErrorCallback.Invoke);          //associated callback in case of error
            }
            #endregion NetworkInterfaces

            #region NetworkProtocols
            /// <summary>
            /// The success branch carries NetworkProtocol[] directly, not a response object.
            /// </summary>
            public PortSet<OnvifServicesLatest.NetworkProtocol[], Exception> GetNetworkProtocolsCcr(GetNetworkProtocols request)
            {
                PortSet<OnvifServicesLatest.NetworkProtocol[], Exception> resultPort = new PortSet<OnvifServicesLatest.NetworkProtocol[], Exception>();
                Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => { return CcrHelpers.InvokeWithRetry<GetNetworkProtocolsRequest, OnvifServicesLatest.NetworkProtocol[]>(new GetNetworkProtocolsRequest(request), resultPort, new CcrHelpers.CcrInternalRequestDelegate<GetNetworkProtocolsRequest, OnvifServicesLatest.NetworkProtocol[]>(this.GetNetworkProtocolsCcrInternal), DispatcherQueue); }));
                return resultPort;
            }
            /// <summary>
            /// One attempt of GetNetworkProtocols. The callback posts the protocol array.
            /// </summary>
            IEnumerator<ITask> GetNetworkProtocolsCcrInternal(GetNetworkProtocolsRequest request, PortSet<OnvifServicesLatest.NetworkProtocol[], Exception> resultPort)
            {
                DerivedCallback<OnvifServicesLatest.NetworkProtocol[]> callback = new DerivedCallback<OnvifServicesLatest.NetworkProtocol[]>(resultPort);
                
                GetNetworkProtocolsCompletedEventHandler asyncHandler;
                // Must run before GetNetworkProtocolsAsync is called.
                yield return Arbiter.FromHandler(out asyncHandler); //Associate the event handler that will be called if the async call succeeds
                DerivedErrorCallback<OnvifServicesLatest.NetworkProtocol[]> ErrorCallback = new DerivedErrorCallback<OnvifServicesLatest.NetworkProtocol[]>(resultPort, asyncHandler);

                try
                {
                    GetNetworkProtocolsAsync(request);
                }
                catch (Exception e)
                {
                    // if the call was not asynchronous, this handles the exception and sets an error on the resultPort
                    ErrorCallback.Invoke(e);
                }

                //Use a choice listener to receive evetually calls
                yield return Arbiter.Choice<GetNetworkProtocolsCompletedEventArgs>(
                    Arbiter.FromEvent<GetNetworkProtocolsCompletedEventArgs>(asyncHandler),
                    callback.Invoke, //associated callback in case of success
                    ErrorCallback.Invoke);          //associated callback in case of error
            }


            /// <summary>
            /// Unlike the other setters, this one takes the protocol array itself rather than a
            /// request object. The array is wrapped into SetNetworkProtocolsRequest below.
            /// </summary>
            public PortSet<SetNetworkProtocolsResponse, Exception> SetNetworkProtocolsCcr(OnvifServicesLatest.NetworkProtocol[] request)
            {
                PortSet<SetNetworkProtocolsResponse, Exception> resultPort = new PortSet<SetNetworkProtocolsResponse, Exception>();
                // The wrapper is built once from the caller's array and reused by every retry
                // attempt.
                Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => { return CcrHelpers.InvokeWithRetry<SetNetworkProtocolsRequest, SetNetworkProtocolsResponse>(new SetNetworkProtocolsRequest(request), resultPort, new CcrHelpers.CcrInternalRequestDelegate<SetNetworkProtocolsRequest, SetNetworkProtocolsResponse>(this.SetNetworkProtocolsCcrInternal), DispatcherQueue); }));
                return resultPort;
            }
            /// <summary>
            /// One attempt of SetNetworkProtocols.
            /// </summary>
            IEnumerator<ITask> SetNetworkProtocolsCcrInternal(SetNetworkProtocolsRequest request, PortSet<SetNetworkProtocolsResponse, Exception> resultPort)
            {
                DerivedCallback<SetNetworkProtocolsResponse> callback = new DerivedCallback<SetNetworkProtocolsResponse>(resultPort);
                
                SetNetworkProtocolsCompletedEventHandler asyncHandler;
                // Must run before SetNetworkProtocolsAsync is called.
                yield return Arbiter.FromHandler(out asyncHandler); //Associate the event handler that will be called if the async call succeeds
                DerivedErrorCallback<SetNetworkProtocolsResponse> ErrorCallback = new DerivedErrorCallback<SetNetworkProtocolsResponse>(resultPort, asyncHandler);

                try
                {
                    SetNetworkProtocolsAsync(request);
                }
                catch (Exception e)
                {
                    // if the call was not asynchronous, this handles the exception and sets an error on the resultPort
                    ErrorCallback.Invoke(e);
                }

                //Use a choice listener to receive evetually calls
                yield return Arbiter.Choice<SetNetworkProtocolsCompletedEventArgs>(
                    Arbiter.FromEvent<SetNetworkProtocolsCompletedEventArgs>(asyncHandler),
                    callback.Invoke, //associated callback in case of success
                    ErrorCallback.Invoke);          //associated callback in case of error
            }
            #endregion NetworkProtocols

            #region DefaultGateway
            /// <summary>
            /// Reads the default gateway without blocking.
            /// </summary>
            public PortSet<GetNetworkDefaultGatewayResponse, Exception> GetNetworkDefaultGatewayCcr(GetNetworkDefaultGateway request)
            {
                PortSet<GetNetworkDefaultGatewayResponse, Exception> resultPort = new PortSet<GetNetworkDefaultGatewayResponse, Exception>();
                Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => { return CcrHelpers.InvokeWithRetry<GetNetworkDefaultGatewayRequest, GetNetworkDefaultGatewayResponse>(new GetNetworkDefaultGatewayRequest(request), resultPort, new CcrHelpers.CcrInternalRequestDelegate<GetNetworkDefaultGatewayRequest, GetNetworkDefaultGatewayResponse>(this.GetNetworkDefaultGatewayCcrInternal), DispatcherQueue); }));
                return resultPort;
            }
            /// <summary>
            /// One attempt of GetNetworkDefaultGateway.
            /// </summary>
            IEnumerator<ITask> GetNetworkDefaultGatewayCcrInternal(GetNetworkDefaultGatewayRequest request, PortSet<GetNetworkDefaultGatewayResponse, Exception> resultPort)
            {
                DerivedCallback<GetNetworkDefaultGatewayResponse> callback = new DerivedCallback<GetNetworkDefaultGatewayResponse>(resultPort);
                
                GetNetworkDefaultGatewayCompletedEventHandler asyncHandler;
                // Must run before GetNetworkDefaultGatewayAsync is called.
                yield return Arbiter.FromHandler(out asyncHandler); //Associate the event handler that will be called if the async call succeeds
                DerivedErrorCallback<GetNetworkDefaultGatewayResponse> ErrorCallback = new DerivedErrorCallback<GetNetworkDefaultGatewayResponse>(resultPort, asyncHandler);

                try
                {
                    GetNetworkDefaultGatewayAsync(request);
                }
                catch (Exception e)
                {
                    // if the call was not asynchronous, this handles the exception and sets an error on the resultPort
                    ErrorCallback.Invoke(e);
                }

                //Use a choice listener to receive evetually calls
                yield return Arbiter.Choice<GetNetworkDefaultGatewayCompletedEventArgs>(
                    Arbiter.FromEvent<GetNetworkDefaultGatewayCompletedEventArgs>(asyncHandler),
                    callback.Invoke, //associated callback in case of success
                    ErrorCallback.Invoke);          //associated callback in case of error
            }


            /// <summary>
            /// Writes the default gateway. The outcome arrives on the returned port.
            /// </summary>
            public PortSet<SetNetworkDefaultGatewayResponse, Exception> SetNetworkDefaultGatewayCcr(SetNetworkDefaultGateway request)
            {
                PortSet<SetNetworkDefaultGatewayResponse, Exception> resultPort = new PortSet<SetNetworkDefaultGatewayResponse, Exception>();
                Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => { return CcrHelpers.InvokeWithRetry<SetNetworkDefaultGatewayRequest, SetNetworkDefaultGatewayResponse>(new SetNetworkDefaultGatewayRequest(request), resultPort, new CcrHelpers.CcrInternalRequestDelegate<SetNetworkDefaultGatewayRequest, SetNetworkDefaultGatewayResponse>(this.SetNetworkDefaultGatewayCcrInternal), DispatcherQueue); }));
                return resultPort;
            }
            /// <summary>
            /// One attempt of SetNetworkDefaultGateway.
            /// </summary>
            IEnumerator<ITask> SetNetworkDefaultGatewayCcrInternal(SetNetworkDefaultGatewayRequest request, PortSet<SetNetworkDefaultGatewayResponse, Exception> resultPort)
            {
                DerivedCallback<SetNetworkDefaultGatewayResponse> callback = new DerivedCallback<SetNetworkDefaultGatewayResponse>(resultPort);
                
                SetNetworkDefaultGatewayCompletedEventHandler asyncHandler;
                // Must run before SetNetworkDefaultGatewayAsync is called.
                yield return Arbiter.FromHandler(out asyncHandler); //Associate the event handler that will be called if the async call succeeds
                DerivedErrorCallback<SetNetworkDefaultGatewayResponse> ErrorCallback = new DerivedErrorCallback<SetNetworkDefaultGatewayResponse>(resultPort, asyncHandler);

                try
                {
                    SetNetworkDefaultGatewayAsync(request);
                }
                catch (Exception e)
                {
                    // if the call was not asynchronous, this handles the exception and sets an error on the resultPort
                    ErrorCallback.Invoke(e);
                }

                //Use a choice listener to receive evetually calls
                yield return Arbiter.Choice<SetNetworkDefaultGatewayCompletedEventArgs>(
                    Arbiter.FromEvent<SetNetworkDefaultGatewayCompletedEventArgs>(asyncHandler),
                    callback.Invoke, //associated callback in case of success
                    ErrorCallback.Invoke);          //associated callback in case of error
            }
            #endregion DefaultGateway


            #region ZeroConfiguration

            /// <summary>
            /// Reads the zero-configuration settings without blocking.
            /// </summary>
            public PortSet<GetZeroConfigurationResponse, Exception> GetZeroConfigurationCcr(GetZeroConfiguration request)
            {
                PortSet<GetZeroConfigurationResponse, Exception> resultPort = new PortSet<GetZeroConfigurationResponse, Exception>();
                Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => { return CcrHelpers.InvokeWithRetry<GetZeroConfigurationRequest, GetZeroConfigurationResponse>(new GetZeroConfigurationRequest(request), resultPort, new CcrHelpers.CcrInternalRequestDelegate<GetZeroConfigurationRequest, GetZeroConfigurationResponse>(this.GetZeroConfigurationCcrInternal), DispatcherQueue); }));
                return resultPort;
            }
            /// <summary>
            /// One attempt of GetZeroConfiguration.
            /// </summary>
            IEnumerator<ITask> GetZeroConfigurationCcrInternal(GetZeroConfigurationRequest request, PortSet<GetZeroConfigurationResponse, Exception> resultPort)
            {
                DerivedCallback<GetZeroConfigurationResponse> callback = new DerivedCallback<GetZeroConfigurationResponse>(resultPort);

                GetZeroConfigurationCompletedEventHandler asyncHandler;
                // Must run before GetZeroConfigurationAsync is called.
                yield return Arbiter.FromHandler(out asyncHandler); //Associate the event handler that will be called if the async call succeeds
                DerivedErrorCallback<GetZeroConfigurationResponse> ErrorCallback = new DerivedErrorCallback<GetZeroConfigurationResponse>(resultPort, asyncHandler);

                try
                {
                    GetZeroConfigurationAsync(request);
                }
                catch (Exception e)
                {
                    // if the call was not asynchronous, this handles the exception and sets an error on the resultPort
                    ErrorCallback.Invoke(e);
                }

                //Use a choice listener to receive evetually calls
                yield return Arbiter.Choice<GetZeroConfigurationCompletedEventArgs>(
                    Arbiter.FromEvent<GetZeroConfigurationCompletedEventArgs>(asyncHandler),
                    callback.Invoke, //associated callback in case of success
                    ErrorCallback.Invoke);          //associated callback in case of error
            }



            /// <summary>
            /// Writes the zero-configuration settings. The response or an Exception is posted to
            /// the returned port.
            /// </summary>
            public PortSet<SetZeroConfigurationResponse, Exception> SetZeroConfigurationCcr(SetZeroConfiguration request)
            {
                PortSet<SetZeroConfigurationResponse, Exception> resultPort = new PortSet<SetZeroConfigurationResponse, Exception>();
                Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => { return CcrHelpers.InvokeWithRetry<SetZeroConfigurationRequest, SetZeroConfigurationResponse>(new SetZeroConfigurationRequest(request), resultPort, new CcrHelpers.CcrInternalRequestDelegate<SetZeroConfigurationRequest, SetZeroConfigurationResponse>(this.SetZeroConfigurationCcrInternal), DispatcherQueue); }));
                return resultPort;
            }
            /// <summary>
            /// One attempt of SetZeroConfiguration.
            /// </summary>
            IEnumerator<ITask> SetZeroConfigurationCcrInternal(SetZeroConfigurationRequest request, PortSet<SetZeroConfigurationResponse, Exception> resultPort)
            {
                DerivedCallback<SetZeroConfigurationResponse> callback = new DerivedCallback<SetZeroConfigurationResponse>(resultPort);

                SetZeroConfigurationCompletedEventHandler asyncHandler;
                // Must run before SetZeroConfigurationAsync is called, because the completion
                // event is delivered to this handler.
                yield return Arbiter.FromHandler(out asyncHandler); //Associate the event handler that will be called if the async call succeeds
                DerivedErrorCallback<SetZeroConfigurationResponse> ErrorCallback = new DerivedErrorCallback<SetZeroConfigurationResponse>(resultPort, asyncHandler);

                try
                {
                    SetZeroConfigurationAsync(request);
                }
                catch (Exception e)
                {
                    // if the call was not asynchronous, this handles the exception and sets an error on the resultPort
                    ErrorCallback.Invoke(e);
                }

                //Use a choice listener to receive evetually calls
                yield return Arbiter.Choice<SetZeroConfigurationCompletedEventArgs>(
                    Arbiter.FromEvent<SetZeroConfigurationCompletedEventArgs>(asyncHandler),
                    callback.Invoke, //associated callback in case of success
                    ErrorCallback.Invoke);          //associated callback in case of error
            }


            #endregion ZeroConfiguration

        }
    } // namespace Device
} // namespace ONVIFCommunicationLayer
