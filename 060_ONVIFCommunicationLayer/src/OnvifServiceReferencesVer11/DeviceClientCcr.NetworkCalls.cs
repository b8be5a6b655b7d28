/*
 * Exposes the device client's network-configuration operations as CCR-style asynchronous calls,
 * each answering through a PortSet that holds either a typed response or an Exception. Each public
 * method ending in Ccr builds a fresh result port, queues a SafeIterativeTask on the instance's
 * DispatcherQueue and returns the port at once, before any work has run. The queued task passes
 * the request, that port, the matching private iterator ending in CcrInternal and the same
 * DispatcherQueue to CcrHelpers.InvokeWithRetry, which then decides how the iterator is driven.
 * The public methods touch no instance state beyond DispatcherQueue, and each request and port
 * belongs to a single call.
 */
namespace ONVIFCommunicationLayer.OnvifServiceReferencesVer11
{
	using System;
	using System.Collections.Generic;
	using System.ServiceModel;
	using System.ServiceModel.Channels;
	using System.ServiceModel.Discovery;
	using Microsoft.Ccr.Core;
	using System.Collections;
	using UnitDriverBase;
	using OnvifServicesVer11.OnvifServiceReferencesVer11;
	using OnvifServicesVer11;

    public partial class DeviceClientCcr : IDisposable
	{
        /// <summary>
        /// Like every other CcrInternal method here, it takes (request, result port) and returns
        /// IEnumerator&lt;ITask&gt;, the shape CcrHelpers.InvokeWithRetry accepts as its third
        /// argument.
        /// </summary>
        private IEnumerator<ITask> GetDNSCcrInternal(GetDNSRequest request, PortSet<GetDNSResponse, Exception> resultPort)
		{
            yield break;
        }


		/// <summary>
		/// Sets the pattern that every public method below repeats; only the request and response
		/// types and the iterator handed over differ.
		/// </summary>
		public PortSet<SetDNSResponse, Exception> SetDNSCcr(SetDNSRequest request)
		{
			// A new port per call keeps concurrent calls from seeing each other's results; because
			// the PortSet has a response side and an Exception side, a receiver that listens on
			// only one side misses the other kind of outcome.
			PortSet<SetDNSResponse, Exception> resultPort = new PortSet<SetDNSResponse, Exception>();

            // The lambda delays the InvokeWithRetry call until the dispatcher runs the task, since
            // Arbiter.Activate only queues it; the same DispatcherQueue is passed on so any
            // follow-up work the helper schedules stays on this queue.
            Arbiter.Activate(this.DispatcherQueue, new SafeIterativeTask(() => {
                return CcrHelpers.InvokeWithRetry(request, resultPort, SetDNSCcrInternal, this.DispatcherQueue);
            }));

			// Returned before the queued task has run, so the caller has to receive on the port,
			// for example with Arbiter.Choice over both sides, rather than expect a filled-in
			// result.
			return resultPort;
		}


		private IEnumerator<ITask> SetDNSCcrInternal(SetDNSRequest request, PortSet<SetDNSResponse, Exception> resultPort)
		{
            yield break;
        }


		/// <summary>
		/// Same scheduling as SetDNSCcr, with GetNTPCcrInternal as the iterator that the helper
		/// drives.
		/// </summary>
		public PortSet<GetNTPResponse, Exception> GetNTPCcr(GetNTPRequest request)
		{
			PortSet<GetNTPResponse, Exception> resultPort = new PortSet<GetNTPResponse, Exception>();

            // The method group GetNTPCcrInternal converts to the delegate InvokeWithRetry expects
            // because its parameter list matches the request and port types passed alongside it.
            Arbiter.Activate(this.DispatcherQueue, new SafeIterativeTask(() => { 
                return CcrHelpers.InvokeWithRetry(request, resultPort, GetNTPCcrInternal, this.DispatcherQueue);
            }));

			return resultPort;
		}


