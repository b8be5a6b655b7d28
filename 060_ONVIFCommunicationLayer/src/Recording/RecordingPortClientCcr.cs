/*
 * Lets CCR code call the asynchronous WCF contract of an ONVIF recording service, answering each
 * call through a PortSet that receives either the unwrapped response or an Exception. The
 * constructor builds a single ChannelFactory from the connection parameters and service address,
 * and every operation shares it. Each public ...Ccr method creates a result port and schedules a
 * SafeIterativeTask on the shared DispatcherQueue. That task passes the wrapped request, the port
 * and the matching private ...CcrInternal iterator to CcrHelpers.InvokeWithRetry, and the method
 * returns the port without waiting. Each run of an internal iterator opens its own channel with a
 * 30-second operation timeout, turns the Begin/End pair into a Task, posts one outcome to the port
 * and hands the channel to CcrHelpers.CloseChannel. Dispose closes the shared factory, and every
 * later channel creation still depends on that factory.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;
using Microsoft.Ccr.Core;
using OnvifServicesLatest;
using OnvifServicesLatest.Recording;
using UnitDriverBase;
using UnitDriverCommon;

namespace ONVIFCommunicationLayer.Recording
{
    /// <summary>
    /// Follows the standard Dispose(bool) pattern plus a finalizer. The only resource it releases
    /// is the channel factory, and only on the explicit Dispose path.
    /// </summary>
    public class RecordingPortClientCcr : IDisposable
    {
        /// <summary>
        /// Makes repeated Dispose calls harmless: once this is true, Close is not called on the
        /// factory again.
        /// </summary>
        private Boolean m_disposed;

        /// <summary>
        /// Read only in the constructor, where it builds the factory. Assigning a new value later
        /// does not rebuild RecordingPortChannelFactory, so calls already made or made afterwards
        /// keep using the original parameters.
        /// </summary>
        public OnvifConnectParams ConnectParams { get; set; }
        /// <summary>
        /// Like ConnectParams, this is used only when the factory is built. Changing it afterwards
        /// leaves the endpoint that calls actually reach unchanged.
        /// </summary>
        public String ServiceAddress { get; set; }
        /// <summary>
        /// Every operation's SafeIterativeTask is activated on this queue, and the same queue is
        /// passed to InvokeWithRetry, so all work for this client is scheduled through one
        /// dispatcher.
        /// </summary>
        private DispatcherQueue DispatcherQueue { get; set; }
        /// <summary>
        /// Built once and shared by all twenty operations. Each call creates a short-lived channel
        /// from it instead of holding a long-lived proxy.
        /// </summary>
        private ChannelFactory<RecordingPortChannel> RecordingPortChannelFactory { get; set; }

        /// <summary>
        /// The caller owns dispatcherQueue. This class schedules work on it but never disposes it.
        /// </summary>
        public RecordingPortClientCcr(DispatcherQueue dispatcherQueue, OnvifConnectParams connectParams,
            String serviceAddress, Boolean useWSAddressing = false)
        {
            DispatcherQueue = dispatcherQueue;
            ConnectParams = connectParams;
            ServiceAddress = serviceAddress;
            // useWSAddressing is forwarded only to the builder and is not stored, so the
            // addressing choice is fixed for the life of this instance.
            RecordingPortChannelFactory = ServiceWrappers.ClientBuilder.BuildChannelFactory<RecordingPortChannel>(ConnectParams, ServiceAddress, useWSAddressing);
        }

        public void Dispose()
        {
            // Passes true so the managed factory is closed on this path, unlike the finalizer
            // path.
            Dispose(true);
            // The factory has already been closed here, so the finalizer would have nothing left
            // to do. Suppressing it avoids that extra finalization pass.
            GC.SuppressFinalize(this);
        }

        private void Dispose(Boolean disposing)
        {
            // Guards the whole cleanup so that a second Dispose call, or a finalizer running after
            // Dispose, does nothing.
            if (!m_disposed)
            {
                // Skipped when called from the finalizer. The factory is a managed object, and it
                // may already have been finalized at that point.
                if (disposing)
                {
                    // Guards against a factory that was never assigned, for example when the
                    // builder threw in the constructor.
                    if (RecordingPortChannelFactory != null)
                    {
                        RecordingPortChannelFactory.Close();
                    }
                }
            }
            // Set after the check, so it also marks the object disposed when the finalizer path
            // skipped Close.
            m_disposed = true;
        }

        ~RecordingPortClientCcr()
        {
            // Passes false, so the finalizer never touches the managed factory.
            Dispose(false);
        }


        #region GetServiceCapabilities
        /// <summary>
        /// The command requests the features provided by the service. The features are returned in the Capabilities structure
        /// </summary>
        public PortSet<GetServiceCapabilitiesResponse, Exception> GetServiceCapabilitiesCcr(GetServiceCapabilities request)
        {
            // The port is created here and captured by the lambda below, so the caller and the
            // background task share the same port.
            PortSet<GetServiceCapabilitiesResponse, Exception> resultPort = new PortSet<GetServiceCapabilitiesResponse, Exception>();
            // Activation only queues the task, so this returns before any network traffic starts.
            // InvokeWithRetry receives the internal iterator as a delegate and decides when to run
            // it with the wrapped request.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                    CcrHelpers.InvokeWithRetry(new GetServiceCapabilitiesRequest(request),
                        resultPort, GetServiceCapabilitiesCcrInternal, DispatcherQueue)));

            // The caller should receive on this port, for example through an Arbiter.Choice.
            // Exactly one of its two branches is expected per request attempt posted by the
            // internal method.
            return resultPort;
        }

        /// <summary>
        /// Iterator body run under CCR. Yielding the Choice suspends it until the WCF call
        /// finishes, without blocking a dispatcher thread.
        /// </summary>
        private IEnumerator<ITask> GetServiceCapabilitiesCcrInternal(GetServiceCapabilitiesRequest request, PortSet<GetServiceCapabilitiesResponse, Exception> resultPort)
        {
            // A fresh channel for every run, so a channel faulted by an earlier failure is never
            // reused.
            var serviceChannel = RecordingPortChannelFactory.CreateChannel();
            ((IClientChannel)serviceChannel).OperationTimeout = TimeSpan.FromSeconds(30);

            // Passed to ToIterator as its state argument; nothing in this method assigns it
            // afterwards.
            IAsyncResult result = null;
            // Written only by the failure handler. CloseChannel reads it after the Choice to learn
            // how this call ended.
            Boolean failed = false;

            // FromAsync wraps the Begin/End pair in a Task, and ToIterator exposes its completion
            // to CCR. Choice then runs exactly one handler: the response delegate on success or
            // the Exception delegate on failure.
            yield return Arbiter.Choice(
                Task.Factory.FromAsync(
                    callback => serviceChannel.BeginGetServiceCapabilities(request, callback, null),
                    (Func<IAsyncResult, GetServiceCapabilitiesResponse1>)serviceChannel.EndGetServiceCapabilities)
                    .ToIterator(result),
                delegate(GetServiceCapabilitiesResponse1 res)
                {
                    // Unwraps the message contract into the body type the port carries. If the
                    // wrapper itself is null, null is posted as the success value rather than an
                    // Exception.
                    resultPort.Post(res?.GetServiceCapabilitiesResponse);
                },
                delegate(Exception failureException)
                {
                    // The fault is posted as a value rather than thrown, so the caller sees it on
                    // the Exception branch of the port.
                    resultPort.Post(failureException);
                    failed = true;
                }
                );
            // Runs only after the Choice has resumed the iterator, so the channel stays open for
            // the whole call and is closed on both the success and failure paths.
            CcrHelpers.CloseChannel(serviceChannel, failed);
            yield break;
        }
        #endregion
            
        #region CreateRecording
        /// <summary>
        /// Same wrapper shape as GetServiceCapabilitiesCcr: wrap the body, schedule the retrying
        /// task, return the port right away.
        /// </summary>
        public PortSet<CreateRecordingResponse, Exception> CreateRecordingCcr(CreateRecording request)
        {
            PortSet<CreateRecordingResponse, Exception> resultPort = new PortSet<CreateRecordingResponse, Exception>();
            // CreateRecording body is wrapped in CreateRecordingRequest, the message-contract type
            // that BeginCreateRecording expects.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                    CcrHelpers.InvokeWithRetry(new CreateRecordingRequest(request),
                        resultPort, CreateRecordingCcrInternal, DispatcherQueue)));

            return resultPort;
        }

        /// <summary>
        /// Each invocation owns its channel and its failed flag, so concurrent CreateRecording
        /// calls share only the factory and the queue.
        /// </summary>
        private IEnumerator<ITask> CreateRecordingCcrInternal(CreateRecordingRequest request, PortSet<CreateRecordingResponse, Exception> resultPort)
        {
            // The 30-second timeout on the next line applies to this channel only and is set
            // before the call begins.
            var serviceChannel = RecordingPortChannelFactory.CreateChannel();
            ((IClientChannel)serviceChannel).OperationTimeout = TimeSpan.FromSeconds(30);

            IAsyncResult result = null;
            // Stays false on success, so CloseChannel receives false for a normal reply.
            Boolean failed = false;

            // The cast picks the EndCreateRecording overload that returns
            // CreateRecordingResponse1, which fixes the Task's result type for the success
            // delegate.
            yield return Arbiter.Choice(
                Task.Factory.FromAsync(
                    callback => serviceChannel.BeginCreateRecording(request, callback, null),
                    (Func<IAsyncResult, CreateRecordingResponse1>)serviceChannel.EndCreateRecording)
                    .ToIterator(result),
                delegate(CreateRecordingResponse1 res)
                {
                    // CreateRecordingResponse1 is only the envelope. The port carries its inner
                    // CreateRecordingResponse.
                    resultPort.Post(res?.CreateRecordingResponse);
                },
                delegate(Exception failureException)
                {
                    // Any exception surfaced by the Task, including a timeout after the 30 seconds
                    // set above, arrives here.
                    resultPort.Post(failureException);
                    failed = true;
                }
                );
            // The failed flag is set inside the Choice handler before the iterator resumes, so the
            // value passed here matches the branch that ran.
            CcrHelpers.CloseChannel(serviceChannel, failed);
            yield break;
        }
        #endregion
            
        #region DeleteRecording
        /// <summary>
        /// DeleteRecordingCcr follows the same schedule-and-return flow; the port completes only
        /// after the service replies or the call fails.
        /// </summary>
        public PortSet<DeleteRecordingResponse, Exception> DeleteRecordingCcr(DeleteRecording request)
        {
            PortSet<DeleteRecordingResponse, Exception> resultPort = new PortSet<DeleteRecordingResponse, Exception>();
            // The lambda captures request and resultPort, and both are read when the task runs on
            // the dispatcher, not at this point.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                    CcrHelpers.InvokeWithRetry(new DeleteRecordingRequest(request),
                        resultPort, DeleteRecordingCcrInternal, DispatcherQueue)));

            return resultPort;
        }

        /// <summary>
        /// DeleteRecordingRequest, not DeleteRecording, is what the Begin method takes; the public
        /// method did the wrapping.
        /// </summary>
        private IEnumerator<ITask> DeleteRecordingCcrInternal(DeleteRecordingRequest request, PortSet<DeleteRecordingResponse, Exception> resultPort)
        {
            // A channel created per attempt means a retried delete starts on a new connection
            // rather than a faulted one.
            var serviceChannel = RecordingPortChannelFactory.CreateChannel();
            ((IClientChannel)serviceChannel).OperationTimeout = TimeSpan.FromSeconds(30);

            IAsyncResult result = null;
            Boolean failed = false;

            // Until the Task completes, this iterator stays suspended on the Choice and holds no
            // dispatcher thread.
            yield return Arbiter.Choice(
                Task.Factory.FromAsync(
                    callback => serviceChannel.BeginDeleteRecording(request, callback, null),
                    (Func<IAsyncResult, DeleteRecordingResponse1>)serviceChannel.EndDeleteRecording)
                    .ToIterator(result),
                delegate(DeleteRecordingResponse1 res)
                {
                    // A null DeleteRecordingResponse1 yields a null post on the success side of
                    // the port.
                    resultPort.Post(res?.DeleteRecordingResponse);
                },
                delegate(Exception failureException)
                {
                    resultPort.Post(failureException);
                    // Recorded so that the channel is closed in failure mode below.
                    failed = true;
                }
                );
            // Closing happens after the result has already been posted, so a receiver may run
            // before the channel is closed.
            CcrHelpers.CloseChannel(serviceChannel, failed);
            yield break;
        }
        #endregion

        #region GetRecordings
        /// <summary>
        /// Unlike most operations, the port's success type here is the GetRecordingsResponseItem
        /// array itself rather than a response object.
        /// </summary>
        public PortSet<GetRecordingsResponseItem[], Exception> GetRecordingsCcr(GetRecordings request)
        {
            PortSet<GetRecordingsResponseItem[], Exception> resultPort = new PortSet<GetRecordingsResponseItem[], Exception>();
            // Wraps GetRecordings in GetRecordingsRequest and hands it to InvokeWithRetry together
            // with the array-typed port.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                    CcrHelpers.InvokeWithRetry(new GetRecordingsRequest(request),
                        resultPort, GetRecordingsCcrInternal, DispatcherQueue)));

            return resultPort;
        }

        /// <summary>
        /// The response envelope here is GetRecordingsResponse and the item array sits in
        /// GetRecordingsResponse1, the reverse of the ...Response1 envelope naming most operations
        /// use.
        /// </summary>
        private IEnumerator<ITask> GetRecordingsCcrInternal(GetRecordingsRequest request, PortSet<GetRecordingsResponseItem[], Exception> resultPort)
        {
            // Fresh channel per attempt, with the same 30-second operation timeout as the other
            // operations.
            var serviceChannel = RecordingPortChannelFactory.CreateChannel();
            ((IClientChannel)serviceChannel).OperationTimeout = TimeSpan.FromSeconds(30);

            IAsyncResult result = null;
            Boolean failed = false;

            // The Func cast selects EndGetRecordings returning GetRecordingsResponse, so the
            // success handler gets the envelope.
            yield return Arbiter.Choice(
                Task.Factory.FromAsync(
                    callback => serviceChannel.BeginGetRecordings(request, callback, null),
                    (Func<IAsyncResult, GetRecordingsResponse>)serviceChannel.EndGetRecordings)
                    .ToIterator(result),
                delegate(GetRecordingsResponse res)
                {
                    // Posts the item array. A null envelope, or a null array inside it, reaches
                    // the caller as a null array on the success branch.
                    resultPort.Post(res?.GetRecordingsResponse1);
                },
                delegate(Exception failureException)
                {
                    resultPort.Post(failureException);
                    // Marks the call as failed for CloseChannel; the exception itself has already
                    // been delivered.
                    failed = true;
                }
                );
            // Reached on both branches, because each Choice handler returns normally instead of
            // throwing.
            CcrHelpers.CloseChannel(serviceChannel, failed);
            yield break;
        }
        #endregion
            
        #region SetRecordingConfiguration
        /// <summary>
        /// Configuration writes use the same asynchronous flow as reads; the returned port
        /// completes only after the service has answered.
        /// </summary>
        public PortSet<SetRecordingConfigurationResponse, Exception> SetRecordingConfigurationCcr(SetRecordingConfiguration request)
        {
            PortSet<SetRecordingConfigurationResponse, Exception> resultPort = new PortSet<SetRecordingConfigurationResponse, Exception>();
            // The configuration body is wrapped in SetRecordingConfigurationRequest before it is
            // scheduled.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                    CcrHelpers.InvokeWithRetry(new SetRecordingConfigurationRequest(request),
                        resultPort, SetRecordingConfigurationCcrInternal, DispatcherQueue)));

            return resultPort;
        }

        /// <summary>
        /// Owns one channel and one failed flag per run, so nothing from a previous run carries
        /// over.
        /// </summary>
        private IEnumerator<ITask> SetRecordingConfigurationCcrInternal(SetRecordingConfigurationRequest request, PortSet<SetRecordingConfigurationResponse, Exception> resultPort)
        {
            // The channel is typed as RecordingPortChannel and cast to IClientChannel only to set
            // the timeout.
            var serviceChannel = RecordingPortChannelFactory.CreateChannel();
            ((IClientChannel)serviceChannel).OperationTimeout = TimeSpan.FromSeconds(30);

            IAsyncResult result = null;
            Boolean failed = false;

            // Yield point: the method resumes once one of the two handlers has run.
            yield return Arbiter.Choice(
                Task.Factory.FromAsync(
                    callback => serviceChannel.BeginSetRecordingConfiguration(request, callback, null),
                    (Func<IAsyncResult, SetRecordingConfigurationResponse1>)serviceChannel.EndSetRecordingConfiguration)
                    .ToIterator(result),
                delegate(SetRecordingConfigurationResponse1 res)
                {
                    // The port's success side carries the inner SetRecordingConfigurationResponse,
                    // not the Response1 envelope.
                    resultPort.Post(res?.SetRecordingConfigurationResponse);
                },
                delegate(Exception failureException)
                {
                    resultPort.Post(failureException);
                    // The flag is set after posting, but both steps finish inside the handler
                    // before CloseChannel runs.
                    failed = true;
                }
                );
            // Passes the outcome so that CloseChannel can close a channel that failed differently
            // from one that succeeded.
            CcrHelpers.CloseChannel(serviceChannel, failed);
            yield break;
        }
        #endregion

        #region GetRecordingConfiguration
        /// <summary>
        /// Read operation with the same shape as the others: wrap, schedule on DispatcherQueue,
        /// return the port.
        /// </summary>
        public PortSet<GetRecordingConfigurationResponse, Exception> GetRecordingConfigurationCcr(GetRecordingConfiguration request)
        {
            PortSet<GetRecordingConfigurationResponse, Exception> resultPort = new PortSet<GetRecordingConfigurationResponse, Exception>();
            // InvokeWithRetry receives GetRecordingConfigurationCcrInternal as the unit of work it
            // runs for this request.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                    CcrHelpers.InvokeWithRetry(new GetRecordingConfigurationRequest(request),
                        resultPort, GetRecordingConfigurationCcrInternal, DispatcherQueue)));

            return resultPort;
        }

        /// <summary>
        /// Every exit path, success or failure, goes through CloseChannel before the iterator ends.
        /// </summary>
        private IEnumerator<ITask> GetRecordingConfigurationCcrInternal(GetRecordingConfigurationRequest request, PortSet<GetRecordingConfigurationResponse, Exception> resultPort)
        {
            // Channels are never cached, so the shared factory is the only state this method
            // touches besides its own locals.
            var serviceChannel = RecordingPortChannelFactory.CreateChannel();
            ((IClientChannel)serviceChannel).OperationTimeout = TimeSpan.FromSeconds(30);

            IAsyncResult result = null;
            Boolean failed = false;

            // Choice guarantees that the response delegate and the exception delegate never both
            // run for one Task.
            yield return Arbiter.Choice(
                Task.Factory.FromAsync(
                    callback => serviceChannel.BeginGetRecordingConfiguration(request, callback, null),
                    (Func<IAsyncResult, GetRecordingConfigurationResponse1>)serviceChannel.EndGetRecordingConfiguration)
                    .ToIterator(result),
                delegate(GetRecordingConfigurationResponse1 res)
                {
                    // The envelope is unwrapped here; a null envelope is posted as null.
                    resultPort.Post(res?.GetRecordingConfigurationResponse);
                },
                delegate(Exception failureException)
                {
                    // A fault, timeout or communication error all take this branch as plain
                    // Exception values.
                    resultPort.Post(failureException);
                    failed = true;
                }
                );
            // The channel is closed only after the Task has completed, never while the call is in
            // flight.
            CcrHelpers.CloseChannel(serviceChannel, failed);
            yield break;
        }
        #endregion
            
        #region GetRecordingOptions
        /// <summary>
        /// Options query: the caller receives GetRecordingOptionsResponse, or an Exception, on the
        /// returned port.
        /// </summary>
        public PortSet<GetRecordingOptionsResponse, Exception> GetRecordingOptionsCcr(GetRecordingOptions request)
        {
            PortSet<GetRecordingOptionsResponse, Exception> resultPort = new PortSet<GetRecordingOptionsResponse, Exception>();
            // Scheduling happens on the shared queue, so this returns even if the dispatcher is
            // busy.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                    CcrHelpers.InvokeWithRetry(new GetRecordingOptionsRequest(request),
                        resultPort, GetRecordingOptionsCcrInternal, DispatcherQueue)));

            return resultPort;
        }

        /// <summary>
        /// Same per-run steps as the other internal methods: create channel, set timeout, await
        /// Choice, close.
        /// </summary>
        private IEnumerator<ITask> GetRecordingOptionsCcrInternal(GetRecordingOptionsRequest request, PortSet<GetRecordingOptionsResponse, Exception> resultPort)
        {
            // The 30-second limit set next covers the whole request/reply exchange on this
            // channel.
            var serviceChannel = RecordingPortChannelFactory.CreateChannel();
            ((IClientChannel)serviceChannel).OperationTimeout = TimeSpan.FromSeconds(30);

            IAsyncResult result = null;
            Boolean failed = false;

            // BeginGetRecordingOptions starts the call and EndGetRecordingOptions is run by
            // FromAsync when its callback fires.
            yield return Arbiter.Choice(
                Task.Factory.FromAsync(
                    callback => serviceChannel.BeginGetRecordingOptions(request, callback, null),
                    (Func<IAsyncResult, GetRecordingOptionsResponse1>)serviceChannel.EndGetRecordingOptions)
                    .ToIterator(result),
                delegate(GetRecordingOptionsResponse1 res)
                {
                    // Delivers the inner GetRecordingOptionsResponse to the port's success side.
                    resultPort.Post(res?.GetRecordingOptionsResponse);
                },
                delegate(Exception failureException)
                {
                    resultPort.Post(failureException);
                    // Tells CloseChannel that this channel ended in failure.
                    failed = true;
                }
                );
            // Last step before the iterator finishes; nothing is posted after it.
            CcrHelpers.CloseChannel(serviceChannel, failed);
            yield break;
        }
        #endregion

        #region CreateTrack
        /// <summary>
        /// CreateTrackCcr wraps the body in CreateTrackRequest and returns the port while the call
        /// runs in the background.
        /// </summary>
        public PortSet<CreateTrackResponse, Exception> CreateTrackCcr(CreateTrack request)
        {
            PortSet<CreateTrackResponse, Exception> resultPort = new PortSet<CreateTrackResponse, Exception>();
            // The activated task and the returned port are linked only through the captured
            // resultPort.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                    CcrHelpers.InvokeWithRetry(new CreateTrackRequest(request),
                        resultPort, CreateTrackCcrInternal, DispatcherQueue)));

            return resultPort;
        }

        /// <summary>
        /// Runs under CCR as an iterator; the single yield waits for the service reply.
        /// </summary>
        private IEnumerator<ITask> CreateTrackCcrInternal(CreateTrackRequest request, PortSet<CreateTrackResponse, Exception> resultPort)
        {
            // Each attempt gets its own channel, so a failed CreateTrack cannot poison later calls
            // on the factory.
            var serviceChannel = RecordingPortChannelFactory.CreateChannel();
            ((IClientChannel)serviceChannel).OperationTimeout = TimeSpan.FromSeconds(30);

            IAsyncResult result = null;
            Boolean failed = false;

            // FromAsync converts the callback-style pair into a Task so that CCR can wait on it
            // with Choice.
            yield return Arbiter.Choice(
                Task.Factory.FromAsync(
                    callback => serviceChannel.BeginCreateTrack(request, callback, null),
                    (Func<IAsyncResult, CreateTrackResponse1>)serviceChannel.EndCreateTrack)
                    .ToIterator(result),
                delegate(CreateTrackResponse1 res)
                {
                    // Unwraps CreateTrackResponse from the CreateTrackResponse1 envelope before
                    // posting.
                    resultPort.Post(res?.CreateTrackResponse);
                },
                delegate(Exception failureException)
                {
                    resultPort.Post(failureException);
                    // Set so that the close below runs in failure mode.
                    failed = true;
                }
                );
            // Closing after the Choice keeps the channel alive until EndCreateTrack has read the
            // reply.
            CcrHelpers.CloseChannel(serviceChannel, failed);
            yield break;
        }
        #endregion

        #region DeleteTrack
        /// <summary>
        /// Track deletion follows the same pattern: the caller waits on the returned port for the
        /// response or an Exception.
        /// </summary>
        public PortSet<DeleteTrackResponse, Exception> DeleteTrackCcr(DeleteTrack request)
        {
            PortSet<DeleteTrackResponse, Exception> resultPort = new PortSet<DeleteTrackResponse, Exception>();
            // DeleteTrackRequest is the message-contract wrapper required by BeginDeleteTrack.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                    CcrHelpers.InvokeWithRetry(new DeleteTrackRequest(request),
                        resultPort, DeleteTrackCcrInternal, DispatcherQueue)));

            return resultPort;
        }

        /// <summary>
        /// Only request and resultPort come from outside; the channel and flags are local to this
        /// run.
        /// </summary>
        private IEnumerator<ITask> DeleteTrackCcrInternal(DeleteTrackRequest request, PortSet<DeleteTrackResponse, Exception> resultPort)
        {
            // OperationTimeout is set right after creation, before any call is made on the
            // channel.
            var serviceChannel = RecordingPortChannelFactory.CreateChannel();
            ((IClientChannel)serviceChannel).OperationTimeout = TimeSpan.FromSeconds(30);

            IAsyncResult result = null;
            Boolean failed = false;

            // Suspends until DeleteTrack completes or fails; exactly one delegate then runs.
            yield return Arbiter.Choice(
                Task.Factory.FromAsync(
                    callback => serviceChannel.BeginDeleteTrack(request, callback, null),
                    (Func<IAsyncResult, DeleteTrackResponse1>)serviceChannel.EndDeleteTrack)
                    .ToIterator(result),
                delegate(DeleteTrackResponse1 res)
                {
                    // A null DeleteTrackResponse1 results in null on the success branch rather
                    // than an Exception.
                    resultPort.Post(res?.DeleteTrackResponse);
                },
                delegate(Exception failureException)
                {
                    resultPort.Post(failureException);
                    // The failed flag lives in this iterator's closure, so concurrent calls do not
                    // interfere.
                    failed = true;
                }
                );
            // Both outcomes reach this line, so each channel opened here is handed to CloseChannel
            // once.
            CcrHelpers.CloseChannel(serviceChannel, failed);
            yield break;
        }
        #endregion
            
        #region GetTrackConfiguration
        /// <summary>
        /// Track configuration read: same schedule-and-return wrapper around
        /// GetTrackConfigurationCcrInternal.
        /// </summary>
        public PortSet<GetTrackConfigurationResponse, Exception> GetTrackConfigurationCcr(GetTrackConfiguration request)
        {
            PortSet<GetTrackConfigurationResponse, Exception> resultPort = new PortSet<GetTrackConfigurationResponse, Exception>();
            // The body is wrapped in GetTrackConfigurationRequest and scheduled on the shared
            // queue.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                    CcrHelpers.InvokeWithRetry(new GetTrackConfigurationRequest(request),
                        resultPort, GetTrackConfigurationCcrInternal, DispatcherQueue)));

            return resultPort;
        }

        /// <summary>
        /// Posts one value per run to resultPort and then closes its channel.
        /// </summary>
        private IEnumerator<ITask> GetTrackConfigurationCcrInternal(GetTrackConfigurationRequest request, PortSet<GetTrackConfigurationResponse, Exception> resultPort)
        {
            // New channel from the shared factory, limited to 30 seconds per operation.
            var serviceChannel = RecordingPortChannelFactory.CreateChannel();
            ((IClientChannel)serviceChannel).OperationTimeout = TimeSpan.FromSeconds(30);

            IAsyncResult result = null;
            Boolean failed = false;

            // The Func cast fixes the result type to GetTrackConfigurationResponse1 for the
            // success delegate.
            yield return Arbiter.Choice(
                Task.Factory.FromAsync(
                    callback => serviceChannel.BeginGetTrackConfiguration(request, callback, null),
                    (Func<IAsyncResult, GetTrackConfigurationResponse1>)serviceChannel.EndGetTrackConfiguration)
                    .ToIterator(result),
                delegate(GetTrackConfigurationResponse1 res)
                {
                    // Posts the inner configuration response; the envelope never leaves this
                    // method.
                    resultPort.Post(res?.GetTrackConfigurationResponse);
                },
                delegate(Exception failureException)
                {
                    resultPort.Post(failureException);
                    // Marks failure for CloseChannel after the exception has reached the port.
                    failed = true;
                }
                );
            // Reached after either handler, since neither rethrows.
            CcrHelpers.CloseChannel(serviceChannel, failed);
            yield break;
        }
        #endregion
            
        #region SetTrackConfiguration
        /// <summary>
        /// Track configuration write; completion is reported only through the returned port.
        /// </summary>
        public PortSet<SetTrackConfigurationResponse, Exception> SetTrackConfigurationCcr(SetTrackConfiguration request)
        {
            PortSet<SetTrackConfigurationResponse, Exception> resultPort = new PortSet<SetTrackConfigurationResponse, Exception>();
            // SetTrackConfigurationRequest wraps the caller's body for the Begin call.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                    CcrHelpers.InvokeWithRetry(new SetTrackConfigurationRequest(request),
                        resultPort, SetTrackConfigurationCcrInternal, DispatcherQueue)));

            return resultPort;
        }

        /// <summary>
        /// Same lifecycle as the other internal methods: one channel, one call, one posted outcome,
        /// one close.
        /// </summary>
        private IEnumerator<ITask> SetTrackConfigurationCcrInternal(SetTrackConfigurationRequest request, PortSet<SetTrackConfigurationResponse, Exception> resultPort)
        {
            // Timeout is per channel, and channels are per call, so each attempt gets the full 30
            // seconds.
            var serviceChannel = RecordingPortChannelFactory.CreateChannel();
            ((IClientChannel)serviceChannel).OperationTimeout = TimeSpan.FromSeconds(30);

            IAsyncResult result = null;
            Boolean failed = false;

            // CCR waits here for the Task from the SetTrackConfiguration Begin/End pair.
            yield return Arbiter.Choice(
                Task.Factory.FromAsync(
                    callback => serviceChannel.BeginSetTrackConfiguration(request, callback, null),
                    (Func<IAsyncResult, SetTrackConfigurationResponse1>)serviceChannel.EndSetTrackConfiguration)
                    .ToIterator(result),
                delegate(SetTrackConfigurationResponse1 res)
                {
                    // The port's success type is SetTrackConfigurationResponse, taken out of the
                    // Response1 envelope.
                    resultPort.Post(res?.SetTrackConfigurationResponse);
                },
                delegate(Exception failureException)
                {
                    resultPort.Post(failureException);
                    // Drives how CloseChannel disposes of this channel.
                    failed = true;
                }
                );
            // Runs once the Choice has resumed the iterator, so the channel is never closed
            // mid-call.
            CcrHelpers.CloseChannel(serviceChannel, failed);
            yield break;
        }
        #endregion
            
        #region CreateRecordingJob
        /// <summary>
        /// Creates a recording job through the same asynchronous wrapper and returns the port
        /// immediately.
        /// </summary>
        public PortSet<CreateRecordingJobResponse, Exception> CreateRecordingJobCcr(CreateRecordingJob request)
        {
            PortSet<CreateRecordingJobResponse, Exception> resultPort = new PortSet<CreateRecordingJobResponse, Exception>();
            // CreateRecordingJobRequest is built here on the caller's thread; the network call
            // happens later on the dispatcher.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                    CcrHelpers.InvokeWithRetry(new CreateRecordingJobRequest(request),
                        resultPort, CreateRecordingJobCcrInternal, DispatcherQueue)));

            return resultPort;
        }

        /// <summary>
        /// One channel per attempt, with results delivered only through resultPort.
        /// </summary>
        private IEnumerator<ITask> CreateRecordingJobCcrInternal(CreateRecordingJobRequest request, PortSet<CreateRecordingJobResponse, Exception> resultPort)
        {
            // The shared factory provides the channel; the timeout is applied before the call
            // starts.
            var serviceChannel = RecordingPortChannelFactory.CreateChannel();
            ((IClientChannel)serviceChannel).OperationTimeout = TimeSpan.FromSeconds(30);

            IAsyncResult result = null;
            Boolean failed = false;

            // The cast selects EndCreateRecordingJob returning CreateRecordingJobResponse1 as the
            // Task result.
            yield return Arbiter.Choice(
                Task.Factory.FromAsync(
                    callback => serviceChannel.BeginCreateRecordingJob(request, callback, null),
                    (Func<IAsyncResult, CreateRecordingJobResponse1>)serviceChannel.EndCreateRecordingJob)
                    .ToIterator(result),
                delegate(CreateRecordingJobResponse1 res)
                {
                    // Unwraps CreateRecordingJobResponse; a null envelope is posted as null.
                    resultPort.Post(res?.CreateRecordingJobResponse);
                },
                delegate(Exception failureException)
                {
                    resultPort.Post(failureException);
                    // Failure is recorded for the close step below.
                    failed = true;
                }
                );
            // The channel is handed to CloseChannel together with the outcome, after the result
            // has been posted.
            CcrHelpers.CloseChannel(serviceChannel, failed);
            yield break;
        }
        #endregion

        #region DeleteRecordingJob
        /// <summary>
        /// Recording job deletion: wrap, schedule, return the port.
        /// </summary>
        public PortSet<DeleteRecordingJobResponse, Exception> DeleteRecordingJobCcr(DeleteRecordingJob request)
        {
            PortSet<DeleteRecordingJobResponse, Exception> resultPort = new PortSet<DeleteRecordingJobResponse, Exception>();
            // DeleteRecordingJobRequest carries the caller's body to BeginDeleteRecordingJob.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                    CcrHelpers.InvokeWithRetry(new DeleteRecordingJobRequest(request),
                        resultPort, DeleteRecordingJobCcrInternal, DispatcherQueue)));

            return resultPort;
        }

        /// <summary>
        /// The iterator yields once and then finishes after closing its channel.
        /// </summary>
        private IEnumerator<ITask> DeleteRecordingJobCcrInternal(DeleteRecordingJobRequest request, PortSet<DeleteRecordingJobResponse, Exception> resultPort)
        {
            // Not shared with any other call, so closing it later affects only this request.
            var serviceChannel = RecordingPortChannelFactory.CreateChannel();
            ((IClientChannel)serviceChannel).OperationTimeout = TimeSpan.FromSeconds(30);

            IAsyncResult result = null;
            Boolean failed = false;

            // Exactly one of the two delegates below runs once the Task completes.
            yield return Arbiter.Choice(
                Task.Factory.FromAsync(
                    callback => serviceChannel.BeginDeleteRecordingJob(request, callback, null),
                    (Func<IAsyncResult, DeleteRecordingJobResponse1>)serviceChannel.EndDeleteRecordingJob)
                    .ToIterator(result),
                delegate(DeleteRecordingJobResponse1 res)
                {
                    // Posts the inner DeleteRecordingJobResponse to the success side.
                    resultPort.Post(res?.DeleteRecordingJobResponse);
                },
                delegate(Exception failureException)
                {
                    resultPort.Post(failureException);
                    // Tells CloseChannel the call ended in an exception.
                    failed = true;
                }
                );
            // Both branches end here, after the port has received its value.
            CcrHelpers.CloseChannel(serviceChannel, failed);
            yield break;
        }
        #endregion

        #region GetRecordingJobs
        /// <summary>
        /// Like GetRecordingsCcr, the success type is an item array rather than a response object.
        /// </summary>
        public PortSet<GetRecordingJobsResponseItem[], Exception> GetRecordingJobsCcr(GetRecordingJobs request)
        {
            PortSet<GetRecordingJobsResponseItem[], Exception> resultPort = new PortSet<GetRecordingJobsResponseItem[], Exception>();
            // The body is wrapped in GetRecordingJobsRequest and run through InvokeWithRetry.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                    CcrHelpers.InvokeWithRetry(new GetRecordingJobsRequest(request),
                        resultPort, GetRecordingJobsCcrInternal, DispatcherQueue)));

            return resultPort;
        }

        /// <summary>
        /// The envelope is GetRecordingJobsResponse and the array sits in
        /// GetRecordingJobsResponse1, matching the GetRecordings naming.
        /// </summary>
        private IEnumerator<ITask> GetRecordingJobsCcrInternal(GetRecordingJobsRequest request, PortSet<GetRecordingJobsResponseItem[], Exception> resultPort)
        {
            // A fresh channel with the standard 30-second timeout.
            var serviceChannel = RecordingPortChannelFactory.CreateChannel();
            ((IClientChannel)serviceChannel).OperationTimeout = TimeSpan.FromSeconds(30);

            IAsyncResult result = null;
            Boolean failed = false;

            // The Func cast selects EndGetRecordingJobs returning the GetRecordingJobsResponse
            // envelope.
            yield return Arbiter.Choice(
                Task.Factory.FromAsync(
                    callback => serviceChannel.BeginGetRecordingJobs(request, callback, null),
                    (Func<IAsyncResult, GetRecordingJobsResponse>)serviceChannel.EndGetRecordingJobs)
                    .ToIterator(result),
                delegate(GetRecordingJobsResponse res)
                {
                    // Posts the job array itself. A null envelope or null array arrives as a null
                    // array, not as an Exception.
                    resultPort.Post(res?.GetRecordingJobsResponse1);
                },
                delegate(Exception failureException)
                {
                    resultPort.Post(failureException);
                    // Failure flag for CloseChannel; the exception is already on the port.
                    failed = true;
                }
                );
            // The channel is closed after either branch has run.
            CcrHelpers.CloseChannel(serviceChannel, failed);
            yield break;
        }
        #endregion

        #region SetRecordingJobConfiguration
        /// <summary>
        /// Writes a recording job's configuration and reports the reply or an Exception on the
        /// returned port.
        /// </summary>
        public PortSet<SetRecordingJobConfigurationResponse, Exception> SetRecordingJobConfigurationCcr(SetRecordingJobConfiguration request)
        {
            PortSet<SetRecordingJobConfigurationResponse, Exception> resultPort = new PortSet<SetRecordingJobConfigurationResponse, Exception>();
            // SetRecordingJobConfigurationRequest wraps the body before scheduling.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                    CcrHelpers.InvokeWithRetry(new SetRecordingJobConfigurationRequest(request),
                        resultPort, SetRecordingJobConfigurationCcrInternal, DispatcherQueue)));

            return resultPort;
        }

        /// <summary>
        /// Same per-attempt lifecycle: create channel, await Choice, post once, close.
        /// </summary>
        private IEnumerator<ITask> SetRecordingJobConfigurationCcrInternal(SetRecordingJobConfigurationRequest request, PortSet<SetRecordingJobConfigurationResponse, Exception> resultPort)
        {
            // Each attempt uses a new channel from the factory.
            var serviceChannel = RecordingPortChannelFactory.CreateChannel();
            ((IClientChannel)serviceChannel).OperationTimeout = TimeSpan.FromSeconds(30);

            IAsyncResult result = null;
            Boolean failed = false;

            // Yields until BeginSetRecordingJobConfiguration's callback lets FromAsync finish the
            // Task.
            yield return Arbiter.Choice(
                Task.Factory.FromAsync(
                    callback => serviceChannel.BeginSetRecordingJobConfiguration(request, callback, null),
                    (Func<IAsyncResult, SetRecordingJobConfigurationResponse1>)serviceChannel.EndSetRecordingJobConfiguration)
                    .ToIterator(result),
                delegate(SetRecordingJobConfigurationResponse1 res)
                {
                    // The port receives the inner SetRecordingJobConfigurationResponse.
                    resultPort.Post(res?.SetRecordingJobConfigurationResponse);
                },
                delegate(Exception failureException)
                {
                    resultPort.Post(failureException);
                    // Marks this attempt as failed for the close step.
                    failed = true;
                }
                );
            // Closes the channel only after the handler has run.
            CcrHelpers.CloseChannel(serviceChannel, failed);
            yield break;
        }
        #endregion

        #region GetRecordingJobConfiguration
        /// <summary>
        /// Reads a recording job's configuration through the same wrapper.
        /// </summary>
        public PortSet<GetRecordingJobConfigurationResponse, Exception> GetRecordingJobConfigurationCcr(GetRecordingJobConfiguration request)
        {
            PortSet<GetRecordingJobConfigurationResponse, Exception> resultPort = new PortSet<GetRecordingJobConfigurationResponse, Exception>();
            // GetRecordingJobConfigurationRequest is the wrapper type the Begin method expects.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                    CcrHelpers.InvokeWithRetry(new GetRecordingJobConfigurationRequest(request),
                        resultPort, GetRecordingJobConfigurationCcrInternal, DispatcherQueue)));

            return resultPort;
        }

        /// <summary>
        /// The iterator touches only the shared factory plus its own channel and flags.
        /// </summary>
        private IEnumerator<ITask> GetRecordingJobConfigurationCcrInternal(GetRecordingJobConfigurationRequest request, PortSet<GetRecordingJobConfigurationResponse, Exception> resultPort)
        {
            // New channel, with the 30-second timeout applied next.
            var serviceChannel = RecordingPortChannelFactory.CreateChannel();
            ((IClientChannel)serviceChannel).OperationTimeout = TimeSpan.FromSeconds(30);

            IAsyncResult result = null;
            Boolean failed = false;

            // The cast fixes the Task result to GetRecordingJobConfigurationResponse1.
            yield return Arbiter.Choice(
                Task.Factory.FromAsync(
                    callback => serviceChannel.BeginGetRecordingJobConfiguration(request, callback, null),
                    (Func<IAsyncResult, GetRecordingJobConfigurationResponse1>)serviceChannel.EndGetRecordingJobConfiguration)
                    .ToIterator(result),
                delegate(GetRecordingJobConfigurationResponse1 res)
                {
                    // Unwraps and posts the inner response; a null envelope gives a null post.
                    resultPort.Post(res?.GetRecordingJobConfigurationResponse);
                },
                delegate(Exception failureException)
                {
                    resultPort.Post(failureException);
                    // Recorded for CloseChannel after the exception has been posted.
                    failed = true;
                }
                );
            // Every outcome passes through here before the iterator ends.
            CcrHelpers.CloseChannel(serviceChannel, failed);
            yield break;
        }
        #endregion
            
        #region SetRecordingJobMode
        /// <summary>
        /// Changes a recording job's mode; the caller learns the result only from the returned
        /// port.
        /// </summary>
        public PortSet<SetRecordingJobModeResponse, Exception> SetRecordingJobModeCcr(SetRecordingJobMode request)
        {
            PortSet<SetRecordingJobModeResponse, Exception> resultPort = new PortSet<SetRecordingJobModeResponse, Exception>();
            // SetRecordingJobModeRequest wraps the body before InvokeWithRetry is called.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                    CcrHelpers.InvokeWithRetry(new SetRecordingJobModeRequest(request),
                        resultPort, SetRecordingJobModeCcrInternal, DispatcherQueue)));

            return resultPort;
        }

        /// <summary>
        /// One channel and one posted outcome per run.
        /// </summary>
        private IEnumerator<ITask> SetRecordingJobModeCcrInternal(SetRecordingJobModeRequest request, PortSet<SetRecordingJobModeResponse, Exception> resultPort)
        {
            // A new channel per attempt, so an earlier failed mode change leaves no faulted
            // channel behind.
            var serviceChannel = RecordingPortChannelFactory.CreateChannel();
            ((IClientChannel)serviceChannel).OperationTimeout = TimeSpan.FromSeconds(30);

            IAsyncResult result = null;
            Boolean failed = false;

            // Suspends until the SetRecordingJobMode Task completes.
            yield return Arbiter.Choice(
                Task.Factory.FromAsync(
                    callback => serviceChannel.BeginSetRecordingJobMode(request, callback, null),
                    (Func<IAsyncResult, SetRecordingJobModeResponse1>)serviceChannel.EndSetRecordingJobMode)
                    .ToIterator(result),
                delegate(SetRecordingJobModeResponse1 res)
                {
                    // Posts the inner SetRecordingJobModeResponse.
                    resultPort.Post(res?.SetRecordingJobModeResponse);
                },
                delegate(Exception failureException)
                {
                    resultPort.Post(failureException);
                    // Failure flag read by CloseChannel below.
                    failed = true;
                }
                );
            // Closing follows the Choice, so the reply has been read before the channel goes away.
            CcrHelpers.CloseChannel(serviceChannel, failed);
            yield break;
        }
        #endregion

        #region GetRecordingJobState
        /// <summary>
        /// Queries a recording job's state; it is read-only with respect to this client's own
        /// fields.
        /// </summary>
        public PortSet<GetRecordingJobStateResponse, Exception> GetRecordingJobStateCcr(GetRecordingJobState request)
        {
            PortSet<GetRecordingJobStateResponse, Exception> resultPort = new PortSet<GetRecordingJobStateResponse, Exception>();
            // GetRecordingJobStateRequest wraps the caller's body for the service call.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                    CcrHelpers.InvokeWithRetry(new GetRecordingJobStateRequest(request),
                        resultPort, GetRecordingJobStateCcrInternal, DispatcherQueue)));

            return resultPort;
        }

        /// <summary>
        /// Same shape as the other internal iterators.
        /// </summary>
        private IEnumerator<ITask> GetRecordingJobStateCcrInternal(GetRecordingJobStateRequest request, PortSet<GetRecordingJobStateResponse, Exception> resultPort)
        {
            // A channel is created for this one query and closed at the end.
            var serviceChannel = RecordingPortChannelFactory.CreateChannel();
            ((IClientChannel)serviceChannel).OperationTimeout = TimeSpan.FromSeconds(30);

            IAsyncResult result = null;
            Boolean failed = false;

            // The cast selects EndGetRecordingJobState returning GetRecordingJobStateResponse1.
            yield return Arbiter.Choice(
                Task.Factory.FromAsync(
                    callback => serviceChannel.BeginGetRecordingJobState(request, callback, null),
                    (Func<IAsyncResult, GetRecordingJobStateResponse1>)serviceChannel.EndGetRecordingJobState)
                    .ToIterator(result),
                delegate(GetRecordingJobStateResponse1 res)
                {
                    // The port receives the inner state response; a null envelope gives null.
                    resultPort.Post(res?.GetRecordingJobStateResponse);
                },
                delegate(Exception failureException)
                {
                    resultPort.Post(failureException);
                    // Set so that CloseChannel knows the query failed.
                    failed = true;
                }
                );
            // Reached on both branches before the iterator finishes.
            CcrHelpers.CloseChannel(serviceChannel, failed);
            yield break;
        }
        #endregion

        #region ExportRecordedData
        /// <summary>
        /// Starts an export of recorded data; the returned port carries the service's reply or an
        /// Exception.
        /// </summary>
        public PortSet<ExportRecordedDataResponse, Exception> ExportRecordedDataCcr(ExportRecordedData request)
        {
            PortSet<ExportRecordedDataResponse, Exception> resultPort = new PortSet<ExportRecordedDataResponse, Exception>();
            // ExportRecordedDataRequest wraps the body; the call itself runs later on the
            // dispatcher.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                    CcrHelpers.InvokeWithRetry(new ExportRecordedDataRequest(request),
                        resultPort, ExportRecordedDataCcrInternal, DispatcherQueue)));

            return resultPort;
        }

        /// <summary>
        /// The 30-second timeout covers only the request/reply exchange, not any export work that
        /// continues on the device.
        /// </summary>
        private IEnumerator<ITask> ExportRecordedDataCcrInternal(ExportRecordedDataRequest request, PortSet<ExportRecordedDataResponse, Exception> resultPort)
        {
            // A fresh channel, closed once this call has completed.
            var serviceChannel = RecordingPortChannelFactory.CreateChannel();
            ((IClientChannel)serviceChannel).OperationTimeout = TimeSpan.FromSeconds(30);

            IAsyncResult result = null;
            Boolean failed = false;

            // The Choice resumes this iterator once EndExportRecordedData has produced a result or
            // thrown.
            yield return Arbiter.Choice(
                Task.Factory.FromAsync(
                    callback => serviceChannel.BeginExportRecordedData(request, callback, null),
                    (Func<IAsyncResult, ExportRecordedDataResponse1>)serviceChannel.EndExportRecordedData)
                    .ToIterator(result),
                delegate(ExportRecordedDataResponse1 res)
                {
                    // Posts the inner ExportRecordedDataResponse to the success side.
                    resultPort.Post(res?.ExportRecordedDataResponse);
                },
                delegate(Exception failureException)
                {
                    resultPort.Post(failureException);
                    // Records failure for the close step.
                    failed = true;
                }
                );
            // The channel is closed after the result has been posted.
            CcrHelpers.CloseChannel(serviceChannel, failed);
            yield break;
        }
        #endregion

        #region StopExportRecordedData
        /// <summary>
        /// Stops an export through the same wrapper and port pattern.
        /// </summary>
        public PortSet<StopExportRecordedDataResponse, Exception> StopExportRecordedDataCcr(StopExportRecordedData request)
        {
            PortSet<StopExportRecordedDataResponse, Exception> resultPort = new PortSet<StopExportRecordedDataResponse, Exception>();
            // StopExportRecordedDataRequest is the message-contract wrapper for this Begin call.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                    CcrHelpers.InvokeWithRetry(new StopExportRecordedDataRequest(request),
                        resultPort, StopExportRecordedDataCcrInternal, DispatcherQueue)));

            return resultPort;
        }

        /// <summary>
        /// Independent of any ExportRecordedData call: it uses its own channel from the shared
        /// factory.
        /// </summary>
        private IEnumerator<ITask> StopExportRecordedDataCcrInternal(StopExportRecordedDataRequest request, PortSet<StopExportRecordedDataResponse, Exception> resultPort)
        {
            // New channel per attempt, with the standard timeout.
            var serviceChannel = RecordingPortChannelFactory.CreateChannel();
            ((IClientChannel)serviceChannel).OperationTimeout = TimeSpan.FromSeconds(30);

            IAsyncResult result = null;
            Boolean failed = false;

            // Waits on the Task built from the StopExportRecordedData Begin/End pair.
            yield return Arbiter.Choice(
                Task.Factory.FromAsync(
                    callback => serviceChannel.BeginStopExportRecordedData(request, callback, null),
                    (Func<IAsyncResult, StopExportRecordedDataResponse1>)serviceChannel.EndStopExportRecordedData)
                    .ToIterator(result),
                delegate(StopExportRecordedDataResponse1 res)
                {
                    // Unwraps StopExportRecordedDataResponse from its Response1 envelope.
                    resultPort.Post(res?.StopExportRecordedDataResponse);
                },
                delegate(Exception failureException)
                {
                    resultPort.Post(failureException);
                    // Tells CloseChannel this stop request failed.
                    failed = true;
                }
                );
            // Closes the channel on both the success and failure paths.
            CcrHelpers.CloseChannel(serviceChannel, failed);
            yield break;
        }
        #endregion

        #region GetExportRecordedDataState
        /// <summary>
        /// Polls the state of an export and returns the port right away.
        /// </summary>
        public PortSet<GetExportRecordedDataStateResponse, Exception> GetExportRecordedDataStateCcr(GetExportRecordedDataState request)
        {
            PortSet<GetExportRecordedDataStateResponse, Exception> resultPort = new PortSet<GetExportRecordedDataStateResponse, Exception>();
            // The request is wrapped in GetExportRecordedDataStateRequest and scheduled on the
            // shared queue.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                    CcrHelpers.InvokeWithRetry(new GetExportRecordedDataStateRequest(request),
                        resultPort, GetExportRecordedDataStateCcrInternal, DispatcherQueue)));

            return resultPort;
        }

        /// <summary>
        /// Like every other internal iterator here, it posts one value to the port and then closes
        /// its channel.
        /// </summary>
        private IEnumerator<ITask> GetExportRecordedDataStateCcrInternal(GetExportRecordedDataStateRequest request, PortSet<GetExportRecordedDataStateResponse, Exception> resultPort)
        {
            // A fresh channel for this state query.
            var serviceChannel = RecordingPortChannelFactory.CreateChannel();
            ((IClientChannel)serviceChannel).OperationTimeout = TimeSpan.FromSeconds(30);

            IAsyncResult result = null;
            Boolean failed = false;

            // The cast fixes the Task result to GetExportRecordedDataStateResponse1.
            yield return Arbiter.Choice(
                Task.Factory.FromAsync(
                    callback => serviceChannel.BeginGetExportRecordedDataState(request, callback, null),
                    (Func<IAsyncResult, GetExportRecordedDataStateResponse1>)serviceChannel.EndGetExportRecordedDataState)
                    .ToIterator(result),
                delegate(GetExportRecordedDataStateResponse1 res)
                {
                    // Posts the inner state response; a null envelope is delivered as null.
                    resultPort.Post(res?.GetExportRecordedDataStateResponse);
                },
                delegate(Exception failureException)
                {
                    resultPort.Post(failureException);
                    // The failure flag set here decides how CloseChannel handles the channel.
                    failed = true;
                }
                );
            // Last step of the iterator: the channel is closed after the port has its value.
            CcrHelpers.CloseChannel(serviceChannel, failed);
            yield break;
        }
        #endregion
    }
}
