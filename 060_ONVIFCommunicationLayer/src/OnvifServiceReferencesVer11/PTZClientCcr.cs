/*
 * Exposes the WCF client operations of the ONVIF PTZ contract as CCR (Concurrency and Coordination
 * Runtime) ports instead of Begin/End calls. Each public method creates a PortSet and schedules a
 * task on the shared DispatcherQueue. That task hands the request, the port and a private iterator
 * to CcrHelpers.InvokeWithRetry, and the method returns the port at once. Each iterator opens a
 * fresh channel from the one ChannelFactory built in the constructor, starts the call, yields
 * until the completion callback posts an IAsyncResult, ends the call and closes the channel.
 * Dispose closes that shared factory, and every later call still takes its channels from it.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using UnitDriverBase;
using Microsoft.Ccr.Core;
using OnvifServicesVer11.OnvifServiceReferencesVer11;
using ONVIFCommunicationLayer.ServiceWrappers;

namespace ONVIFCommunicationLayer.OnvifServiceReferencesVer11
{
    // The proxy's contract, not the namespace ONVIFCommunicationLayer.PTZ of the Latest client.
    using PTZ = OnvifServicesVer11.OnvifServiceReferencesVer11.PTZ;

    /// <summary>
    /// Holds one channel factory and one dispatcher queue for a single service address. Calls share
    /// nothing beyond these fields and the connection settings, so any number of operations can be
    /// outstanding at once.
    /// </summary>
    public class PTZClientCcr : IDisposable
    {
        /// <summary>
        /// Read only by the constructor to build the factory. Setting it later does not rebuild
        /// PTZChannelFactory, so changed settings reach the device only through a new instance.
        /// </summary>
        public OnvifConnectParams ConnectParams { get; set; }
        /// <summary>
        /// Like ConnectParams, consulted only when the constructor builds the factory. Changing it
        /// afterwards leaves every call going to the original endpoint.
        /// </summary>
        public string ServiceAddress { get; set; }
        /// <summary>
        /// Passed to Arbiter.Activate and to every CcrHelpers call; all operations of the instance
        /// schedule their work on this one queue.
        /// </summary>
        private DispatcherQueue DispatcherQueue { get; set; }
        /// <summary>
        /// Built once and shared by all operations; each attempt creates and closes its own channel
        /// from it, so concurrent calls never share a channel.
        /// </summary>
        private ChannelFactory<PTZChannel> PTZChannelFactory { get;  set; }

        /// <summary>
        /// Makes Dispose idempotent, so the factory is closed at most once however often Dispose
        /// runs.
        /// </summary>
        private bool m_disposed;

        /// <summary>
        /// useWSAddressing is forwarded unchanged to ClientBuilder and, like the address and
        /// connection parameters, is fixed for the life of the instance.
        /// </summary>
        public PTZClientCcr(DispatcherQueue dispatcherQueue, OnvifConnectParams connectParams, string serviceAddress, bool useWSAddressing = false)
        {
            DispatcherQueue = dispatcherQueue;
            ConnectParams = connectParams;
            ServiceAddress = serviceAddress;
            // No channel is opened here; every channel used by the operations below is created
            // later from this factory, one per attempt.
            PTZChannelFactory = ClientBuilder.BuildChannelFactory<PTZChannel>(ConnectParams, ServiceAddress, useWSAddressing);
        }

        public void Dispose()
        {
            // Passes true so the managed factory is closed; the finalizer passes false and leaves
            // it alone.
            Dispose(true);
            // Once the factory is closed the finalizer has nothing left to do, so it is
            // suppressed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Standard dispose pattern: disposing is true from Dispose and false from the finalizer.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                // On the finalizer path the factory may already have been finalized, so it is
                // touched only on an explicit Dispose.
                if (disposing)
                {
                    // Closing a WCF ChannelFactory also closes the channels it created that are
                    // still open.
                    if (PTZChannelFactory != null) PTZChannelFactory.Close();
                }
            }
            // Set outside the first check, so it is also set on the finalizer path where nothing
            // is closed.
            m_disposed = true;
        }

        /// <summary>
        /// Runs only when Dispose was never called, since Dispose suppresses finalization.
        /// </summary>
        ~PTZClientCcr()
        {
            // Releases nothing managed; the factory is left to its own finalization.
            Dispose(false);
        }

        /// <summary>
        /// Returns before any network work starts. The caller attaches a receiver for either
        /// GetNodesResponse or Exception, and a message posted before that waits in the port.
        /// </summary>
        public PortSet<GetNodesResponse, Exception> GetNodesCcr(GetNodesRequest request)
        {
            // A new port per call keeps results of concurrent GetNodes requests apart.
            var resultPort = new PortSet<GetNodesResponse, Exception>();
            // The iterator is not run directly: CcrHelpers.InvokeWithRetry gets the request, the
            // result port and GetNodesCcrInternal, and runs it on the same queue.
            Arbiter.Activate(DispatcherQueue, 
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, GetNodesCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        /// One attempt that gets past CreateChannel posts exactly one message to resultPort.
        /// Example: the device answers, the callback posts the IAsyncResult, the receive stores it,
        /// EndGetNodes returns, the channel is closed and the response posted. If EndGetNodes
        /// throws instead, only that exception is posted.
        /// </summary>
        private IEnumerator<ITask> GetNodesCcrInternal(GetNodesRequest request, PortSet<GetNodesResponse, Exception> resultPort)
        {
            // Records that an exception was already posted, so cleanup runs on every path but the
            // response is posted only on success.
            var failed = false;
            // A fresh channel per attempt keeps a channel faulted by one call out of the next.
            var serviceChannel = PTZChannelFactory.CreateChannel();
            // Receives the IAsyncResult from the WCF completion callback; that post is what
            // resumes this iterator.
            var asyncResultPort = new Port<IAsyncResult>();
            // asyncResultPort.Post serves as the AsyncCallback, so completion on a WCF thread only
            // queues a message. Begin is called through the contract interface that the PTZ alias
            // names.
            try
            {
                ((PTZ)serviceChannel).BeginGetNodes(request, asyncResultPort.Post, null);
            }
            catch (Exception failureException)
            {
                // Begin can throw synchronously; the error goes to the caller's port and the wait
                // below is skipped, because no completion message is expected then.
                resultPort.Post(failureException);
                failed = true;
            }

            // Stays null on failure and is then never posted.
            GetNodesResponse result = null;
            if (!failed)
            {
                IAsyncResult asyncResult = null;
                // A non-persistent receive handles exactly one message; the iterator then
                // continues with asyncResult set.
                yield return Arbiter.Receive(false, asyncResultPort, ar => asyncResult = ar);
                try
                {
                    // End rethrows any fault, timeout or communication error of the call. It runs
                    // inside this CCR iterator after the callback, not on the callback's thread.
                    result = serviceChannel.EndGetNodes(asyncResult);
                }
                catch (Exception failureException)
                {
                    // Failures are posted before the channel is closed; success is posted after.
                    resultPort.Post(failureException);
                    failed = true;
                }
            }

            // Reached on both success and failure paths, so the channel is released whatever the
            // outcome.
            CcrHelpers.CloseChannel(serviceChannel, DispatcherQueue);
            // Posted only when no exception went to the port, so each attempt yields a response or
            // an exception, never both.
            if (!failed) resultPort.Post(result);
        }

        /// <summary>
        /// Same scheme as GetNodesCcr for a single node: the iterator posts either one
        /// GetNodeResponse or one Exception to the returned port.
        /// </summary>
        public PortSet<GetNodeResponse, Exception> GetNodeCcr(GetNodeRequest request)
        {
            var resultPort = new PortSet<GetNodeResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, 
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, GetNodeCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        /// The steps are identical to GetNodesCcrInternal. With no shared generic helper, a change
        /// to this pattern has to be repeated in every iterator of the class.
        /// </summary>
        private IEnumerator<ITask> GetNodeCcrInternal(GetNodeRequest request, PortSet<GetNodeResponse, Exception> resultPort)
        {
            var failed = false;
            var serviceChannel = PTZChannelFactory.CreateChannel();
            var asyncResultPort = new Port<IAsyncResult>();
            try
            {
                ((PTZ)serviceChannel).BeginGetNode(request, asyncResultPort.Post, null);
            }
            catch (Exception failureException)
            {
                resultPort.Post(failureException);
                failed = true;
            }

            GetNodeResponse result = null;
            if (!failed)
            {
                IAsyncResult asyncResult = null;
                // Suspends only this iterator; other operations on the same queue keep running
                // while GetNode is outstanding.
                yield return Arbiter.Receive(false, asyncResultPort, ar => asyncResult = ar);
                try
                {
                    result = serviceChannel.EndGetNode(asyncResult);
                }
                catch (Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            }

            CcrHelpers.CloseChannel(serviceChannel, DispatcherQueue);
            if (!failed) resultPort.Post(result);
        }

        /// <summary>
        /// Returns the port at once; GetConfigurationCcrInternal later fills it with either the
        /// configuration response or the exception from Begin or End.
        /// </summary>
        public PortSet<GetConfigurationResponse, Exception> GetConfigurationCcr(GetConfigurationRequest request)
        {
            var resultPort = new PortSet<GetConfigurationResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, 
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, GetConfigurationCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        /// A failed BeginGetConfiguration skips the wait entirely, so the iterator goes straight to
        /// closing the channel.
        /// </summary>
        private IEnumerator<ITask> GetConfigurationCcrInternal(GetConfigurationRequest request, PortSet<GetConfigurationResponse, Exception> resultPort)
        {
            var failed = false;
            var serviceChannel = PTZChannelFactory.CreateChannel();
            var asyncResultPort = new Port<IAsyncResult>();
            try
            {
                ((PTZ)serviceChannel).BeginGetConfiguration(request, asyncResultPort.Post, null);
            }
            catch (Exception failureException)
            {
                resultPort.Post(failureException);
                failed = true;
            }

            GetConfigurationResponse result = null;
            if (!failed)
            {
                IAsyncResult asyncResult = null;
                yield return Arbiter.Receive(false, asyncResultPort, ar => asyncResult = ar);
                try
                {
                    // A null result here is posted as is on success; nothing in this method checks
                    // the contents of the response.
                    result = serviceChannel.EndGetConfiguration(asyncResult);
                }
                catch (Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            }

            CcrHelpers.CloseChannel(serviceChannel, DispatcherQueue);
            if (!failed) resultPort.Post(result);
        }

        /// <summary>
        /// Runs GetConfigurationsCcrInternal through CcrHelpers.InvokeWithRetry on the shared
        /// queue, like every other operation of the class.
        /// </summary>
        public PortSet<GetConfigurationsResponse, Exception> GetConfigurationsCcr(GetConfigurationsRequest request)
        {
            var resultPort = new PortSet<GetConfigurationsResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, 
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, GetConfigurationsCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        /// Each attempt uses its own channel, so a failure while listing configurations leaves no
        /// state behind in the instance.
        /// </summary>
        private IEnumerator<ITask> GetConfigurationsCcrInternal(GetConfigurationsRequest request, PortSet<GetConfigurationsResponse, Exception> resultPort)
        {
            var failed = false;
            var serviceChannel = PTZChannelFactory.CreateChannel();
            var asyncResultPort = new Port<IAsyncResult>();
            try
            {
                ((PTZ)serviceChannel).BeginGetConfigurations(request, asyncResultPort.Post, null);
            }
            catch (Exception failureException)
            {
                resultPort.Post(failureException);
                failed = true;
            }

            GetConfigurationsResponse result = null;
            if (!failed)
            {
                IAsyncResult asyncResult = null;
                // Until the callback posts, this iterator holds its channel open; the close below
                // happens only after End returns or throws.
                yield return Arbiter.Receive(false, asyncResultPort, ar => asyncResult = ar);
                try
                {
                    result = serviceChannel.EndGetConfigurations(asyncResult);
                }
                catch (Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            }

            CcrHelpers.CloseChannel(serviceChannel, DispatcherQueue);
            if (!failed) resultPort.Post(result);
        }

        /// <summary>
        /// Write operation wrapped exactly like the queries, so whatever CcrHelpers.InvokeWithRetry
        /// does with an attempt applies to SetConfiguration too.
        /// </summary>
        public PortSet<SetConfigurationResponse, Exception> SetConfigurationCcr(SetConfigurationRequest request)
        {
            var resultPort = new PortSet<SetConfigurationResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, 
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, SetConfigurationCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        /// Either the SetConfiguration response or the failure reaches resultPort; the caller has
        /// to receive from the port to learn which.
        /// </summary>
        private IEnumerator<ITask> SetConfigurationCcrInternal(SetConfigurationRequest request, PortSet<SetConfigurationResponse, Exception> resultPort)
        {
            var failed = false;
            var serviceChannel = PTZChannelFactory.CreateChannel();
            var asyncResultPort = new Port<IAsyncResult>();
            try
            {
                ((PTZ)serviceChannel).BeginSetConfiguration(request, asyncResultPort.Post, null);
            }
            catch (Exception failureException)
            {
                resultPort.Post(failureException);
                failed = true;
            }

            SetConfigurationResponse result = null;
            if (!failed)
            {
                IAsyncResult asyncResult = null;
                yield return Arbiter.Receive(false, asyncResultPort, ar => asyncResult = ar);
                try
                {
                    // An exception raised when the call ends is posted to the port and the channel
                    // is still closed below.
                    result = serviceChannel.EndSetConfiguration(asyncResult);
                }
                catch (Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            }

            CcrHelpers.CloseChannel(serviceChannel, DispatcherQueue);
            if (!failed) resultPort.Post(result);
        }

        /// <summary>
        /// Returns a port that receives either the configuration options response or an Exception.
        /// </summary>
        public PortSet<GetConfigurationOptionsResponse, Exception> GetConfigurationOptionsCcr(GetConfigurationOptionsRequest request)
        {
            var resultPort = new PortSet<GetConfigurationOptionsResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, 
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, GetConfigurationOptionsCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        /// Same Begin, yield, End and close sequence as the other iterators, with request and
        /// response types for the options query.
        /// </summary>
        private IEnumerator<ITask> GetConfigurationOptionsCcrInternal(GetConfigurationOptionsRequest request, PortSet<GetConfigurationOptionsResponse, Exception> resultPort)
        {
            var failed = false;
            var serviceChannel = PTZChannelFactory.CreateChannel();
            var asyncResultPort = new Port<IAsyncResult>();
            try
            {
                ((PTZ)serviceChannel).BeginGetConfigurationOptions(request, asyncResultPort.Post, null);
            }
            catch (Exception failureException)
            {
                resultPort.Post(failureException);
                failed = true;
            }

            // Stays null unless EndGetConfigurationOptions returns without throwing.
            GetConfigurationOptionsResponse result = null;
            if (!failed)
            {
                IAsyncResult asyncResult = null;
                yield return Arbiter.Receive(false, asyncResultPort, ar => asyncResult = ar);
                try
                {
                    result = serviceChannel.EndGetConfigurationOptions(asyncResult);
                }
                catch (Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            }

            CcrHelpers.CloseChannel(serviceChannel, DispatcherQueue);
            if (!failed) resultPort.Post(result);
        }

        /// <summary>
        /// Wraps SendAuxiliaryCommand; the request object is forwarded unchanged to the channel.
        /// </summary>
        public PortSet<SendAuxiliaryCommandResponse, Exception> SendAuxiliaryCommandCcr(SendAuxiliaryCommandRequest request)
        {
            var resultPort = new PortSet<SendAuxiliaryCommandResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, 
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, SendAuxiliaryCommandCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        /// The command's outcome reaches the caller only through resultPort; this method throws
        /// only if CreateChannel does, since both calls into the channel are inside a try.
        /// </summary>
        private IEnumerator<ITask> SendAuxiliaryCommandCcrInternal(SendAuxiliaryCommandRequest request, PortSet<SendAuxiliaryCommandResponse, Exception> resultPort)
        {
            var failed = false;
            var serviceChannel = PTZChannelFactory.CreateChannel();
            var asyncResultPort = new Port<IAsyncResult>();
            try
            {
                ((PTZ)serviceChannel).BeginSendAuxiliaryCommand(request, asyncResultPort.Post, null);
            }
            catch (Exception failureException)
            {
                resultPort.Post(failureException);
                failed = true;
            }

            SendAuxiliaryCommandResponse result = null;
            if (!failed)
            {
                IAsyncResult asyncResult = null;
                // Waits for the one IAsyncResult that the callback passed to
                // BeginSendAuxiliaryCommand posts.
                yield return Arbiter.Receive(false, asyncResultPort, ar => asyncResult = ar);
                try
                {
                    result = serviceChannel.EndSendAuxiliaryCommand(asyncResult);
                }
                catch (Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            }

            CcrHelpers.CloseChannel(serviceChannel, DispatcherQueue);
            if (!failed) resultPort.Post(result);
        }

        /// <summary>
        /// Returns at once with a port for the preset list or an Exception.
        /// </summary>
        public PortSet<GetPresetsResponse, Exception> GetPresetsCcr(GetPresetsRequest request)
        {
            var resultPort = new PortSet<GetPresetsResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, 
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, GetPresetsCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        /// Per attempt, a fresh channel is created, the preset query runs to completion and the
        /// channel is closed before the result is posted.
        /// </summary>
        private IEnumerator<ITask> GetPresetsCcrInternal(GetPresetsRequest request, PortSet<GetPresetsResponse, Exception> resultPort)
        {
            var failed = false;
            var serviceChannel = PTZChannelFactory.CreateChannel();
            var asyncResultPort = new Port<IAsyncResult>();
            try
            {
                ((PTZ)serviceChannel).BeginGetPresets(request, asyncResultPort.Post, null);
            }
            catch (Exception failureException)
            {
                resultPort.Post(failureException);
                failed = true;
            }

            GetPresetsResponse result = null;
            if (!failed)
            {
                IAsyncResult asyncResult = null;
                yield return Arbiter.Receive(false, asyncResultPort, ar => asyncResult = ar);
                try
                {
                    // Any fault the device returns surfaces here as an exception and is posted
                    // instead of a response.
                    result = serviceChannel.EndGetPresets(asyncResult);
                }
                catch (Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            }

            CcrHelpers.CloseChannel(serviceChannel, DispatcherQueue);
            if (!failed) resultPort.Post(result);
        }

        /// <summary>
        /// Wraps SetPreset; the returned port carries the device's reply or the exception raised
        /// while sending it.
        /// </summary>
        public PortSet<SetPresetResponse, Exception> SetPresetCcr(SetPresetRequest request)
        {
            var resultPort = new PortSet<SetPresetResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, 
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, SetPresetCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        /// Follows the shared sequence: an error from Begin skips the wait, an error from End is
        /// posted after the wait, and only a clean End posts the response.
        /// </summary>
        private IEnumerator<ITask> SetPresetCcrInternal(SetPresetRequest request, PortSet<SetPresetResponse, Exception> resultPort)
        {
            var failed = false;
            var serviceChannel = PTZChannelFactory.CreateChannel();
            var asyncResultPort = new Port<IAsyncResult>();
            try
            {
                ((PTZ)serviceChannel).BeginSetPreset(request, asyncResultPort.Post, null);
            }
            catch (Exception failureException)
            {
                resultPort.Post(failureException);
                failed = true;
            }

            SetPresetResponse result = null;
            if (!failed)
            {
                IAsyncResult asyncResult = null;
                yield return Arbiter.Receive(false, asyncResultPort, ar => asyncResult = ar);
                try
                {
                    // Uses serviceChannel directly for End, while Begin above goes through the PTZ
                    // contract interface.
                    result = serviceChannel.EndSetPreset(asyncResult);
                }
                catch (Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            }

            CcrHelpers.CloseChannel(serviceChannel, DispatcherQueue);
            if (!failed) resultPort.Post(result);
        }

        /// <summary>
        /// Wraps RemovePreset with the same port-and-iterator scheme as the other preset
        /// operations.
        /// </summary>
        public PortSet<RemovePresetResponse, Exception> RemovePresetCcr(RemovePresetRequest request)
        {
            var resultPort = new PortSet<RemovePresetResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, 
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, RemovePresetCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        /// One message to resultPort per attempt: the RemovePreset response or the exception.
        /// </summary>
        private IEnumerator<ITask> RemovePresetCcrInternal(RemovePresetRequest request, PortSet<RemovePresetResponse, Exception> resultPort)
        {
            var failed = false;
            var serviceChannel = PTZChannelFactory.CreateChannel();
            var asyncResultPort = new Port<IAsyncResult>();
            try
            {
                ((PTZ)serviceChannel).BeginRemovePreset(request, asyncResultPort.Post, null);
            }
            catch (Exception failureException)
            {
                resultPort.Post(failureException);
                failed = true;
            }

            RemovePresetResponse result = null;
            if (!failed)
            {
                IAsyncResult asyncResult = null;
                yield return Arbiter.Receive(false, asyncResultPort, ar => asyncResult = ar);
                try
                {
                    result = serviceChannel.EndRemovePreset(asyncResult);
                }
                catch (Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            }

            // Closing goes through CcrHelpers with the shared queue, the same as in every other
            // iterator.
            CcrHelpers.CloseChannel(serviceChannel, DispatcherQueue);
            if (!failed) resultPort.Post(result);
        }

        /// <summary>
        /// Wraps GotoPreset; the port receives the reply to the call, so what it shows of the
        /// head's actual position depends on the device's response.
        /// </summary>
        public PortSet<GotoPresetResponse, Exception> GotoPresetCcr(GotoPresetRequest request)
        {
            var resultPort = new PortSet<GotoPresetResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, 
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, GotoPresetCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        /// Sequence identical to the other iterators; only the Begin/End pair and the request and
        /// response types differ.
        /// </summary>
        private IEnumerator<ITask> GotoPresetCcrInternal(GotoPresetRequest request, PortSet<GotoPresetResponse, Exception> resultPort)
        {
            var failed = false;
            var serviceChannel = PTZChannelFactory.CreateChannel();
            var asyncResultPort = new Port<IAsyncResult>();
            try
            {
                ((PTZ)serviceChannel).BeginGotoPreset(request, asyncResultPort.Post, null);
            }
            catch (Exception failureException)
            {
                resultPort.Post(failureException);
                failed = true;
            }

            GotoPresetResponse result = null;
            if (!failed)
            {
                IAsyncResult asyncResult = null;
                // The callback may fire on any WCF thread; the message it posts resumes this
                // iterator through the CCR.
                yield return Arbiter.Receive(false, asyncResultPort, ar => asyncResult = ar);
                try
                {
                    result = serviceChannel.EndGotoPreset(asyncResult);
                }
                catch (Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            }

            CcrHelpers.CloseChannel(serviceChannel, DispatcherQueue);
            if (!failed) resultPort.Post(result);
        }

        /// <summary>
        /// Wraps GotoHomePosition with the same port-and-iterator scheme.
        /// </summary>
        public PortSet<GotoHomePositionResponse, Exception> GotoHomePositionCcr(GotoHomePositionRequest request)
        {
            var resultPort = new PortSet<GotoHomePositionResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, 
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, GotoHomePositionCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        /// Posts the GotoHomePosition response on success or the exception from Begin or End on
        /// failure, never both.
        /// </summary>
        private IEnumerator<ITask> GotoHomePositionCcrInternal(GotoHomePositionRequest request, PortSet<GotoHomePositionResponse, Exception> resultPort)
        {
            var failed = false;
            var serviceChannel = PTZChannelFactory.CreateChannel();
            var asyncResultPort = new Port<IAsyncResult>();
            try
            {
                ((PTZ)serviceChannel).BeginGotoHomePosition(request, asyncResultPort.Post, null);
            }
            catch (Exception failureException)
            {
                resultPort.Post(failureException);
                failed = true;
            }

            GotoHomePositionResponse result = null;
            if (!failed)
            {
                IAsyncResult asyncResult = null;
                yield return Arbiter.Receive(false, asyncResultPort, ar => asyncResult = ar);
                try
                {
                    // Reached only after the callback's IAsyncResult has been received into
                    // asyncResult.
                    result = serviceChannel.EndGotoHomePosition(asyncResult);
                }
                catch (Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            }

            CcrHelpers.CloseChannel(serviceChannel, DispatcherQueue);
            if (!failed) resultPort.Post(result);
        }

        /// <summary>
        /// Wraps SetHomePosition; like the other write operations it goes through
        /// CcrHelpers.InvokeWithRetry.
        /// </summary>
        public PortSet<SetHomePositionResponse, Exception> SetHomePositionCcr(SetHomePositionRequest request)
        {
            var resultPort = new PortSet<SetHomePositionResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, 
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, SetHomePositionCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        /// Creates, uses and closes its own channel; no field of the instance changes.
        /// </summary>
        private IEnumerator<ITask> SetHomePositionCcrInternal(SetHomePositionRequest request, PortSet<SetHomePositionResponse, Exception> resultPort)
        {
            var failed = false;
            var serviceChannel = PTZChannelFactory.CreateChannel();
            var asyncResultPort = new Port<IAsyncResult>();
            try
            {
                ((PTZ)serviceChannel).BeginSetHomePosition(request, asyncResultPort.Post, null);
            }
            catch (Exception failureException)
            {
                resultPort.Post(failureException);
                failed = true;
            }

            SetHomePositionResponse result = null;
            if (!failed)
            {
                IAsyncResult asyncResult = null;
                // The non-persistent receive consumes the single completion message, so a second
                // post to asyncResultPort would find no receiver.
                yield return Arbiter.Receive(false, asyncResultPort, ar => asyncResult = ar);
                try
                {
                    result = serviceChannel.EndSetHomePosition(asyncResult);
                }
                catch (Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            }

            CcrHelpers.CloseChannel(serviceChannel, DispatcherQueue);
            if (!failed) resultPort.Post(result);
        }

        /// <summary>
        /// Wraps ContinuousMove; the port receives the reply to the request, not a signal that
        /// motion has ended.
        /// </summary>
        public PortSet<ContinuousMoveResponse, Exception> ContinuousMoveCcr(ContinuousMoveRequest request)
        {
            var resultPort = new PortSet<ContinuousMoveResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, 
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, ContinuousMoveCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        /// Same sequence as the other iterators; the request's content is passed straight to
        /// BeginContinuousMove.
        /// </summary>
        private IEnumerator<ITask> ContinuousMoveCcrInternal(ContinuousMoveRequest request, PortSet<ContinuousMoveResponse, Exception> resultPort)
        {
            var failed = false;
            var serviceChannel = PTZChannelFactory.CreateChannel();
            var asyncResultPort = new Port<IAsyncResult>();
            try
            {
                ((PTZ)serviceChannel).BeginContinuousMove(request, asyncResultPort.Post, null);
            }
            catch (Exception failureException)
            {
                resultPort.Post(failureException);
                failed = true;
            }

            ContinuousMoveResponse result = null;
            if (!failed)
            {
                IAsyncResult asyncResult = null;
                yield return Arbiter.Receive(false, asyncResultPort, ar => asyncResult = ar);
                try
                {
                    result = serviceChannel.EndContinuousMove(asyncResult);
                }
                catch (Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            }

            // Closing runs before the success post, so by the time the caller receives the
            // response this attempt's channel has already been handed to CcrHelpers.CloseChannel.
            CcrHelpers.CloseChannel(serviceChannel, DispatcherQueue);
            if (!failed) resultPort.Post(result);
        }

        /// <summary>
        /// Wraps RelativeMove; the returned port yields the reply or an Exception.
        /// </summary>
        public PortSet<RelativeMoveResponse, Exception> RelativeMoveCcr(RelativeMoveRequest request)
        {
            var resultPort = new PortSet<RelativeMoveResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, 
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, RelativeMoveCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        /// A synchronous error from BeginRelativeMove is posted at once, and the channel is still
        /// closed at the end.
        /// </summary>
        private IEnumerator<ITask> RelativeMoveCcrInternal(RelativeMoveRequest request, PortSet<RelativeMoveResponse, Exception> resultPort)
        {
            var failed = false;
            var serviceChannel = PTZChannelFactory.CreateChannel();
            var asyncResultPort = new Port<IAsyncResult>();
            try
            {
                ((PTZ)serviceChannel).BeginRelativeMove(request, asyncResultPort.Post, null);
            }
            catch (Exception failureException)
            {
                resultPort.Post(failureException);
                failed = true;
            }

            RelativeMoveResponse result = null;
            if (!failed)
            {
                IAsyncResult asyncResult = null;
                yield return Arbiter.Receive(false, asyncResultPort, ar => asyncResult = ar);
                try
                {
                    // Success leaves failed false, so the response is posted after the close
                    // below.
                    result = serviceChannel.EndRelativeMove(asyncResult);
                }
                catch (Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            }

            CcrHelpers.CloseChannel(serviceChannel, DispatcherQueue);
            if (!failed) resultPort.Post(result);
        }

        /// <summary>
        /// Wraps GetStatus; a caller polling status makes one call, and gets one new port, per
        /// query.
        /// </summary>
        public PortSet<GetStatusResponse, Exception> GetStatusCcr(GetStatusRequest request)
        {
            var resultPort = new PortSet<GetStatusResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, 
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, GetStatusCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        /// Each status query opens and closes its own channel, so frequent polling creates a
        /// channel per attempt.
        /// </summary>
        private IEnumerator<ITask> GetStatusCcrInternal(GetStatusRequest request, PortSet<GetStatusResponse, Exception> resultPort)
        {
            var failed = false;
            var serviceChannel = PTZChannelFactory.CreateChannel();
            var asyncResultPort = new Port<IAsyncResult>();
            try
            {
                ((PTZ)serviceChannel).BeginGetStatus(request, asyncResultPort.Post, null);
            }
            catch (Exception failureException)
            {
                resultPort.Post(failureException);
                failed = true;
            }

            GetStatusResponse result = null;
            if (!failed)
            {
                IAsyncResult asyncResult = null;
                yield return Arbiter.Receive(false, asyncResultPort, ar => asyncResult = ar);
                try
                {
                    // Errors from the device or the transport come out of EndGetStatus and go to
                    // the port as exceptions.
                    result = serviceChannel.EndGetStatus(asyncResult);
                }
                catch (Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            }

            CcrHelpers.CloseChannel(serviceChannel, DispatcherQueue);
            if (!failed) resultPort.Post(result);
        }

        /// <summary>
        /// Wraps AbsoluteMove with the same port-and-iterator scheme as the relative and continuous
        /// moves.
        /// </summary>
        public PortSet<AbsoluteMoveResponse, Exception> AbsoluteMoveCcr(AbsoluteMoveRequest request)
        {
            var resultPort = new PortSet<AbsoluteMoveResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, 
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, AbsoluteMoveCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        /// One message per attempt: the AbsoluteMove response or the exception from Begin or End.
        /// </summary>
        private IEnumerator<ITask> AbsoluteMoveCcrInternal(AbsoluteMoveRequest request, PortSet<AbsoluteMoveResponse, Exception> resultPort)
        {
            var failed = false;
            var serviceChannel = PTZChannelFactory.CreateChannel();
            var asyncResultPort = new Port<IAsyncResult>();
            try
            {
                ((PTZ)serviceChannel).BeginAbsoluteMove(request, asyncResultPort.Post, null);
            }
            catch (Exception failureException)
            {
                resultPort.Post(failureException);
                failed = true;
            }

            AbsoluteMoveResponse result = null;
            if (!failed)
            {
                IAsyncResult asyncResult = null;
                yield return Arbiter.Receive(false, asyncResultPort, ar => asyncResult = ar);
                try
                {
                    result = serviceChannel.EndAbsoluteMove(asyncResult);
                }
                catch (Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            }

            // Runs regardless of failed, so no path leaves this attempt's channel unclosed.
            CcrHelpers.CloseChannel(serviceChannel, DispatcherQueue);
            if (!failed) resultPort.Post(result);
        }

        /// <summary>
        /// Wraps Stop; it shares the factory and queue with any move still outstanding, but uses
        /// its own channel and port.
        /// </summary>
        public PortSet<StopResponse, Exception> StopCcr(StopRequest request)
        {
            var resultPort = new PortSet<StopResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, 
                new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, StopCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        /// Because Stop gets a fresh channel, it does not wait behind a move call still pending on
        /// another channel.
        /// </summary>
        private IEnumerator<ITask> StopCcrInternal(StopRequest request, PortSet<StopResponse, Exception> resultPort)
        {
            var failed = false;
            var serviceChannel = PTZChannelFactory.CreateChannel();
            var asyncResultPort = new Port<IAsyncResult>();
            try
            {
                ((PTZ)serviceChannel).BeginStop(request, asyncResultPort.Post, null);
            }
            catch (Exception failureException)
            {
                resultPort.Post(failureException);
                failed = true;
            }

            StopResponse result = null;
            if (!failed)
            {
                IAsyncResult asyncResult = null;
                yield return Arbiter.Receive(false, asyncResultPort, ar => asyncResult = ar);
                try
                {
                    // The Stop reply or its exception is the last step before cleanup; nothing
                    // here waits for the head to halt.
                    result = serviceChannel.EndStop(asyncResult);
                }
                catch (Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            }

            CcrHelpers.CloseChannel(serviceChannel, DispatcherQueue);
            // Last step of the shared pattern: the response is posted only when neither Begin nor
            // End threw.
            if (!failed) resultPort.Post(result);
        }

    }
}
