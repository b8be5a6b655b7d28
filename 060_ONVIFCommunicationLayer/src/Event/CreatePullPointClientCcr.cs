using Microsoft.Ccr.Core;
using OnvifServicesLatest.Event;
using System;
using System.ServiceModel;
using ONVIFCommunicationLayer.ServiceWrappers;
using UnitDriverBase;

namespace ONVIFCommunicationLayer.Event
{
	/// <summary>
	/// Client for ONVIF CreatePullPoint service
	/// </summary>
	public class CreatePullPointClientCcr : IDisposable
	{

		//Use to detect redundant Dispose calls.
		private bool m_disposed = false;

		#region Properties

		/// <summary>
		/// Connection parameters of the camera.
		/// </summary>
		public OnvifConnectParams ConnectParams { get; set; }

		/// <summary>
		/// Address of ONVIF CreatePullPoint service instance
		/// </summary>
		public string ServiceAddress { get; set; }

		/// <summary>
		/// CCR dispatcher queue
		/// </summary>
		private DispatcherQueue DispatcherQueue { get; set; }

		/// <summary>
		/// Use this to optimize because ChannelFactory is expensive and should be created once per service.
		/// </summary>
		private ChannelFactory<CreatePullPointChannel> CreatePullPointChannelFactory { get; set; }
		#endregion

		#region Construction

		/// <summary>
		/// Instantiates the client wrapper and brings it into ready state.
		/// </summary>
		/// <param name="connectParams">Camera uri to use for making this WCF service call</param>
		/// <param name="useWSAddressing">True to use an addressing version that allows responses
		/// from endpoints not using the wsa:To header.  This includes the use of anonymous urls
		/// for wsa:reply</param>
		public CreatePullPointClientCcr(DispatcherQueue dispatcherQueue, OnvifConnectParams connectParams, string serviceAddress, bool useWSAddressing = false)
		{
			DispatcherQueue = dispatcherQueue;
			ConnectParams = connectParams;
            ServiceAddress = serviceAddress;
            // Built once from the properties set above, so they must be assigned first. Later
            // changes to them do not rebuild the factory.
            CreatePullPointChannelFactory = ClientBuilder.BuildChannelFactory<CreatePullPointChannel>(ConnectParams, ServiceAddress, useWSAddressing);
        }
		#endregion

		#region Dispose
		public void Dispose()
		{
			Dispose(true);
			// An explicit Dispose has already closed the factory, so the finalizer is skipped.
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			if (!m_disposed)
			{
				if (disposing)
				{
					// The factory is closed only on the explicit path, never from the finalizer.
					if (CreatePullPointChannelFactory != null)
					{
						CreatePullPointChannelFactory.Close();
					}
				}
			}

			// Set outside the check, so repeated Dispose calls and the finalizer are no-ops.
			m_disposed = true;
		}

		~CreatePullPointClientCcr()
		{
			Dispose(false);
		}

		#endregion

		/// <summary>
		/// Creates a pull point subscription and returns the reference to it.
		/// </summary>
		/// <param name="request"></param>
		/// <returns></returns>
		public PortSet<CreatePullPointResponse, Exception> CreatePullPointCcr(CreatePullPoint request)
		{
			PortSet<CreatePullPointResponse, Exception> resultPort = new PortSet<CreatePullPointResponse, Exception>();
			// The port is returned before the request is sent. The pull point reference or an
			// Exception is posted to it later by the queued task.
			Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
				CcrHelpers.InvokeWithRetry(new CreatePullPointRequest(request), resultPort, CreatePullPointCcrInternal, DispatcherQueue)
				));
			return resultPort;
		}

		/// <summary>
		/// Internal wrapped call to the service
		/// </summary>
		/// <param name="request"></param>
		/// <param name="resultPort"></param>
		/// <returns></returns>
		private System.Collections.Generic.IEnumerator<ITask> CreatePullPointCcrInternal(CreatePullPointRequest request, PortSet<CreatePullPointResponse, Exception> resultPort)
		{
			// Each attempt opens its own channel from the shared factory, so a retry never reuses
			// an earlier attempt's channel.
			var serviceChannel = CreatePullPointChannelFactory.CreateChannel();
			bool failed = false;
			// The channel is closed only after the Choice receives a success or an exception, so
			// it stays open while the call is in flight. A null reply is posted as a null
			// CreatePullPointResponse, not as an exception.
			yield return Arbiter.Choice(
				CcrTaskHelpers.IterativeTaskWithTimeout(
					callback => serviceChannel.BeginCreatePullPoint(request, callback, null),
					serviceChannel.EndCreatePullPoint,
					result => resultPort.Post(result != null ? result.CreatePullPointResponse : null),
					failureException => { resultPort.Post(failureException); failed = true; },
					DispatcherQueue),
				delegate (SuccessResult success) { return; },
				delegate (Exception ex) { resultPort.Post(ex); });
			CcrServiceHelpers.CloseServiceChannel(serviceChannel);
		}
	}
}
