/*
 * Wraps an ONVIF Replay service endpoint so that four of its operations can be called from CCR
 * code, with each answer delivered on a port. A channel factory is built once in the constructor.
 * Each public ...Ccr method returns a new PortSet at once and schedules an iterator on the shared
 * dispatcher queue through CcrHelpers.InvokeWithRetry. Each iterator opens its own channel from
 * the factory and waits for the asynchronous Begin/End call to yield a response or an exception.
 * It posts that outcome to the port, then runs ConnectParams.BeforeServiceCallClose before closing
 * the channel. Dispose closes the shared factory.
 */
using Microsoft.Ccr.Core;
using ONVIFCommunicationLayer.ServiceWrappers;
using OnvifServicesLatest.Replay;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using UnitDriverBase;

namespace ONVIFCommunicationLayer.Replay
{
    /// <summary>
    /// Owns one ChannelFactory for its lifetime, while channels are short-lived, one per operation
    /// call.
    /// </summary>
    public class ReplayPortClientCcr : IDisposable
    {
        /// <summary>
        /// The first Dispose call sets this, whether it comes from user code or the finalizer, so
        /// the factory close is attempted at most once.
        /// </summary>
        private bool m_disposed;

        /// <summary>
        /// The iterators read this at every call for BeforeServiceCallClose, but the factory keeps
        /// the values given to the constructor, so a later assignment changes only that close-time
        /// hook.
        /// </summary>
        public OnvifConnectParams ConnectParams { get; set; }
        /// <summary>
        /// Used only in the constructor to build the factory, so changing it afterwards does not
        /// redirect calls.
        /// </summary>
        public String ServiceAddress { get; set; }

        /// <summary>
        /// Every request iterator is activated on this queue, and it is also passed on to
        /// InvokeWithRetry.
        /// </summary>
        private DispatcherQueue DispatcherQueue { get; set; }

        /// <summary>
        /// Shared by all operations: each call creates its own channel from it, and Dispose closes
        /// it.
        /// </summary>
        private ChannelFactory<ReplayPortChannel> ReplayPortChannelFactory { get; set; }

        public ReplayPortClientCcr(DispatcherQueue dispatcherQueue, OnvifConnectParams connectParams, String serviceAddress, Boolean useWSAddressing = false)
        {
            DispatcherQueue = dispatcherQueue;
            ConnectParams = connectParams;
            ServiceAddress = serviceAddress;
            // The WS-Addressing flag affects only this factory build and is not stored.
            ReplayPortChannelFactory = ClientBuilder.BuildChannelFactory<ReplayPortChannel>(ConnectParams, ServiceAddress, useWSAddressing);
        }

        #region IDisposable Members
        /// <summary>
        /// Suppresses the finalizer after managed cleanup, so Dispose(false) does not run
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// When disposing is false, which is the finalizer path, nothing is closed, because the
        /// factory is a managed object that may already be finalized.
        /// </summary>
        private void Dispose(Boolean disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    // Skips the close if no factory was ever assigned.
                    if (ReplayPortChannelFactory != null)
                    {
                        ReplayPortChannelFactory.Close();
                    }
                }
            }