		private IEnumerator<ITask> GetNTPCcrInternal(GetNTPRequest request, PortSet<GetNTPResponse, Exception> resultPort)
		{
            // Writes a console trace line when the iterator body first executes; seven of the
            // internal methods in this file print such a line, so console output alone does not
            // show every call made here.
            Console.WriteLine("Client: Sent Ccr: GetNTP");

			yield break;
		}


		/// <summary>
		/// Queues SetNTPCcrInternal through the helper and hands back its own port without waiting.
		/// </summary>
		public PortSet<SetNTPResponse, Exception> SetNTPCcr(SetNTPRequest request)
		{
			PortSet<SetNTPResponse, Exception> resultPort = new PortSet<SetNTPResponse, Exception>();

            Arbiter.Activate(this.DispatcherQueue, new SafeIterativeTask(() => { 
                return CcrHelpers.InvokeWithRetry(request, resultPort, SetNTPCcrInternal, this.DispatcherQueue);
            }));

			return resultPort;
		}


		private IEnumerator<ITask> SetNTPCcrInternal(SetNTPRequest request, PortSet<SetNTPResponse, Exception> resultPort)
		{
            yield break;
        }


		/// <summary>
		/// Each Get or Set pair uses distinct generated request and response types, so a port from
		/// one operation cannot be passed to another's iterator.
		/// </summary>
		public PortSet<GetDynamicDNSResponse, Exception> GetDynamicDNSCcr(GetDynamicDNSRequest request)
		{
			PortSet<GetDynamicDNSResponse, Exception> resultPort = new PortSet<GetDynamicDNSResponse, Exception>();

            Arbiter.Activate(this.DispatcherQueue, new SafeIterativeTask(() => {
                return CcrHelpers.InvokeWithRetry(request, resultPort, GetDynamicDNSCcrInternal, this.DispatcherQueue);
            }));

			return resultPort;
		}


		private IEnumerator<ITask> GetDynamicDNSCcrInternal(GetDynamicDNSRequest request, PortSet<GetDynamicDNSResponse, Exception> resultPort)
		{
            // Printed from inside the iterator, so it appears on a dispatcher thread after
            // GetDynamicDNSCcr has already returned its port.
            Console.WriteLine("Client: Sent Ccr: GetDynamicDNS");

            yield break;
        }

		/// <summary>
		/// Same shape as the methods above; the request object is captured by the lambda, so
		/// changes the caller makes to it before the task runs are visible to the helper.
		/// </summary>
		public PortSet<SetDynamicDNSResponse, Exception> SetDynamicDNSCcr(SetDynamicDNSRequest request)
		{
			PortSet<SetDynamicDNSResponse, Exception> resultPort = new PortSet<SetDynamicDNSResponse, Exception>();

            Arbiter.Activate(this.DispatcherQueue, new SafeIterativeTask(() => {
                return CcrHelpers.InvokeWithRetry(request, resultPort, SetDynamicDNSCcrInternal, this.DispatcherQueue);
            }));

			return resultPort;
		}


		private IEnumerator<ITask> SetDynamicDNSCcrInternal(SetDynamicDNSRequest request, PortSet<SetDynamicDNSResponse, Exception> resultPort)
		{
            Console.WriteLine("Client: Sent Ccr: SetDynamicDNS");

			yield break;
		}

		/// <summary>
		/// Returns a port for the interface listing; the caller's receiver decides what happens
		/// when an Exception arrives instead of a response.
		/// </summary>
		public PortSet<GetNetworkInterfacesResponse, Exception> GetNetworkInterfacesCcr(GetNetworkInterfacesRequest request)
		{
			PortSet<GetNetworkInterfacesResponse, Exception> resultPort = new PortSet<GetNetworkInterfacesResponse, Exception>();

            Arbiter.Activate(this.DispatcherQueue, new SafeIterativeTask(() => {
                return CcrHelpers.InvokeWithRetry(request, resultPort, GetNetworkInterfacesCcrInternal, this.DispatcherQueue);
            }));

			return resultPort;
		}


		private IEnumerator<ITask> GetNetworkInterfacesCcrInternal(GetNetworkInterfacesRequest request, PortSet<GetNetworkInterfacesResponse, Exception> resultPort)
		{
            Console.WriteLine("Client: Sent Ccr: GetNetworkInterfaces");

			yield break;
		}

