using Microsoft.Ccr.Core;
using OnvifServicesLatest;
using OnvifServicesLatest.Event;
using System;
using System.ServiceModel;
using ONVIFCommunicationLayer.ServiceWrappers;
using UnitDriverBase;

namespace ONVIFCommunicationLayer.Event
{
	/// <summary>
	/// Client for ONVIF NotificationProducer service
	/// </summary>
	public class NotificationProducerClientCcr : IDisposable
	{

		//Use to detect redundant Dispose calls.
		private bool m_disposed = false;

		#region Properties

		/// <summary>
		/// Connection parameters of the camera.
		/// </summary>
		public OnvifConnectParams ConnectParams { get; set; }

		/// <summary>
		/// Address of ONVIF NotificationProducer service instance
		/// </summary>
		public string ServiceAddress { get; set; }

		/// <summary>
		/// CCR dispatcher queue
		/// </summary>
		private DispatcherQueue DispatcherQueue { get; set; }

		/// <summary>
		/// Use this to optimize because ChannelFactory is expensive and should be created once per service.
		/// </summary>
		private ChannelFactory<NotificationProducerChannel> NotificationProducerChannelFactory { get; set; }
		#endregion

		#region Construction

		/// <summary>
		/// Instantiates the client wrapper and brings it into ready state.
		/// </summary>
		/// <param name="connectParams">Camera uri to use for making this WCF service call</param>
		/// <param name="useWSAddressing">True to use an addressing version that allows responses
		/// from endpoints not using the wsa:To header.  This includes the use of anonymous urls
		/// for wsa:reply</param>
		public NotificationProducerClientCcr(DispatcherQueue dispatcherQueue, OnvifConnectParams connectParams, string serviceAddress, bool useWSAddressing = false)
		{
			DispatcherQueue = dispatcherQueue;
			ConnectParams = connectParams;
            ServiceAddress = serviceAddress;
            // Built once from the properties assigned above, so they must be set first. Every call
            // shares this factory, and later changes to the properties do not rebuild it.
            NotificationProducerChannelFactory = ClientBuilder.BuildChannelFactory<NotificationProducerChannel>(ConnectParams, ServiceAddress, useWSAddressing);
        }
		#endregion

		#region Dispose
		public void Dispose()
		{
			Dispose(true);
			// After an explicit Dispose the finalizer has nothing left to do, so it is skipped.
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			if (!m_disposed)
			{
				if (disposing)
				{
					// The factory is closed only when disposing is true, never from the finalizer.
					if (NotificationProducerChannelFactory != null)
					{
						NotificationProducerChannelFactory.Close();
					}
				}
			}

			// Set even when nothing was closed, so repeated Dispose calls and the finalizer are
			// no-ops.
			m_disposed = true;
		}

		~NotificationProducerClientCcr()
		{
			Dispose(false);
		}

		#endregion

		/// <summary>
		/// Creates a subscription to this NotificationProducer
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		public PortSet<SubscribeResponse, Exception> SubscribeCcr(Subscribe request)
		{
			PortSet<SubscribeResponse, Exception> resultPort = new PortSet<SubscribeResponse, Exception>();
			// The work is queued on the dispatcher and the port is returned before the request is
			// sent. The outcome arrives later on the port as a SubscribeResponse or an Exception.
			// The request is wrapped in the SubscribeRequest message so InvokeWithRetry can hand
			// it to each attempt.
			Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
				CcrHelpers.InvokeWithRetry(new SubscribeRequest(request), resultPort, SubscribeCcrInternal, DispatcherQueue)
				));
			return resultPort;
		}

		/// <summary>
		/// Internal wrapped call to the service
		/// </summary>
		/// <param name="request"></param>
		/// <param name="resultPort"></param>
		/// <returns></returns>
		private System.Collections.Generic.IEnumerator<ITask> SubscribeCcrInternal(SubscribeRequest request, PortSet<SubscribeResponse, Exception> resultPort)
		{
			// Each attempt opens its own channel from the shared factory, so a retry never reuses
			// the channel of an earlier attempt.
			var serviceChannel = NotificationProducerChannelFactory.CreateChannel();
			bool failed = false;
			// Execution resumes here only after the Choice receives a success or an exception. The
			// channel is therefore closed after the call ends, not while it is in flight. A null
			// reply is posted as a null response, not as an exception.
			yield return Arbiter.Choice(
				CcrTaskHelpers.IterativeTaskWithTimeout(
					callback => serviceChannel.BeginSubscribe(request, callback, null),
					serviceChannel.EndSubscribe,
					result => resultPort.Post(result != null ? result.SubscribeResponse : null),
					failureException => { resultPort.Post(failureException); failed = true; },
					DispatcherQueue),
				delegate (SuccessResult success) { return; },
				delegate (Exception ex) { resultPort.Post(ex); });
			CcrServiceHelpers.CloseServiceChannel(serviceChannel);
		}

		/// <summary>
		/// Gets the last message published on a topic of this NotificationProducer
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		public PortSet<GetCurrentMessageResponse, Exception> GetCurrentMessageCcr(GetCurrentMessage request)
		{
			PortSet<GetCurrentMessageResponse, Exception> resultPort = new PortSet<GetCurrentMessageResponse, Exception>();
			// Same pattern as SubscribeCcr: the port comes back at once, and the current message
			// or an Exception is posted to it later.
			Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
				CcrHelpers.InvokeWithRetry(new GetCurrentMessageRequest(request), resultPort, GetCurrentMessageCcrInternal, DispatcherQueue)
				));
			return resultPort;
		}

		/// <summary>
		/// Internal wrapped call to the service
		/// </summary>
		/// <param name="request"></param>
		/// <param name="resultPort"></param>
		/// <returns></returns>
		private System.Collections.Generic.IEnumerator<ITask> GetCurrentMessageCcrInternal(GetCurrentMessageRequest request, PortSet<GetCurrentMessageResponse, Exception> resultPort)
		{
			// A fresh channel per attempt, closed once the Choice below resolves. A null reply is
			// posted as a null GetCurrentMessageResponse.
			var serviceChannel = NotificationProducerChannelFactory.CreateChannel();
			bool failed = false;
			yield return Arbiter.Choice(
				CcrTaskHelpers.IterativeTaskWithTimeout(
					callback => serviceChannel.BeginGetCurrentMessage(request, callback, null),
					serviceChannel.EndGetCurrentMessage,
					result => resultPort.Post(result != null ? result.GetCurrentMessageResponse : null),
					failureException => { resultPort.Post(failureException); failed = true; },
					DispatcherQueue),
				delegate (SuccessResult success) { return; },
				delegate (Exception ex) { resultPort.Post(ex); });
			CcrServiceHelpers.CloseServiceChannel(serviceChannel);
		}
	}
}
