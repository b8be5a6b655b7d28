/*
 * Wraps each asynchronous Begin/End operation of a WCF channel as a CCR call that returns its
 * result on a port. One channel factory is built when the object is constructed, and every
 * operation uses it. A public method creates a PortSet, schedules an iterator on the stored
 * DispatcherQueue through CcrHelpers.InvokeWithRetry, and returns the port at once, so callers
 * receive the response or an Exception from it later. Each private iterator opens a fresh channel,
 * yields one Begin/End task, then closes the channel, or aborts it if the failure callback ran.
 * Dispose closes the shared factory, so operations must be started before that.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using DranetiaServicesSarix.DranetiaServiceReferencesSarix;

namespace ZenlaTec.DranetiaServiceReferencesSarix
{
	public class VideoOutputPortTypeClientCcr : IDisposable
	{
		#region Initialize
		/// <summary>
		/// Guards Dispose(bool) so the factory is closed at most once, even if Dispose is called
		/// repeatedly or the finalizer runs later.
		/// </summary>
		private bool m_disposed = false;

		/// <summary>
		/// Queue on which every operation's iterator is activated; it is set only in the
		/// constructor.
		/// </summary>
		private DispatcherQueue DispatcherQueue { get; set; }

		/// <summary>
		/// Shared by all operations; each call creates and tears down its own channel from it, so
		/// concurrent calls share no channel state.
		/// </summary>
		private ChannelFactory<VideoOutputPortTypeChannel> VideoOutputPortTypeChannelFactory { get; set; }

		public VideoOutputPortTypeClientCcr(
			DispatcherQueue dispatcherQueue, 
			Uri serviceAddress, 
			System.ServiceModel.Channels.Binding serviceBinding, 
			DranetiaConnectParams connectParams)
		{
			DispatcherQueue = dispatcherQueue;
			// The factory is built once here from the binding, address and connection parameters,
			// and it serves every operation for the object's lifetime.
			VideoOutputPortTypeChannelFactory = DranetiaClientBuilder.BuildChannelFactory<VideoOutputPortTypeChannel>(
				serviceBinding,
				serviceAddress,
				connectParams);
		}

		public void Dispose()
		{
			Dispose(true);
			// Once disposed explicitly, the finalizer has nothing left to do, so it is suppressed.
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			if (!m_disposed)
			{
				// The factory is closed only on an explicit Dispose. On the finalizer path
				// (disposing false) it is left alone, because another managed object may already
				// have been finalized.
				if (disposing)
				{
					if (VideoOutputPortTypeChannelFactory != null)
					{
						VideoOutputPortTypeChannelFactory.Close();
					}
				}
			}
			// Set outside the guard so that both paths mark the object disposed.
			m_disposed = true;
		}

		~VideoOutputPortTypeClientCcr()
		{
			Dispose(false);
		}
		#endregion

		#region VideoOutputPortType.Query(QueryRequest request)

		/// <summary>
		/// Returns before the call completes. The caller gets exactly the PortSet that the iterator
		/// later posts a QueryResponse or an Exception to, so it must attach a receiver to this
		/// port.
		/// </summary>
		public PortSet<QueryResponse, Exception> QueryCcr(QueryRequest request)
		{
			var resultPort = new PortSet<QueryResponse, Exception>();
			// Activation only queues the task on DispatcherQueue; no work happens on the calling
			// thread.
			Arbiter.Activate(DispatcherQueue,
				new SafeIterativeTask(
					delegate
					{
						// The same resultPort is passed through, so the helper and
						// QueryCcrInternal both report to the port the caller already holds.
						return CcrHelpers.InvokeWithRetry<QueryRequest, QueryResponse>(
							request,
							resultPort,
							QueryCcrInternal,
							DispatcherQueue);
					}
				));
			return resultPort;
		}

		/// <summary>
		/// Runs as a CCR iterator: the code after the yield resumes only when the Begin/End task
		/// finishes, and then it disposes of the channel it opened.
		/// </summary>
		private IEnumerator<ITask> QueryCcrInternal(
			QueryRequest request,
			PortSet<QueryResponse, Exception> resultPort)
		{
			// A new channel per invocation, so a faulted channel from one call never affects
			// another.
			var serviceChannel = VideoOutputPortTypeChannelFactory.CreateChannel();
			// Captured by the failure lambda and read after the yield resumes, this is how the
			// iterator learns which teardown path to take.
			bool failed = false;
			// The success path is left to SafeBeginEndTask with resultPort. The failure lambda
			// posts the exception to the caller's port itself and flags the failure.
			yield return CcrHelpers.SafeBeginEndTask<QueryResponse, VideoOutputPortType>(
				(callback) => serviceChannel.BeginQuery(request, callback, null),
				serviceChannel.EndQuery,
				resultPort,
				(failureException) =>
				{
					resultPort.Post(failureException);
					failed = true;
				});
			// A channel that failed may be faulted, and Close on a faulted channel throws, so
			// Abort tears it down at once. A healthy channel gets a graceful Close.
			if (failed)
				((System.ServiceModel.IClientChannel)serviceChannel).Abort();
			else
				((System.ServiceModel.IClientChannel)serviceChannel).Close();
		}
		#endregion

		#region VideoOutputPortType.Connect(ConnectRequest request)

		/// <summary>
		/// Same pattern as QueryCcr: returns the port immediately, and a ConnectResponse or
		/// Exception arrives on it later.
		/// </summary>
		public PortSet<ConnectResponse, Exception> ConnectCcr(ConnectRequest request)
		{
			var resultPort = new PortSet<ConnectResponse, Exception>();
			Arbiter.Activate(DispatcherQueue,
				new SafeIterativeTask(
					delegate
					{
						return CcrHelpers.InvokeWithRetry<ConnectRequest, ConnectResponse>(
							request,
							resultPort,
							ConnectCcrInternal,
							DispatcherQueue);
					}
				));
			return resultPort;
		}

		private IEnumerator<ITask> ConnectCcrInternal(
			ConnectRequest request,
			PortSet<ConnectResponse, Exception> resultPort)
		{
			// Fresh channel per Connect call. It is aborted after a failure and closed otherwise,
			// exactly as in QueryCcrInternal.
			var serviceChannel = VideoOutputPortTypeChannelFactory.CreateChannel();
			bool failed = false;
			yield return CcrHelpers.SafeBeginEndTask<ConnectResponse, VideoOutputPortType>(
				(callback) => serviceChannel.BeginConnect(request, callback, null),
				serviceChannel.EndConnect,
				resultPort,
				(failureException) =>
				{
					resultPort.Post(failureException);
					failed = true;
				});
			if (failed)
				((System.ServiceModel.IClientChannel)serviceChannel).Abort();
			else
				((System.ServiceModel.IClientChannel)serviceChannel).Close();
		}
		#endregion

		#region VideoOutputPortType.Disconnect(DisconnectRequest request)

		/// <summary>
		/// Same scheduling as the other operations. The caller receives a DisconnectResponse or an
		/// Exception on the returned port.
		/// </summary>
		public PortSet<DisconnectResponse, Exception> DisconnectCcr(DisconnectRequest request)
		{
			var resultPort = new PortSet<DisconnectResponse, Exception>();
			Arbiter.Activate(DispatcherQueue,
				new SafeIterativeTask(
					delegate
					{
						return CcrHelpers.InvokeWithRetry<DisconnectRequest, DisconnectResponse>(
							request,
							resultPort,
							DisconnectCcrInternal,
							DispatcherQueue);
					}
				));
			return resultPort;
		}

		private IEnumerator<ITask> DisconnectCcrInternal(
			DisconnectRequest request,
			PortSet<DisconnectResponse, Exception> resultPort)
		{
			// Per-call channel for Disconnect, released after the single yielded task completes.
			var serviceChannel = VideoOutputPortTypeChannelFactory.CreateChannel();
			bool failed = false;
			yield return CcrHelpers.SafeBeginEndTask<DisconnectResponse, VideoOutputPortType>(
				(callback) => serviceChannel.BeginDisconnect(request, callback, null),
				serviceChannel.EndDisconnect,
				resultPort,
				(failureException) =>
				{
					resultPort.Post(failureException);
					failed = true;
				});
			if (failed)
				((System.ServiceModel.IClientChannel)serviceChannel).Abort();
			else
				((System.ServiceModel.IClientChannel)serviceChannel).Close();
		}
		#endregion

		#region VideoOutputPortType.RefreshSession(RefreshSessionRequest request)

		/// <summary>
		/// Same pattern: the iterator is queued on DispatcherQueue, and the result is posted to the
		/// returned port.
		/// </summary>
		public PortSet<RefreshSessionResponse, Exception> RefreshSessionCcr(RefreshSessionRequest request)
		{
			var resultPort = new PortSet<RefreshSessionResponse, Exception>();
			Arbiter.Activate(DispatcherQueue,
				new SafeIterativeTask(
					delegate
					{
						return CcrHelpers.InvokeWithRetry<RefreshSessionRequest, RefreshSessionResponse>(
							request,
							resultPort,
							RefreshSessionCcrInternal,
							DispatcherQueue);
					}
				));
			return resultPort;
		}

		private IEnumerator<ITask> RefreshSessionCcrInternal(
			RefreshSessionRequest request,
			PortSet<RefreshSessionResponse, Exception> resultPort)
		{
			// Per-call channel for RefreshSession. The failed flag selects Abort or Close once the
			// Begin/End task finishes.
			var serviceChannel = VideoOutputPortTypeChannelFactory.CreateChannel();
			bool failed = false;
			yield return CcrHelpers.SafeBeginEndTask<RefreshSessionResponse, VideoOutputPortType>(
				(callback) => serviceChannel.BeginRefreshSession(request, callback, null),
				serviceChannel.EndRefreshSession,
				resultPort,
				(failureException) =>
				{
					resultPort.Post(failureException);
					failed = true;
				});
			if (failed)
				((System.ServiceModel.IClientChannel)serviceChannel).Abort();
			else
				((System.ServiceModel.IClientChannel)serviceChannel).Close();
		}
		#endregion

		#region VideoOutputPortType.GetActiveSessions(GetActiveSessionsRequest request)

		/// <summary>
		/// Same pattern as the other operations, carrying GetActiveSessionsRequest and
		/// GetActiveSessionsResponse.
		/// </summary>
		public PortSet<GetActiveSessionsResponse, Exception> GetActiveSessionsCcr(
			GetActiveSessionsRequest request)
		{
			var resultPort = new PortSet<GetActiveSessionsResponse, Exception>();
			Arbiter.Activate(DispatcherQueue,
				new SafeIterativeTask(
					delegate
					{
						return CcrHelpers.InvokeWithRetry<GetActiveSessionsRequest, GetActiveSessionsResponse>(
							request,
							resultPort,
							GetActiveSessionsCcrInternal,
							DispatcherQueue);
					}
				));
			return resultPort;
		}

		private IEnumerator<ITask> GetActiveSessionsCcrInternal(
			GetActiveSessionsRequest request,
			PortSet<GetActiveSessionsResponse, Exception> resultPort)
		{
			// Per-call channel for GetActiveSessions, torn down the same way as in the other
			// iterators.
			var serviceChannel = VideoOutputPortTypeChannelFactory.CreateChannel();
			bool failed = false;
			yield return CcrHelpers.SafeBeginEndTask<GetActiveSessionsResponse, VideoOutputPortType>(
				(callback) => serviceChannel.BeginGetActiveSessions(request, callback, null),
				serviceChannel.EndGetActiveSessions,
				resultPort,
				(failureException) =>
				{
					resultPort.Post(failureException);
					failed = true;
				});
			if (failed)
				((System.ServiceModel.IClientChannel)serviceChannel).Abort();
			else
				((System.ServiceModel.IClientChannel)serviceChannel).Close();
		}
		#endregion

		#region VideoOutputPortType.GetActiveSessionIds(GetActiveSessionIdsRequest request)

		/// <summary>
		/// Same pattern as the other operations, carrying GetActiveSessionIdsRequest and
		/// GetActiveSessionIdsResponse.
		/// </summary>
		public PortSet<GetActiveSessionIdsResponse, Exception> GetActiveSessionIdsCcr(GetActiveSessionIdsRequest request)
		{
			var resultPort = new PortSet<GetActiveSessionIdsResponse, Exception>();
			Arbiter.Activate(DispatcherQueue,
				new SafeIterativeTask(
					delegate
					{
						return CcrHelpers.InvokeWithRetry<GetActiveSessionIdsRequest, GetActiveSessionIdsResponse>(
							request,
							resultPort,
							GetActiveSessionIdsCcrInternal,
							DispatcherQueue);
					}
				));
			return resultPort;
		}

		private IEnumerator<ITask> GetActiveSessionIdsCcrInternal(GetActiveSessionIdsRequest request,
			PortSet<GetActiveSessionIdsResponse, Exception> resultPort)
		{
			// Per-call channel for GetActiveSessionIds. Failures reach the caller through the
			// lambda's Post before the channel is aborted.
			var serviceChannel = VideoOutputPortTypeChannelFactory.CreateChannel();
			bool failed = false;
			yield return CcrHelpers.SafeBeginEndTask<GetActiveSessionIdsResponse, VideoOutputPortType>(
				(callback) => serviceChannel.BeginGetActiveSessionIds(request, callback, null),
				serviceChannel.EndGetActiveSessionIds,
				resultPort,
				(failureException) =>
				{
					resultPort.Post(failureException);
					failed = true;
				});
			if (failed)
				((System.ServiceModel.IClientChannel)serviceChannel).Abort();
			else
				((System.ServiceModel.IClientChannel)serviceChannel).Close();
		}
		#endregion

		#region VideoOutputPortType.GetSessionParameters(GetSessionParametersRequest request)

		/// <summary>
		/// Same pattern: the port is returned at once and completed later with a
		/// GetSessionParametersResponse or an Exception.
		/// </summary>
		public PortSet<GetSessionParametersResponse, Exception> GetSessionParametersCcr(
			GetSessionParametersRequest request)
		{
			var resultPort = new PortSet<GetSessionParametersResponse, Exception>();
			Arbiter.Activate(DispatcherQueue,
				new SafeIterativeTask(
					delegate
					{
						return CcrHelpers.InvokeWithRetry<GetSessionParametersRequest, GetSessionParametersResponse>(
							request,
							resultPort,
							GetSessionParametersCcrInternal,
							DispatcherQueue);
					}
				));
			return resultPort;
		}

		private IEnumerator<ITask> GetSessionParametersCcrInternal(
			GetSessionParametersRequest request,
			PortSet<GetSessionParametersResponse, Exception> resultPort)
		{
			// Per-call channel for GetSessionParameters. After a failure the exception has already
			// been posted when the channel is aborted, so the caller's receiver is not kept
			// waiting on teardown.
			var serviceChannel = VideoOutputPortTypeChannelFactory.CreateChannel();
			bool failed = false;
			yield return CcrHelpers.SafeBeginEndTask<GetSessionParametersResponse, VideoOutputPortType>(
				(callback) => serviceChannel.BeginGetSessionParameters(request, callback, null),
				serviceChannel.EndGetSessionParameters,
				resultPort,
				(failureException) =>
				{
					resultPort.Post(failureException);
					failed = true;
				});
			if (failed)
				((System.ServiceModel.IClientChannel)serviceChannel).Abort();
			else
				((System.ServiceModel.IClientChannel)serviceChannel).Close();
		}
		#endregion
	}
}