		/// <summary>
		/// Queues SetNetworkInterfacesCcrInternal; nothing is sent or checked on the calling
		/// thread.
		/// </summary>
		public PortSet<SetNetworkInterfacesResponse, Exception> SetNetworkInterfacesCcr(SetNetworkInterfacesRequest request)
		{
			PortSet<SetNetworkInterfacesResponse, Exception> resultPort = new PortSet<SetNetworkInterfacesResponse, Exception>();

            Arbiter.Activate(this.DispatcherQueue, new SafeIterativeTask(() => {
                return CcrHelpers.InvokeWithRetry(request, resultPort, SetNetworkInterfacesCcrInternal, this.DispatcherQueue);
            }));

			return resultPort;
		}


		private IEnumerator<ITask> SetNetworkInterfacesCcrInternal(SetNetworkInterfacesRequest request, PortSet<SetNetworkInterfacesResponse, Exception> resultPort)
		{
            yield break;
        }


		/// <summary>
		/// Protocol read wired the same way, with its own fresh port per call.
		/// </summary>
		public PortSet<GetNetworkProtocolsResponse, Exception> GetNetworkProtocolsCcr(GetNetworkProtocolsRequest request)
		{
			PortSet<GetNetworkProtocolsResponse, Exception> resultPort = new PortSet<GetNetworkProtocolsResponse, Exception>();

            Arbiter.Activate(this.DispatcherQueue, new SafeIterativeTask(() => {
                return CcrHelpers.InvokeWithRetry(request, resultPort, GetNetworkProtocolsCcrInternal, this.DispatcherQueue);
            }));

			return resultPort;
		}


		private IEnumerator<ITask> GetNetworkProtocolsCcrInternal(GetNetworkProtocolsRequest request, PortSet<GetNetworkProtocolsResponse, Exception> resultPort)
		{
            yield break;
        }


		/// <summary>
		/// Protocol write wired the same way; the request captured by the lambda is used as-is.
		/// </summary>
		public PortSet<SetNetworkProtocolsResponse, Exception> SetNetworkProtocolsCcr(SetNetworkProtocolsRequest request)
		{
			PortSet<SetNetworkProtocolsResponse, Exception> resultPort = new PortSet<SetNetworkProtocolsResponse, Exception>();

            Arbiter.Activate(this.DispatcherQueue, new SafeIterativeTask(() => {
                return CcrHelpers.InvokeWithRetry(request, resultPort, SetNetworkProtocolsCcrInternal, this.DispatcherQueue);
            }));

			return resultPort;
		}


		private IEnumerator<ITask> SetNetworkProtocolsCcrInternal(SetNetworkProtocolsRequest request, PortSet<SetNetworkProtocolsResponse, Exception> resultPort)
		{
            yield break;
        }


		/// <summary>
		/// Gateway read; like its neighbours it relies on DispatcherQueue being set on this
		/// instance when the method is called, since Activate is given that queue.
		/// </summary>
		public PortSet<GetNetworkDefaultGatewayResponse, Exception> GetNetworkDefaultGatewayCcr(GetNetworkDefaultGatewayRequest request)
		{
			PortSet<GetNetworkDefaultGatewayResponse, Exception> resultPort = new PortSet<GetNetworkDefaultGatewayResponse, Exception>();

            Arbiter.Activate(this.DispatcherQueue, new SafeIterativeTask(() => {
                return CcrHelpers.InvokeWithRetry(request, resultPort, GetNetworkDefaultGatewayCcrInternal, this.DispatcherQueue);
            }));

			return resultPort;
		}


		private IEnumerator<ITask> GetNetworkDefaultGatewayCcrInternal(GetNetworkDefaultGatewayRequest request, PortSet<GetNetworkDefaultGatewayResponse, Exception> resultPort)
		{
            yield break;
        }


