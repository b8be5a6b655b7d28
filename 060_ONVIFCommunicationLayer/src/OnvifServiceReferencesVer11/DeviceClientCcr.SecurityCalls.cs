/*
 * Wraps device operations for IP address filters, access policy, certificates, PKCS#10 requests
 * and client certificate mode as asynchronous CCR calls. Each public method creates a fresh result
 * port, schedules a SafeIterativeTask on the class's DispatcherQueue and returns the port at once,
 * before the request is sent. The scheduled task passes the request, the port and a private
 * iterator to CcrHelpers.InvokeWithRetry. The iterator forwards the request to
 * Channel_V11.IDevice_Channel and copies whichever message comes back, a response or an exception,
 * onto the caller's port. Every operation here uses this same public/internal pair, so adding one
 * means copying a pair and changing its request and response types.
 */
using Microsoft.Ccr.Core;
using OnvifServicesVer11.OnvifServiceReferencesVer11;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using UnitDriverBase;

namespace ONVIFCommunicationLayer.OnvifServiceReferencesVer11
{
	public partial class DeviceClientCcr : IDisposable
	{
		/// <summary>
		/// The method returns before any device traffic happens. The outcome arrives later on the
		/// returned port, so a caller must attach a receiver for both the response type and
		/// Exception, or failures go unnoticed.
		/// </summary>
		public PortSet<SetIPAddressFilterResponse, Exception> SetIPAddressFilterCcr(SetIPAddressFilterRequest request)
		{
			// A new port for each call keeps the results of concurrent calls apart. The lambda
			// below captures this port, and the internal iterator posts to it.
			PortSet<SetIPAddressFilterResponse, Exception> resultPort = new PortSet<SetIPAddressFilterResponse, Exception>();

			// The work runs on DispatcherQueue, not on the caller's thread. The lambda delays the
			// InvokeWithRetry call until the task is scheduled. The iterator method is passed as a
			// delegate, so the helper decides when to create and run it.
			Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
				CcrHelpers.InvokeWithRetry(request, resultPort, SetIPAddressFilterCcrInternal, DispatcherQueue)));

