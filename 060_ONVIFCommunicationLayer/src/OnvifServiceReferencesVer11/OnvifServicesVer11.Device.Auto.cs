/*
 * Wraps three relay-output operations of the device service as CCR-style asynchronous calls. Each
 * public method creates a result port, queues a task on DispatcherQueue that runs the matching
 * internal iterator through CcrHelpers.InvokeWithRetry, and returns the port at once. Each
 * iterator opens a security context from the owner's credentials and the request's user, and
 * creates a channel to the "Device" endpoint. It then prepares the request credentials, issues the
 * asynchronous Begin call, and posts either the response or an Exception to the port. The three
 * operations follow identical steps and differ only in their request and response types and in the
 * Begin method they call.
 */
namespace ONVIFCommunicationLayer.OnvifServiceReferencesVer11
{
	using System.Xml.Serialization;
	using OnvifServicesVer11.OnvifServiceReferencesVer11;
	using System.Collections.Generic;
	using System.ServiceModel;
	using Microsoft.Ccr.Core;
	using UnitDriverBase;
	using System.ServiceModel.Channels;
	using System.Net.Security;
	using System;

	public partial class DeviceClientCcr : System.IDisposable
	{
		/// <summary>
		/// The port is returned before any request is sent, so the caller must receive on it to get
		/// either the response or the exception.
		/// </summary>
		public PortSet<GetRelayOutputsResponse, Exception> GetRelayOutputsCcr(GetRelayOutputsRequest request)
		{
			PortSet<GetRelayOutputsResponse, Exception> resultPort = new PortSet<GetRelayOutputsResponse, Exception>();
			Arbiter.Activate(DispatcherQueue,
				new SafeIterativeTask(delegate()
				{
					return UnitDriverBase.CcrHelpers.InvokeWithRetry(request, resultPort,
						GetRelayOutputsCcrInternal, DispatcherQueue);
				}));
			return resultPort;
		}

		IEnumerator<ITask> GetRelayOutputsCcrInternal(GetRelayOutputsRequest request, PortSet<GetRelayOutputsResponse, Exception> resultPort)
		{
			// Declared outside the using block because the asynchronous call below still needs the
			// channel after the security scope has closed.
			DeviceChannel serviceChannel = null;
			// Records a credential failure so that the iterator can exit only after the security
			// scope has been disposed.
			bool failed = false;
			using (SecurityContext.Determine(Owner.Credentials, request.User))
			{
				// Without a dispatcher queue, this iterator ends without posting anything to the
				// result port.
				if (DispatcherQueue != null)
				{
					serviceChannel = CreateChannelWithEndpoint<Device, DeviceChannel>(DispatcherQueue,
						SendTimeout, new Uri(EndpointAddresses["Device"]));
				}
				else yield break;
				// A non-null exception here becomes the result, and no request is sent to the
				// device.
				Exception failureException = SecurityContext.PrepareRequest(request.Credentials);
				if (failureException != null)
				{
					resultPort.Post(failureException);
					failed = true;
				}
			}
			if (failed)
				yield break;

			// Choice runs exactly one of the two handlers, so the port receives either the
			// response or the exception from the asynchronous call, never both.
			yield return Arbiter.Choice(Arbiter.FromAsyncEnd<GetRelayOutputsResponse>(
						delegate(AsyncCallback callback)
						{
							return ((Device)serviceChannel).BeginGetRelayOutputs(request, callback, null);
						}),
				delegate(GetRelayOutputsResponse response)
				{
					resultPort.Post(response);
				},
				delegate(Exception failureException)
				{
					resultPort.Post(failureException);
				}
			);
		}

		/// <summary>
		/// Same queue-and-return pattern as GetRelayOutputsCcr, but for changing relay output
		/// settings.
		/// </summary>
		public PortSet<SetRelayOutputSettingsResponse, Exception> SetRelayOutputSettingsCcr(SetRelayOutputSettingsRequest request)
		{
			PortSet<SetRelayOutputSettingsResponse, Exception> resultPort = new PortSet<SetRelayOutputSettingsResponse, Exception>();
			Arbiter.Activate(DispatcherQueue,
				new SafeIterativeTask(delegate()
				{
					return UnitDriverBase.CcrHelpers.InvokeWithRetry(request, resultPort,
						SetRelayOutputSettingsCcrInternal, DispatcherQueue);
				}));
			return resultPort;
		}