		/// <summary>
		/// Gateway write; the caller receives any result only through the returned port.
		/// </summary>
		public PortSet<SetNetworkDefaultGatewayResponse, Exception> SetNetworkDefaultGatewayCcr(SetNetworkDefaultGatewayRequest request)
		{
			PortSet<SetNetworkDefaultGatewayResponse, Exception> resultPort = new PortSet<SetNetworkDefaultGatewayResponse, Exception>();

            Arbiter.Activate(this.DispatcherQueue, new SafeIterativeTask(() => {
                return CcrHelpers.InvokeWithRetry(request, resultPort, SetNetworkDefaultGatewayCcrInternal, this.DispatcherQueue);
            }));

			return resultPort;
		}


		private IEnumerator<ITask> SetNetworkDefaultGatewayCcrInternal(SetNetworkDefaultGatewayRequest request, PortSet<SetNetworkDefaultGatewayResponse, Exception> resultPort)
		{
            yield break;
        }


        /// <summary>
        /// Zero-configuration read, scheduled through InvokeWithRetry like the others.
        /// </summary>
        public PortSet<GetZeroConfigurationResponse, Exception> GetZeroConfigurationCcr(GetZeroConfigurationRequest request)
		{
			PortSet<GetZeroConfigurationResponse, Exception> resultPort = new PortSet<GetZeroConfigurationResponse, Exception>();

            Arbiter.Activate(this.DispatcherQueue, new SafeIterativeTask(() => {
                return CcrHelpers.InvokeWithRetry(request, resultPort, GetZeroConfigurationCcrInternal, this.DispatcherQueue);
            }));

			return resultPort;
		}



		/// <summary>
		/// Trace line below marks when this iterator body first runs, not when the public method
		/// was called.
		/// </summary>
		private IEnumerator<ITask> GetZeroConfigurationCcrInternal(GetZeroConfigurationRequest request, PortSet<GetZeroConfigurationResponse, Exception> resultPort)
		{
            Console.WriteLine("Client: Sent Ccr: GetZeroConfiguration");

			yield break;
		}

		/// <summary>
		/// Zero-configuration write; returns immediately with a port specific to this call.
		/// </summary>
		public PortSet<SetZeroConfigurationResponse, Exception> SetZeroConfigurationCcr(SetZeroConfigurationRequest request)
		{
			PortSet<SetZeroConfigurationResponse, Exception> resultPort = new PortSet<SetZeroConfigurationResponse, Exception>();

            Arbiter.Activate(this.DispatcherQueue, new SafeIterativeTask(() => {
                return CcrHelpers.InvokeWithRetry(request, resultPort, SetZeroConfigurationCcrInternal, this.DispatcherQueue);
            }));

			return resultPort;
		}


		private IEnumerator<ITask> SetZeroConfigurationCcrInternal(SetZeroConfigurationRequest request, PortSet<SetZeroConfigurationResponse, Exception> resultPort)
		{
            Console.WriteLine("Client: Sent Ccr: SetZeroConfiguration");

			yield break;
		}

		/// <summary>
		/// IP address filter read, queued on the same DispatcherQueue as every other call in this
		/// file, so all of these operations share that queue's threads.
		/// </summary>
		public PortSet<GetIPAddressFilterResponse, Exception> GetIPAddressFilterCcr(GetIPAddressFilterRequest request)
		{
			PortSet<GetIPAddressFilterResponse, Exception> resultPort = new PortSet<GetIPAddressFilterResponse, Exception>();

            Arbiter.Activate(this.DispatcherQueue, new SafeIterativeTask(() => {
                return CcrHelpers.InvokeWithRetry(request, resultPort, GetIPAddressFilterCcrInternal, this.DispatcherQueue);
            }));

			return resultPort;
		}


		/// <summary>
		/// Last iterator in this file; it follows the same (request, port) signature that
		/// InvokeWithRetry expects.
		/// </summary>
		private IEnumerator<ITask> GetIPAddressFilterCcrInternal(GetIPAddressFilterRequest request, PortSet<GetIPAddressFilterResponse, Exception> resultPort)
		{
            Console.WriteLine("Client: Sent Ccr: GetIPAddressFilter");

			yield break;

		}		
	}
}