			// The dispatcher may post a result before the caller attaches a receiver. CCR ports
			// queue messages, so a receiver attached afterwards still gets the result.
			return resultPort;
		}


		/// <summary>
		/// This iterator has a single step. Yielding the Choice suspends it until the channel's
		/// port delivers either a response or an exception. Exactly one of the two handlers then
		/// runs and posts that message to resultPort, and the iterator ends.
		/// </summary>
		private IEnumerator<ITask> SetIPAddressFilterCcrInternal(SetIPAddressFilterRequest request, PortSet<SetIPAddressFilterResponse, Exception> resultPort)
		{
			// A failure reported on the channel's port reaches the caller only as an Exception
			// message on resultPort, not as a thrown exception. The response object is posted as
			// received, without inspection.
			yield return this.Channel_V11.IDevice_Channel.SetIPAddressFilterCcr(request).Choice(
				value => resultPort.Post(value),
				exception => resultPort.Post(exception));
		}
		
		/// <summary>
		/// Same flow as SetIPAddressFilterCcr, but for adding a filter. Separate ports mean an add
		/// and a set issued together report independently, in whatever order the device answers.
		/// </summary>
		public PortSet<AddIPAddressFilterResponse, Exception> AddIPAddressFilterCcr(AddIPAddressFilterRequest request)
		{
			PortSet<AddIPAddressFilterResponse, Exception> resultPort = new PortSet<AddIPAddressFilterResponse, Exception>();

			Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
				CcrHelpers.InvokeWithRetry(request, resultPort, AddIPAddressFilterCcrInternal, DispatcherQueue)));

			return resultPort;
		}


		/// <summary>
		/// One Choice step, like the other internal iterators. Only the first message from the
		/// channel port is forwarded.
		/// </summary>
		private IEnumerator<ITask> AddIPAddressFilterCcrInternal(AddIPAddressFilterRequest request, PortSet<AddIPAddressFilterResponse, Exception> resultPort)
		{
			yield return this.Channel_V11.IDevice_Channel.AddIPAddressFilterCcr(request).Choice(
				value => resultPort.Post(value),
				exception => resultPort.Post(exception));
		}
		
		/// <summary>
		/// Queues a filter removal on DispatcherQueue and hands back the port at once. The port is
		/// the only way the caller learns whether the removal succeeded.
		/// </summary>
		public PortSet<RemoveIPAddressFilterResponse, Exception> RemoveIPAddressFilterCcr(RemoveIPAddressFilterRequest request)
		{
			PortSet<RemoveIPAddressFilterResponse, Exception> resultPort = new PortSet<RemoveIPAddressFilterResponse, Exception>();

			Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
				CcrHelpers.InvokeWithRetry(request, resultPort, RemoveIPAddressFilterCcrInternal, DispatcherQueue)));

			return resultPort;
		}


		/// <summary>
		/// Posts the removal response or exception to resultPort and ends after that single
		/// message.
		/// </summary>
		private IEnumerator<ITask> RemoveIPAddressFilterCcrInternal(RemoveIPAddressFilterRequest request, PortSet<RemoveIPAddressFilterResponse, Exception> resultPort)
		{
			yield return this.Channel_V11.IDevice_Channel.RemoveIPAddressFilterCcr(request).Choice(
				value => resultPort.Post(value),
				exception => resultPort.Post(exception));
		}
		
		/// <summary>
		/// A read-only call with the same shape as the write calls. The caller still receives a
		/// response object, not a plain value, and must unpack it.
		/// </summary>
		public PortSet<GetAccessPolicyResponse, Exception> GetAccessPolicyCcr(GetAccessPolicyRequest request)
		{
			PortSet<GetAccessPolicyResponse, Exception> resultPort = new PortSet<GetAccessPolicyResponse, Exception>();

			Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
				CcrHelpers.InvokeWithRetry(request, resultPort, GetAccessPolicyCcrInternal, DispatcherQueue)));

			return resultPort;
		}


		/// <summary>
		/// Relays the channel's GetAccessPolicy response or exception to resultPort unchanged.
		/// </summary>
		private IEnumerator<ITask> GetAccessPolicyCcrInternal(GetAccessPolicyRequest request, PortSet<GetAccessPolicyResponse, Exception> resultPort)
		{
			yield return this.Channel_V11.IDevice_Channel.GetAccessPolicyCcr(request).Choice(
				value => resultPort.Post(value),
				exception => resultPort.Post(exception));
		}
		
		/// <summary>
		/// Writes the access policy through the same InvokeWithRetry path as the reads. Nothing
		/// here tells the two kinds of call apart.
		/// </summary>
		public PortSet<SetAccessPolicyResponse, Exception> SetAccessPolicyCcr(SetAccessPolicyRequest request)
		{
			PortSet<SetAccessPolicyResponse, Exception> resultPort = new PortSet<SetAccessPolicyResponse, Exception>();

			Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
				CcrHelpers.InvokeWithRetry(request, resultPort, SetAccessPolicyCcrInternal, DispatcherQueue)));

			return resultPort;
		}


		/// <summary>
		/// Forwards exactly one outcome of the set-policy call to the caller's port.
		/// </summary>
		private IEnumerator<ITask> SetAccessPolicyCcrInternal(SetAccessPolicyRequest request, PortSet<SetAccessPolicyResponse, Exception> resultPort)
		{
			yield return this.Channel_V11.IDevice_Channel.SetAccessPolicyCcr(request).Choice(
				value => resultPort.Post(value),
				exception => resultPort.Post(exception));
		}
		
		/// <summary>
		/// Starts a certificate-creation request. Its outcome follows the same two-branch port
		/// contract as every other call in this class.
		/// </summary>
		public PortSet<CreateCertificateResponse, Exception> CreateCertificateCcr(CreateCertificateRequest request)
		{
			PortSet<CreateCertificateResponse, Exception> resultPort = new PortSet<CreateCertificateResponse, Exception>();

			Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
				CcrHelpers.InvokeWithRetry(request, resultPort, CreateCertificateCcrInternal, DispatcherQueue)));

			return resultPort;
		}


		/// <summary>
		/// Waits on the channel's port and relays whichever branch fires first to resultPort.
		/// </summary>
		private IEnumerator<ITask> CreateCertificateCcrInternal(CreateCertificateRequest request, PortSet<CreateCertificateResponse, Exception> resultPort)
		{
			yield return this.Channel_V11.IDevice_Channel.CreateCertificateCcr(request).Choice(
				value => resultPort.Post(value),
				exception => resultPort.Post(exception));
		}
		
		/// <summary>
		/// Starts a certificate listing. The response comes back as a single message on the
		/// returned port.
		/// </summary>
		public PortSet<GetCertificatesResponse, Exception> GetCertificatesCcr(GetCertificatesRequest request)
		{
			PortSet<GetCertificatesResponse, Exception> resultPort = new PortSet<GetCertificatesResponse, Exception>();

			Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
				CcrHelpers.InvokeWithRetry(request, resultPort, GetCertificatesCcrInternal, DispatcherQueue)));

			return resultPort;
		}


		/// <summary>
		/// Forwards the listing response or the exception without filtering it.
		/// </summary>
		private IEnumerator<ITask> GetCertificatesCcrInternal(GetCertificatesRequest request, PortSet<GetCertificatesResponse, Exception> resultPort)
		{
			yield return this.Channel_V11.IDevice_Channel.GetCertificatesCcr(request).Choice(
				value => resultPort.Post(value),
				exception => resultPort.Post(exception));
		}
		
		/// <summary>
		/// Queues a status query on the shared DispatcherQueue. Calls made in quick succession may
		/// finish in any order.
		/// </summary>
		public PortSet<GetCertificatesStatusResponse, Exception> GetCertificatesStatusCcr(GetCertificatesStatusRequest request)
		{
			PortSet<GetCertificatesStatusResponse, Exception> resultPort = new PortSet<GetCertificatesStatusResponse, Exception>();

			Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
				CcrHelpers.InvokeWithRetry(request, resultPort, GetCertificatesStatusCcrInternal, DispatcherQueue)));

			return resultPort;
		}


		/// <summary>
		/// Relays the status query's single outcome to resultPort.
		/// </summary>
		private IEnumerator<ITask> GetCertificatesStatusCcrInternal(GetCertificatesStatusRequest request, PortSet<GetCertificatesStatusResponse, Exception> resultPort)
		{
			yield return this.Channel_V11.IDevice_Channel.GetCertificatesStatusCcr(request).Choice(
				value => resultPort.Post(value),
				exception => resultPort.Post(exception));
		}
		
		/// <summary>
		/// Status update, built on the same pattern as its Get counterpart above. Callers should
		/// not assume a following Get sees the change until this port reports a response.
		/// </summary>
		public PortSet<SetCertificatesStatusResponse, Exception> SetCertificatesStatusCcr(SetCertificatesStatusRequest request)
		{
			PortSet<SetCertificatesStatusResponse, Exception> resultPort = new PortSet<SetCertificatesStatusResponse, Exception>();

			Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
				CcrHelpers.InvokeWithRetry(request, resultPort, SetCertificatesStatusCcrInternal, DispatcherQueue)));

			return resultPort;
		}


		/// <summary>
		/// Posts the status-update response or exception and ends.
		/// </summary>
		private IEnumerator<ITask> SetCertificatesStatusCcrInternal(SetCertificatesStatusRequest request, PortSet<SetCertificatesStatusResponse, Exception> resultPort)
		{
			yield return this.Channel_V11.IDevice_Channel.SetCertificatesStatusCcr(request).Choice(
				value => resultPort.Post(value),
				exception => resultPort.Post(exception));
		}
		
		/// <summary>
		/// Starts a deletion. A failure arrives as an Exception message on the port, not as a
		/// thrown error.
		/// </summary>
		public PortSet<DeleteCertificatesResponse, Exception> DeleteCertificatesCcr(DeleteCertificatesRequest request)
		{
			PortSet<DeleteCertificatesResponse, Exception> resultPort = new PortSet<DeleteCertificatesResponse, Exception>();

			Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
				CcrHelpers.InvokeWithRetry(request, resultPort, DeleteCertificatesCcrInternal, DispatcherQueue)));

			return resultPort;
		}


		/// <summary>
		/// One Choice step that forwards the deletion outcome.
		/// </summary>
		private IEnumerator<ITask> DeleteCertificatesCcrInternal(DeleteCertificatesRequest request, PortSet<DeleteCertificatesResponse, Exception> resultPort)
		{
			yield return this.Channel_V11.IDevice_Channel.DeleteCertificatesCcr(request).Choice(
				value => resultPort.Post(value),
				exception => resultPort.Post(exception));
		}
		
		/// <summary>
		/// The request type's name ends in RequestRequest because the operation itself is named
		/// GetPkcs10Request.
		/// </summary>
		public PortSet<GetPkcs10RequestResponse, Exception> GetPkcs10RequestCcr(GetPkcs10RequestRequest request)
		{
			PortSet<GetPkcs10RequestResponse, Exception> resultPort = new PortSet<GetPkcs10RequestResponse, Exception>();

			Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
				CcrHelpers.InvokeWithRetry(request, resultPort, GetPkcs10RequestCcrInternal, DispatcherQueue)));

			return resultPort;
		}


		/// <summary>
		/// Relays the response or exception for GetPkcs10Request to the caller's port.
		/// </summary>
		private IEnumerator<ITask> GetPkcs10RequestCcrInternal(GetPkcs10RequestRequest request, PortSet<GetPkcs10RequestResponse, Exception> resultPort)
		{
			yield return this.Channel_V11.IDevice_Channel.GetPkcs10RequestCcr(request).Choice(
				value => resultPort.Post(value),
				exception => resultPort.Post(exception));
		}
		
		/// <summary>
		/// Starts a certificate upload through the same retry helper and dispatcher as the other
		/// calls.
		/// </summary>
		public PortSet<LoadCertificatesResponse, Exception> LoadCertificatesCcr(LoadCertificatesRequest request)
		{
			PortSet<LoadCertificatesResponse, Exception> resultPort = new PortSet<LoadCertificatesResponse, Exception>();

			Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
				CcrHelpers.InvokeWithRetry(request, resultPort, LoadCertificatesCcrInternal, DispatcherQueue)));

			return resultPort;
		}


		/// <summary>
		/// Passes the upload result through to resultPort unchanged.
		/// </summary>
		private IEnumerator<ITask> LoadCertificatesCcrInternal(LoadCertificatesRequest request, PortSet<LoadCertificatesResponse, Exception> resultPort)
		{
			yield return this.Channel_V11.IDevice_Channel.LoadCertificatesCcr(request).Choice(
				value => resultPort.Post(value),
				exception => resultPort.Post(exception));
		}
		
		/// <summary>
		/// Reads the client certificate mode, using the same one-port-per-call contract as the
		/// other operations.
		/// </summary>
		public PortSet<GetClientCertificateModeResponse, Exception> GetClientCertificateModeCcr(GetClientCertificateModeRequest request)
		{
			PortSet<GetClientCertificateModeResponse, Exception> resultPort = new PortSet<GetClientCertificateModeResponse, Exception>();

			Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
				CcrHelpers.InvokeWithRetry(request, resultPort, GetClientCertificateModeCcrInternal, DispatcherQueue)));

			return resultPort;
		}


		/// <summary>
		/// Forwards the mode query's single outcome.
		/// </summary>
		private IEnumerator<ITask> GetClientCertificateModeCcrInternal(GetClientCertificateModeRequest request, PortSet<GetClientCertificateModeResponse, Exception> resultPort)
		{
			yield return this.Channel_V11.IDevice_Channel.GetClientCertificateModeCcr(request).Choice(
				value => resultPort.Post(value),
				exception => resultPort.Post(exception));
		}
		
		/// <summary>
		/// Sets the client certificate mode. As with the other setters, success is known only once
		/// a response message arrives on the returned port.
		/// </summary>
		public PortSet<SetClientCertificateModeResponse, Exception> SetClientCertificateModeCcr(SetClientCertificateModeRequest request)
		{
			PortSet<SetClientCertificateModeResponse, Exception> resultPort = new PortSet<SetClientCertificateModeResponse, Exception>();

			Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
				CcrHelpers.InvokeWithRetry(request, resultPort, SetClientCertificateModeCcrInternal, DispatcherQueue)));

			return resultPort;
		}


		/// <summary>
		/// Last of the internal iterators. It yields once and posts either the response or the
		/// exception to resultPort.
		/// </summary>
		private IEnumerator<ITask> SetClientCertificateModeCcrInternal(SetClientCertificateModeRequest request, PortSet<SetClientCertificateModeResponse, Exception> resultPort)
		{
			yield return this.Channel_V11.IDevice_Channel.SetClientCertificateModeCcr(request).Choice(
				value => resultPort.Post(value),
				exception => resultPort.Post(exception));
		}
	}
}