		/// <summary>
		/// Follows the same security, channel and credential steps as the relay-outputs iterator
		/// before calling BeginSetRelayOutputSettings.
		/// </summary>
		IEnumerator<ITask> SetRelayOutputSettingsCcrInternal(SetRelayOutputSettingsRequest request, PortSet<SetRelayOutputSettingsResponse, Exception> resultPort)
		{
			DeviceChannel serviceChannel = null;
			bool failed = false;
			using (SecurityContext.Determine(Owner.Credentials, request.User))
			{
				if (DispatcherQueue != null)
				{
					serviceChannel = CreateChannelWithEndpoint<Device, DeviceChannel>(DispatcherQueue,
						SendTimeout, new Uri(EndpointAddresses["Device"]));
				}
				else yield break;
				Exception failureException = SecurityContext.PrepareRequest(request.Credentials);
				if (failureException != null)
				{
					resultPort.Post(failureException);
					failed = true;
				}
			}
			// Stops here if credential preparation has already posted its exception.
			if (failed)
				yield break;

			yield return Arbiter.Choice(Arbiter.FromAsyncEnd<SetRelayOutputSettingsResponse>(
						delegate(AsyncCallback callback)
						{
							return ((Device)serviceChannel).BeginSetRelayOutputSettings(request, callback, null);
						}),
				delegate(SetRelayOutputSettingsResponse response)
				{
					resultPort.Post(response);
				},
				delegate(Exception failureException)
				{
					resultPort.Post(failureException);
				}
			);
		}

		/// <summary>
		/// Same pattern again, for setting the state of a relay output.
		/// </summary>
		public PortSet<SetRelayOutputStateResponse, Exception> SetRelayOutputStateCcr(SetRelayOutputStateRequest request)
		{
			PortSet<SetRelayOutputStateResponse, Exception> resultPort = new PortSet<SetRelayOutputStateResponse, Exception>();
			Arbiter.Activate(DispatcherQueue,
				new SafeIterativeTask(delegate()
				{
					return UnitDriverBase.CcrHelpers.InvokeWithRetry(request, resultPort,
						SetRelayOutputStateCcrInternal, DispatcherQueue);
				}));
			return resultPort;
		}

		/// <summary>
		/// Identical flow to the other iterators; only the request and response types and the Begin
		/// method differ.
		/// </summary>
		IEnumerator<ITask> SetRelayOutputStateCcrInternal(SetRelayOutputStateRequest request, PortSet<SetRelayOutputStateResponse, Exception> resultPort)
		{
			DeviceChannel serviceChannel = null;
			bool failed = false;
			using (SecurityContext.Determine(Owner.Credentials, request.User))
			{
				if (DispatcherQueue != null)
				{
					serviceChannel = CreateChannelWithEndpoint<Device, DeviceChannel>(DispatcherQueue,
						SendTimeout, new Uri(EndpointAddresses["Device"]));
				}
				else yield break;
				Exception failureException = SecurityContext.PrepareRequest(request.Credentials);
				if (failureException != null)
				{
					resultPort.Post(failureException);
					failed = true;
				}
			}
			if (failed)
				yield break;

			// The outcome is posted to the port that SetRelayOutputStateCcr returned to the
			// caller.
			yield return Arbiter.Choice(Arbiter.FromAsyncEnd<SetRelayOutputStateResponse>(
						delegate(AsyncCallback callback)
						{
							return ((Device)serviceChannel).BeginSetRelayOutputState(request, callback, null);
						}),
				delegate(SetRelayOutputStateResponse response)
				{
					resultPort.Post(response);
				},
				delegate(Exception failureException)
				{
					resultPort.Post(failureException);
				}
			);
		}
	}
}