            // Set on every path, so a second Dispose call finds the flag already set and closes
            // nothing.
            m_disposed = true;
        }

        /// <summary>
        /// Runs only if Dispose was never called, and releases nothing itself.
        /// </summary>
        ~ReplayPortClientCcr()
        {
            Dispose(false);
        }
        #endregion

        #region GetServiceCapabilities
        /// <summary>
        /// The caller must receive on the returned port, which later gets either a
        /// GetServiceCapabilitiesResponse, possibly null, or an Exception posted by the iterator
        /// below.
        /// </summary>
        public PortSet<GetServiceCapabilitiesResponse, Exception> GetServiceCapabilitiesCcr(GetServiceCapabilities request)
        {
            PortSet<GetServiceCapabilitiesResponse, Exception> resultPort = new PortSet<GetServiceCapabilitiesResponse, Exception>();

            // SafeIterativeTask runs the delegate's iterator on DispatcherQueue, so the work
            // happens on that queue's threads rather than the caller's.
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(
                    delegate
                    {
                        // The plain request is wrapped in the operation's message contract before
                        // it reaches the channel. InvokeWithRetry receives the port and the
                        // iterator method and decides how that iterator is run.
                        return CcrHelpers.InvokeWithRetry<GetServiceCapabilitiesRequest, GetServiceCapabilitiesResponse>(
                            new GetServiceCapabilitiesRequest(request),
                            resultPort,
                            GetServiceCapabilitiesCcrInternal,
                            DispatcherQueue
                        );
                    }
                )
            );

            // The port is returned before any message has been sent.
            return resultPort;
        }

        #region ReplayPortClientCcr.GetServiceCapabilities
        /// <summary>
        /// Creates a channel, waits on the Choice, posts the outcome, then closes the channel.
        /// Because each call creates a new channel, a faulted channel from an earlier call is never
        /// reused.
        /// </summary>
        private IEnumerator<ITask> GetServiceCapabilitiesCcrInternal(GetServiceCapabilitiesRequest request, PortSet<GetServiceCapabilitiesResponse, Exception> resultPort)
        {

            ReplayPortChannel serviceChannel = ReplayPortChannelFactory.CreateChannel();
            Boolean failed = false;

            // Call the service method, passing in an appropriate callback method
            yield return Arbiter.Choice(
                CcrServiceHelpers.InvokeAsync<GetServiceCapabilitiesResponse1>(

                    // Callback to initiate the web method
                    delegate(AsyncCallback callback)
                    {
                        // InvokeAsync supplies the AsyncCallback. The Begin/End pair lets the
                        // Choice below wait for completion without the iterator holding a thread.
                        serviceChannel.BeginGetServiceCapabilities(
                            request,
                            callback,
                            null
                            );
                    },
                    serviceChannel.EndGetServiceCapabilities
                ),

                // Handler function: called if the web method initiation succeeds
                delegate(GetServiceCapabilitiesResponse1 result)
                {
                    // A null wrapper is passed on as a null response rather than as an exception,
                    // so receivers must check for null.
                    resultPort.Post(result == null ? null : result.GetServiceCapabilitiesResponse);
                },

                // Handler function: called if the web method initiation fails
                delegate(Exception failureException)
                {
                    // The exception goes to the Exception arm of the same port, so the caller sees
                    // the failure in place of a response.
                    resultPort.Post(failureException);
                    failed = true;
                }
            );

            // Runs after whichever handler fired, while the channel is still open, so it must stay
            // ahead of the close below.
            ConnectParams.BeforeServiceCallClose(serviceChannel);

            // Closes only this call's channel, leaving the shared factory open for later calls.
            CcrServiceHelpers.CloseServiceChannel(serviceChannel);

            // Ends the iterator, which completes the CCR task.
            yield break;
        }
        #endregion ReplayPortClientCcr.GetServiceCapabilities
        #endregion GetServiceCapabilities

        #region GetReplayUri
        /// <summary>
        /// Follows the same pattern as GetServiceCapabilitiesCcr, but the port carries a
        /// GetReplayUriResponse or an Exception.
        /// </summary>
        public PortSet<GetReplayUriResponse, Exception> GetReplayUriCcr(GetReplayUri request)
        {
            PortSet<GetReplayUriResponse, Exception> resultPort = new PortSet<GetReplayUriResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(
                    delegate
                    {
                        return CcrHelpers.InvokeWithRetry<GetReplayUriRequest, GetReplayUriResponse>(
                            new GetReplayUriRequest(request),
                            resultPort,
                            GetReplayUriCcrInternal,
                            DispatcherQueue
                        );
                    }
                )
            );

            return resultPort;
        }

        #region ReplayPortClientCcr.GetReplayUri
        /// <summary>
        /// Uses the GetReplayUri Begin/End pair but otherwise follows the capabilities iterator,
        /// again making and closing a fresh channel per call.
        /// </summary>
        private IEnumerator<ITask> GetReplayUriCcrInternal(GetReplayUriRequest request, PortSet<GetReplayUriResponse, Exception> resultPort)
        {

            ReplayPortChannel serviceChannel = ReplayPortChannelFactory.CreateChannel();
            Boolean failed = false;

            // Call the service method, passing in an appropriate callback method
            yield return Arbiter.Choice(
                CcrServiceHelpers.InvokeAsync<GetReplayUriResponse1>(

                    // Callback to initiate the web method
                    delegate(AsyncCallback callback)
                    {
                        serviceChannel.BeginGetReplayUri(
                            request,
                            callback,
                            null
                            );
                    },
                    serviceChannel.EndGetReplayUri
                ),

                // Handler function: called if the web method initiation succeeds
                delegate(GetReplayUriResponse1 result)
                {
                    // An empty wrapper reaches the receiver as a null GetReplayUriResponse, on the
                    // response arm and not the Exception arm.
                    resultPort.Post(result == null ? null : result.GetReplayUriResponse);
                },

                // Handler function: called if the web method initiation fails
                delegate(Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            );

            // The hook and the close run on both the success and failure paths, because the Choice
            // above completes either way before these lines execute.
            ConnectParams.BeforeServiceCallClose(serviceChannel);

            CcrServiceHelpers.CloseServiceChannel(serviceChannel);

            yield break;
        }
        #endregion ReplayPortClientCcr.GetReplayUri
        #endregion GetReplayUri

        #region GetReplayConfiguration
        /// <summary>
        /// Reads the replay configuration, and the result arrives on the returned port rather than
        /// as a return value.
        /// </summary>
        public PortSet<GetReplayConfigurationResponse, Exception> GetReplayConfigurationCcr(GetReplayConfiguration request)
        {
            PortSet<GetReplayConfigurationResponse, Exception> resultPort = new PortSet<GetReplayConfigurationResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(
                    delegate
                    {
                        return CcrHelpers.InvokeWithRetry<GetReplayConfigurationRequest, GetReplayConfigurationResponse>(
                            new GetReplayConfigurationRequest(request),
                            resultPort,
                            GetReplayConfigurationCcrInternal,
                            DispatcherQueue
                        );
                    }
                )
            );

            return resultPort;
        }

        #region ReplayPortClientCcr.GetReplayConfigurationCcr
        /// <summary>
        /// Takes the same steps as the other iterators, using BeginGetReplayConfiguration and
        /// EndGetReplayConfiguration on a per-call channel.
        /// </summary>
        private IEnumerator<ITask> GetReplayConfigurationCcrInternal(GetReplayConfigurationRequest request, PortSet<GetReplayConfigurationResponse, Exception> resultPort)
        {

            ReplayPortChannel serviceChannel = ReplayPortChannelFactory.CreateChannel();
            Boolean failed = false;

            // Call the service method, passing in an appropriate callback method
            yield return Arbiter.Choice(
                CcrServiceHelpers.InvokeAsync<GetReplayConfigurationResponse1>(

                    // Callback to initiate the web method
                    delegate(AsyncCallback callback)
                    {
                        serviceChannel.BeginGetReplayConfiguration(
                            request,
                            callback,
                            null
                            );
                    },
                    serviceChannel.EndGetReplayConfiguration
                ),

                // Handler function: called if the web method initiation succeeds
                delegate(GetReplayConfigurationResponse1 result)
                {
                    // A null wrapper becomes a null GetReplayConfigurationResponse, so receivers
                    // cannot treat a response message as proof that a configuration was returned.
                    resultPort.Post(result == null ? null : result.GetReplayConfigurationResponse);
                },

                // Handler function: called if the web method initiation fails
                delegate(Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            );

            ConnectParams.BeforeServiceCallClose(serviceChannel);

            // The channel is closed only after the hook above has seen it.
            CcrServiceHelpers.CloseServiceChannel(serviceChannel);

            yield break;
        }
        #endregion ReplayPortClientCcr.GetReplayConfigurationCcr
        #endregion GetReplayConfiguration

        #region SetReplayConfiguration
        /// <summary>
        /// Sends a new replay configuration. A message on the port's response arm signals
        /// completion, and the Exception arm carries any failure reported through InvokeAsync.
        /// </summary>
        public PortSet<SetReplayConfigurationResponse, Exception> SetReplayConfigurationCcr(SetReplayConfiguration request)
        {
            PortSet<SetReplayConfigurationResponse, Exception> resultPort = new PortSet<SetReplayConfigurationResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(
                    delegate
                    {
                        return CcrHelpers.InvokeWithRetry<SetReplayConfigurationRequest, SetReplayConfigurationResponse>(
                            new SetReplayConfigurationRequest(request),
                            resultPort,
                            SetReplayConfigurationCcrInternal,
                            DispatcherQueue
                        );
                    }
                )
            );

            return resultPort;
        }

        #region ReplayPortClientCcr.SetReplayConfigurationCcr
        /// <summary>
        /// Follows the same steps as the other iterators, using the SetReplayConfiguration
        /// Begin/End pair.
        /// </summary>
        private IEnumerator<ITask> SetReplayConfigurationCcrInternal(SetReplayConfigurationRequest request, PortSet<SetReplayConfigurationResponse, Exception> resultPort)
        {

            ReplayPortChannel serviceChannel = ReplayPortChannelFactory.CreateChannel();
            Boolean failed = false;

            // Call the service method, passing in an appropriate callback method
            yield return Arbiter.Choice(
                CcrServiceHelpers.InvokeAsync<SetReplayConfigurationResponse1>(

                    // Callback to initiate the web method
                    delegate(AsyncCallback callback)
                    {
                        serviceChannel.BeginSetReplayConfiguration(
                            request,
                            callback,
                            null
                            );
                    },
                    serviceChannel.EndSetReplayConfiguration
                ),

                // Handler function: called if the web method initiation succeeds
                delegate(SetReplayConfigurationResponse1 result)
                {
                    // A null wrapper still arrives on the response arm as a null
                    // SetReplayConfigurationResponse, so a null value there does not signal a
                    // failure.
                    resultPort.Post(result == null ? null : result.SetReplayConfigurationResponse);
                },

                // Handler function: called if the web method initiation fails
                delegate(Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            );

            // As in the other operations, the hook runs before the channel closes, whatever the
            // outcome of the call.
            ConnectParams.BeforeServiceCallClose(serviceChannel);

            CcrServiceHelpers.CloseServiceChannel(serviceChannel);

            yield break;
        }
        #endregion ReplayPortClientCcr.SetReplayConfigurationCcr
        #endregion SetReplayConfiguration
    }
}
