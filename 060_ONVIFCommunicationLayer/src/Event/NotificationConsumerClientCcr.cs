using Microsoft.Ccr.Core;
using OnvifServicesLatest.Event;
using System;
using System.ServiceModel;
using ONVIFCommunicationLayer.ServiceWrappers;

namespace ONVIFCommunicationLayer.Event
{
	/// <summary>
	/// Client for ONVIF NotificationConsumer service
	/// </summary>
	public class NotificationConsumerClientCcr : IDisposable
	{

		//Use to detect redundant Dispose calls.
		private bool m_disposed = false;

		#region Properties

		/// <summary>
		/// Connection parameters of the camera.
		/// </summary>
		public OnvifConnectParams ConnectParams { get; set; }

		/// <summary>
		/// Address of ONVIF NotificationConsumer service instance
		/// </summary>
		public string ServiceAddress { get; set; }

		/// <summary>
		/// CCR dispatcher queue
		/// </summary>
		private DispatcherQueue DispatcherQueue { get; set; }

		/// <summary>
		/// Use this to optimize because ChannelFactory is expensive and should be created once per service.
		/// </summary>
		private ChannelFactory<NotificationConsumerChannel> NotificationConsumerChannelFactory { get; set; }
		#endregion

		#region Construction

		/// <summary>
		/// Instantiates the client wrapper and brings it into ready state.
		/// </summary>
		/// <param name="connectParams">Camera uri to use for making this WCF service call</param>
		/// <param name="useWSAddressing">True to use an addressing version that allows responses
		/// from endpoints not using the wsa:To header.  This includes the use of anonymous urls
		/// for wsa:reply</param>
		public NotificationConsumerClientCcr(DispatcherQueue dispatcherQueue, OnvifConnectParams connectParams, string serviceAddress, bool useWSAddressing = false)
		{
			// The properties are set before the factory is built because BuildChannelFactory reads
			// ConnectParams and ServiceAddress rather than the parameters.
			DispatcherQueue = dispatcherQueue;
			ConnectParams = connectParams;
            ServiceAddress = serviceAddress;
            // Built once here and shared for the life of this client. Changing ConnectParams or
            // ServiceAddress later does not rebuild it.
            NotificationConsumerChannelFactory = ClientBuilder.BuildChannelFactory<NotificationConsumerChannel>(ConnectParams, ServiceAddress, useWSAddressing);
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
				// The factory is closed only on the explicit path, never from the finalizer.
				if (disposing)
				{
					if (NotificationConsumerChannelFactory != null)
					{
						NotificationConsumerChannelFactory.Close();
					}
				}
			}

			// Set outside the check, so repeated Dispose calls and the finalizer do nothing
			// further.
			m_disposed = true;
		}

		~NotificationConsumerClientCcr()
		{
			Dispose(false);
		}

		#endregion
	}
}
