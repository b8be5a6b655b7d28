using Microsoft.Ccr.Core;
using OnvifServicesLatest.Event;
using System;
using System.ServiceModel;
using ONVIFCommunicationLayer.ServiceWrappers;
using UnitDriverBase;

namespace ONVIFCommunicationLayer.Event
{
	/// <summary>
	/// Client for ONVIF PullPoint service
	/// </summary>
	public class PullPointClientCcr : IDisposable
	{

		//Use to detect redundant Dispose calls.
		private bool m_disposed = false;

		#region Properties

		/// <summary>
		/// Connection parameters of the camera.
		/// </summary>
		public OnvifConnectParams ConnectParams { get; set; }

		/// <summary>
		/// Address of ONVIF PullPoint service instance
		/// </summary>
		public string ServiceAddress { get; set; }

		/// <summary>
		/// CCR dispatcher queue
		/// </summary>
		private DispatcherQueue DispatcherQueue { get; set; }

		/// <summary>
		/// Use this to optimize because ChannelFactory is expensive and should be created once per service.
		/// </summary>
		private ChannelFactory<PullPointChannel> PullPointChannelFactory { get; set; }
		#endregion

		#region Construction

		/// <summary>
		/// Instantiates the client wrapper and brings it into ready state.
		/// </summary>
		/// <param name="connectParams">Camera uri to use for making this WCF service call</param>
		/// <param name="useWSAddressing">True to use an addressing version that allows responses
		/// from endpoints not using the wsa:To header.  This includes the use of anonymous urls
		/// for wsa:reply</param>
		public PullPointClientCcr(DispatcherQueue dispatcherQueue, OnvifConnectParams connectParams, string serviceAddress, bool useWSAddressing = false)
		{
			DispatcherQueue = dispatcherQueue;
			ConnectParams = connectParams;
            ServiceAddress = serviceAddress;
            // Built once from the properties just assigned, which must therefore be set first.
            // Every call shares this factory, and later changes to the properties do not rebuild
            // it.
            PullPointChannelFactory = ClientBuilder.BuildChannelFactory<PullPointChannel>(ConnectParams, ServiceAddress, useWSAddressing);
        }
		#endregion

		#region Dispose
		public void Dispose()
		{
			Dispose(true);
			// After an explicit Dispose the finalizer is skipped, since the factory is already
			// closed.
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			if (!m_disposed)
			{
				// Only the explicit path closes the factory; the finalizer leaves it alone.
				if (disposing)
				{
					if (PullPointChannelFactory != null)
					{
						PullPointChannelFactory.Close();
					}
				}
			}

			// Set outside the check, so later Dispose calls and the finalizer do nothing further.
			m_disposed = true;
		}

		~PullPointClientCcr()
		{
			Dispose(false);
		}

		#endregion

		/// <summary>
		/// Retrieves the messages held by this PullPoint
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		public PortSet<GetMessagesResponse, Exception> GetMessagesCcr(GetMessages request)
		{
			PortSet<GetMessagesResponse, Exception> resultPort = new PortSet<GetMessagesResponse, Exception>();
			// The port is returned before the request runs on the dispatcher. Messages or an
			// Exception are posted to it later, so the caller must receive on the port.
			Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
				CcrHelpers.InvokeWithRetry(new GetMessagesRequest(request), resultPort, GetMessagesCcrInternal, DispatcherQueue)
				));
			return resultPort;
		}

		/// <summary>
		/// Internal wrapped call to the service
		/// </summary>
		/// <param name="request"></param>
		/// <param name="resultPort"></param>
		/// <returns></returns>
		private System.Collections.Generic.IEnumerator<ITask> GetMessagesCcrInternal(GetMessagesRequest request, PortSet<GetMessagesResponse, Exception> resultPort)
		{
			// Each attempt gets its own channel from the shared factory, so a retry never reuses
			// an earlier attempt's channel.
			var serviceChannel = PullPointChannelFactory.CreateChannel();
			bool failed = false;
			// The iterator resumes only after the Choice gets a success or an exception, so the
			// channel is closed after the call ends. A null reply is posted as a null
			// GetMessagesResponse.
			yield return Arbiter.Choice(
				CcrTaskHelpers.IterativeTaskWithTimeout(
					callback => serviceChannel.BeginGetMessages(request, callback, null),
					serviceChannel.EndGetMessages,
					result => resultPort.Post(result != null ? result.GetMessagesResponse : null),
					failureException => { resultPort.Post(failureException); failed = true; },
					DispatcherQueue),
				delegate (SuccessResult success) { return; },
				delegate (Exception ex) { resultPort.Post(ex); });
			CcrServiceHelpers.CloseServiceChannel(serviceChannel);
		}

		/// <summary>
		/// Destroys this PullPoint
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		public PortSet<DestroyPullPointResponse, Exception> DestroyPullPointCcr(DestroyPullPoint request)
		{
			PortSet<DestroyPullPointResponse, Exception> resultPort = new PortSet<DestroyPullPointResponse, Exception>();
			// Same pattern as GetMessagesCcr: the port comes back at once, and the destroy outcome
			// or an Exception is posted to it later.
			Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
				CcrHelpers.InvokeWithRetry(new DestroyPullPointRequest(request), resultPort, DestroyPullPointCcrInternal, DispatcherQueue)
				));
			return resultPort;
		}

		/// <summary>
		/// Internal wrapped call to the service
		/// </summary>
		/// <param name="request"></param>
		/// <param name="resultPort"></param>
		/// <returns></returns>
		private System.Collections.Generic.IEnumerator<ITask> DestroyPullPointCcrInternal(DestroyPullPointRequest request, PortSet<DestroyPullPointResponse, Exception> resultPort)
		{
			// A fresh channel per attempt, closed only after the Choice below resolves.
			var serviceChannel = PullPointChannelFactory.CreateChannel();
			bool failed = false;
			yield return Arbiter.Choice(
				CcrTaskHelpers.IterativeTaskWithTimeout(
					callback => serviceChannel.BeginDestroyPullPoint(request, callback, null),
					serviceChannel.EndDestroyPullPoint,
					result => resultPort.Post(result != null ? result.DestroyPullPointResponse : null),
					failureException => { resultPort.Post(failureException); failed = true; },
					DispatcherQueue),
				delegate (SuccessResult success) { return; },
				delegate (Exception ex) { resultPort.Post(ex); });
			CcrServiceHelpers.CloseServiceChannel(serviceChannel);
		}
	}
}
