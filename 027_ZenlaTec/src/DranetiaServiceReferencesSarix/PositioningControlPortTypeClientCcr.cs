/*
 * Exposes each operation of the positioning-control web service as a CCR call that returns a
 * PortSet, which later receives either the typed response or an Exception. Every public method
 * makes a fresh result port, schedules a SafeIterativeTask on the stored dispatcher queue, and
 * returns the port without waiting. That task hands the request, the port, the matching private
 * iterator and the queue to CcrHelpers.InvokeWithRetry. Each iterator opens its own channel from
 * the one shared factory, runs the Begin/End pair through Arbiter.FromAsyncCallback, posts the
 * outcome, and then passes the channel and a failure flag to CcrHelpers.HandleCommunicationState.
 * The factory is built once in the constructor and closed only through Dispose.
 */
using Microsoft.Ccr.Core;
using DranetiaServicesSarix.DranetiaServiceReferencesSarix;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using UnitDriverBase;
using System.ServiceModel.Channels;

namespace ZenlaTec.DranetiaServiceReferencesSarix
{
    /// <summary>
    /// Wraps one channel factory and one dispatcher queue, and every operation below uses both.
    /// Instances implement the standard dispose pattern, so call Dispose when finished to close the
    /// factory.
    /// </summary>
    public class PositioningControlPortTypeClientCcr : IDisposable
    {
        /// <summary>
        /// Set once either Dispose path has run, so a later call through Dispose or the finalizer
        /// skips the Close.
        /// </summary>
        bool m_disposed;

        /// <summary>
        /// Queue that every call's SafeIterativeTask is activated on, and that is passed on to
        /// InvokeWithRetry. The iterators, and so the port posts, run on its dispatcher threads,
        /// not on the caller's thread.
        /// </summary>
        private DispatcherQueue DispatcherQueue { get; set; }

        /// <summary>
        /// Shared by every operation; each call asks it for a new channel instead of holding a
        /// single long-lived proxy. Dispose closes it.
        /// </summary>
        private ChannelFactory<PositioningControlPortTypeChannel> PositioningControlPortTypeChannelFactory { get; set; }

        /// <summary>
        /// Stores the queue and builds the factory for the given address and binding. No channel is
        /// created here; channels come from the factory per call.
        /// </summary>
        public PositioningControlPortTypeClientCcr(DispatcherQueue dispatcherQueue, Uri serviceAddress, Binding serviceBinding, DranetiaConnectParams connectParams)
        {
            DispatcherQueue = dispatcherQueue;
            // DranetiaClientBuilder applies the connection parameters while it builds the typed
            // factory. Any exception it throws escapes the constructor, and no object is returned.
            PositioningControlPortTypeChannelFactory = DranetiaClientBuilder.BuildChannelFactory<PositioningControlPortTypeChannel>(serviceBinding, serviceAddress, connectParams);
        }

        /// <summary>
        /// Public disposal closes the factory through the managed path, then removes the object
        /// from finalization because nothing remains for the finalizer to do.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Runs after Dispose(true), so if Close throws, the object stays registered for
            // finalization. The finalizer then only marks it disposed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With disposing true it closes the factory. With false, called from the finalizer, it
        /// leaves the factory alone, because another managed object may already have been finalized
        /// at that point.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    // Guards against a factory that was never assigned, for example when the
                    // finalizer runs after the constructor threw.
                    if (PositioningControlPortTypeChannelFactory != null)
                    {
                        // Closing the factory affects the channels it created. A call whose task
                        // starts after this point would ask a closed factory for a channel, and
                        // that exception is raised inside the scheduled task, not in Dispose.
                        PositioningControlPortTypeChannelFactory.Close();
                    }
                }
            }
            // Placed outside the outer if, so even the finalizer path marks the object disposed. A
            // repeated Dispose is then a no-op.
            m_disposed = true;
        }

        /// <summary>
        /// Runs only if Dispose was never called, or if Dispose threw before GC.SuppressFinalize.
        /// It passes false so that no managed object is touched.
        /// </summary>
        ~PositioningControlPortTypeClientCcr()
        {
            Dispose(false);
        }

        /// <summary>
        /// Returns the port at once, and the caller receives on it for either branch. The request
        /// object is captured by the scheduled lambda, so changing it after this call returns may
        /// change what is sent.
        /// </summary>
        public PortSet<EnableSpeedProfileResponse, Exception> EnableSpeedProfileCcr(EnableSpeedProfileRequest request)
        {
            // A new PortSet per call keeps the results of concurrent calls apart; nothing is
            // shared between calls except the factory and the queue.
            var resultPort = new PortSet<EnableSpeedProfileResponse, Exception>();
            // The iterator method is passed as a delegate and is not run here, so InvokeWithRetry
            // decides when, and how often, it is started. SafeIterativeTask wraps the lambda that
            // Arbiter.Activate schedules on DispatcherQueue.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, EnableSpeedProfileCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        /// One attempt at the EnableSpeedProfile operation: open a channel, call the service
        /// asynchronously, post the outcome to resultPort, then report on the channel. It receives
        /// the same port that the public method returned.
        /// </summary>
        private IEnumerator<ITask> EnableSpeedProfileCcrInternal(EnableSpeedProfileRequest request, PortSet<EnableSpeedProfileResponse, Exception> resultPort)
        {
            // A new channel per attempt, so a channel left faulted by one failure is never reused
            // by the next call.
            var serviceChannel = PositioningControlPortTypeChannelFactory.CreateChannel();
            // Captured by the failure lambda and read after the yield, which carries the outcome
            // past the asynchronous step.
            var failed = false;
            // The yield suspends the iterator without blocking a thread until the task from
            // FromAsyncCallback completes. The service result goes to the response branch of the
            // port, a failure goes to the Exception branch, and the Begin call passes null as its
            // async state.
            yield return Arbiter.FromAsyncCallback(callback => serviceChannel.BeginEnableSpeedProfile(request, callback, null),
                asyncCallback => serviceChannel.EndEnableSpeedProfile(asyncCallback),
                partialResult => resultPort.Post(partialResult),
                failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            // Runs only after the yield resumes, so it sees the final value of failed. If the call
            // failed, the exception has already been posted, then failed was set to true.
            CcrHelpers.HandleCommunicationState(serviceChannel, failed);
        }

        /// <summary>
        /// Same flow as EnableSpeedProfileCcr, for the RestoreDefaultSpeedProfile operation; the
        /// returned port is the only place its result or error appears.
        /// </summary>
        public PortSet<RestoreDefaultSpeedProfileResponse, Exception> RestoreDefaultSpeedProfileCcr(RestoreDefaultSpeedProfileRequest request)
        {
            var resultPort = new PortSet<RestoreDefaultSpeedProfileResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, RestoreDefaultSpeedProfileCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        /// Single attempt for RestoreDefaultSpeedProfile, with the same channel-per-call and
        /// failure-flag steps as EnableSpeedProfileCcrInternal.
        /// </summary>
        private IEnumerator<ITask> RestoreDefaultSpeedProfileCcrInternal(RestoreDefaultSpeedProfileRequest request, PortSet<RestoreDefaultSpeedProfileResponse, Exception> resultPort)
        {
            var serviceChannel = PositioningControlPortTypeChannelFactory.CreateChannel();
            var failed = false;
            yield return Arbiter.FromAsyncCallback(callback => serviceChannel.BeginRestoreDefaultSpeedProfile(request, callback, null),
                asyncCallback => serviceChannel.EndRestoreDefaultSpeedProfile(asyncCallback),
                partialResult => resultPort.Post(partialResult),
                failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            // Receives failed as true only when the exception lambda ran before the iterator
            // resumed.
            CcrHelpers.HandleCommunicationState(serviceChannel, failed);
        }

        /// <summary>
        /// Schedules RestoreDefaultPositionLimits on DispatcherQueue and returns its port
        /// immediately; the service is not contacted before this method returns.
        /// </summary>
        public PortSet<RestoreDefaultPositionLimitsResponse, Exception> RestoreDefaultPositionLimitsCcr(RestoreDefaultPositionLimitsRequest request)
        {
            var resultPort = new PortSet<RestoreDefaultPositionLimitsResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, RestoreDefaultPositionLimitsCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        /// Opens its own channel, so several RestoreDefaultPositionLimits calls can run at once
        /// without sharing proxy state.
        /// </summary>
        private IEnumerator<ITask> RestoreDefaultPositionLimitsCcrInternal(RestoreDefaultPositionLimitsRequest request, PortSet<RestoreDefaultPositionLimitsResponse, Exception> resultPort)
        {
            var serviceChannel = PositioningControlPortTypeChannelFactory.CreateChannel();
            var failed = false;
            yield return Arbiter.FromAsyncCallback(callback => serviceChannel.BeginRestoreDefaultPositionLimits(request, callback, null),
                asyncCallback => serviceChannel.EndRestoreDefaultPositionLimits(asyncCallback),
                partialResult => resultPort.Post(partialResult),
                failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            // Reached after the asynchronous call has completed, whether it succeeded or failed.
            CcrHelpers.HandleCommunicationState(serviceChannel, failed);
        }

        /// <summary>
        /// Starts GetSpeedProfile in the same way as the other operations: new port, activated
        /// SafeIterativeTask, InvokeWithRetry with the matching iterator.
        /// </summary>
        public PortSet<GetSpeedProfileResponse, Exception> GetSpeedProfileCcr(GetSpeedProfileRequest request)
        {
            var resultPort = new PortSet<GetSpeedProfileResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, GetSpeedProfileCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        /// Attempt body for GetSpeedProfile. The response object is posted as received, and nothing
        /// in this class inspects or alters it.
        /// </summary>
        private IEnumerator<ITask> GetSpeedProfileCcrInternal(GetSpeedProfileRequest request, PortSet<GetSpeedProfileResponse, Exception> resultPort)
        {
            var serviceChannel = PositioningControlPortTypeChannelFactory.CreateChannel();
            var failed = false;
            yield return Arbiter.FromAsyncCallback(callback => serviceChannel.BeginGetSpeedProfile(request, callback, null),
                asyncCallback => serviceChannel.EndGetSpeedProfile(asyncCallback),
                partialResult => resultPort.Post(partialResult),
                failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            CcrHelpers.HandleCommunicationState(serviceChannel, failed);
        }

        /// <summary>
        /// GetAllSpeedProfiles follows the shared pattern, so every returned profile arrives in one
        /// GetAllSpeedProfilesResponse message on the port.
        /// </summary>
        public PortSet<GetAllSpeedProfilesResponse, Exception> GetAllSpeedProfilesCcr(GetAllSpeedProfilesRequest request)
        {
            var resultPort = new PortSet<GetAllSpeedProfilesResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, GetAllSpeedProfilesCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        /// The Begin/End pair is bound to this operation, and the per-call channel is passed to
        /// HandleCommunicationState after completion.
        /// </summary>
        private IEnumerator<ITask> GetAllSpeedProfilesCcrInternal(GetAllSpeedProfilesRequest request, PortSet<GetAllSpeedProfilesResponse, Exception> resultPort)
        {
            var serviceChannel = PositioningControlPortTypeChannelFactory.CreateChannel();
            var failed = false;
            yield return Arbiter.FromAsyncCallback(callback => serviceChannel.BeginGetAllSpeedProfiles(request, callback, null),
                asyncCallback => serviceChannel.EndGetAllSpeedProfiles(asyncCallback),
                partialResult => resultPort.Post(partialResult),
                failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            CcrHelpers.HandleCommunicationState(serviceChannel, failed);
        }

        /// <summary>
        /// Entry point for GetEnabledSpeedProfile; the caller must receive from the port, because
        /// no value is returned synchronously.
        /// </summary>
        public PortSet<GetEnabledSpeedProfileResponse, Exception> GetEnabledSpeedProfileCcr(GetEnabledSpeedProfileRequest request)
        {
            var resultPort = new PortSet<GetEnabledSpeedProfileResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, GetEnabledSpeedProfileCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        /// Same attempt structure; the failed flag starts false for every attempt, because it is a
        /// local of each iterator run.
        /// </summary>
        private IEnumerator<ITask> GetEnabledSpeedProfileCcrInternal(GetEnabledSpeedProfileRequest request, PortSet<GetEnabledSpeedProfileResponse, Exception> resultPort)
        {
            var serviceChannel = PositioningControlPortTypeChannelFactory.CreateChannel();
            var failed = false;
            yield return Arbiter.FromAsyncCallback(callback => serviceChannel.BeginGetEnabledSpeedProfile(request, callback, null),
                asyncCallback => serviceChannel.EndGetEnabledSpeedProfile(asyncCallback),
                partialResult => resultPort.Post(partialResult),
                failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            CcrHelpers.HandleCommunicationState(serviceChannel, failed);
        }

        /// <summary>
        /// Schedules GetAzimuthZero on the shared queue and hands back its result port.
        /// </summary>
        public PortSet<GetAzimuthZeroResponse, Exception> GetAzimuthZeroCcr(GetAzimuthZeroRequest request)
        {
            var resultPort = new PortSet<GetAzimuthZeroResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, GetAzimuthZeroCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        /// The exception branch receives whatever the End call or the channel raises during
        /// GetAzimuthZero.
        /// </summary>
        private IEnumerator<ITask> GetAzimuthZeroCcrInternal(GetAzimuthZeroRequest request, PortSet<GetAzimuthZeroResponse, Exception> resultPort)
        {
            var serviceChannel = PositioningControlPortTypeChannelFactory.CreateChannel();
            var failed = false;
            yield return Arbiter.FromAsyncCallback(callback => serviceChannel.BeginGetAzimuthZero(request, callback, null),
                asyncCallback => serviceChannel.EndGetAzimuthZero(asyncCallback),
                partialResult => resultPort.Post(partialResult),
                failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            CcrHelpers.HandleCommunicationState(serviceChannel, failed);
        }

        /// <summary>
        /// GetPosition uses the same scheduling path, so its response is delivered on a dispatcher
        /// thread of DispatcherQueue.
        /// </summary>
        public PortSet<GetPositionResponse, Exception> GetPositionCcr(GetPositionRequest request)
        {
            var resultPort = new PortSet<GetPositionResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, GetPositionCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        /// One GetPosition attempt, on a new channel created from the shared factory.
        /// </summary>
        private IEnumerator<ITask> GetPositionCcrInternal(GetPositionRequest request, PortSet<GetPositionResponse, Exception> resultPort)
        {
            var serviceChannel = PositioningControlPortTypeChannelFactory.CreateChannel();
            var failed = false;
            yield return Arbiter.FromAsyncCallback(callback => serviceChannel.BeginGetPosition(request, callback, null),
                asyncCallback => serviceChannel.EndGetPosition(asyncCallback),
                partialResult => resultPort.Post(partialResult),
                failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            CcrHelpers.HandleCommunicationState(serviceChannel, failed);
        }

        /// <summary>
        /// Starts GetPositionEventInterval; as with every operation here, the request is forwarded
        /// exactly as given.
        /// </summary>
        public PortSet<GetPositionEventIntervalResponse, Exception> GetPositionEventIntervalCcr(GetPositionEventIntervalRequest request)
        {
            var resultPort = new PortSet<GetPositionEventIntervalResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, GetPositionEventIntervalCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        /// After the asynchronous call completes, the channel and the outcome go to
        /// HandleCommunicationState.
        /// </summary>
        private IEnumerator<ITask> GetPositionEventIntervalCcrInternal(GetPositionEventIntervalRequest request, PortSet<GetPositionEventIntervalResponse, Exception> resultPort)
        {
            var serviceChannel = PositioningControlPortTypeChannelFactory.CreateChannel();
            var failed = false;
            yield return Arbiter.FromAsyncCallback(callback => serviceChannel.BeginGetPositionEventInterval(request, callback, null),
                asyncCallback => serviceChannel.EndGetPositionEventInterval(asyncCallback),
                partialResult => resultPort.Post(partialResult),
                failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            CcrHelpers.HandleCommunicationState(serviceChannel, failed);
        }

        /// <summary>
        /// Returns a port that gets either a GetPositionLimitsResponse or an Exception for this
        /// call.
        /// </summary>
        public PortSet<GetPositionLimitsResponse, Exception> GetPositionLimitsCcr(GetPositionLimitsRequest request)
        {
            var resultPort = new PortSet<GetPositionLimitsResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, GetPositionLimitsCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        /// Attempt body for GetPositionLimits, built like EnableSpeedProfileCcrInternal.
        /// </summary>
        private IEnumerator<ITask> GetPositionLimitsCcrInternal(GetPositionLimitsRequest request, PortSet<GetPositionLimitsResponse, Exception> resultPort)
        {
            var serviceChannel = PositioningControlPortTypeChannelFactory.CreateChannel();
            var failed = false;
            yield return Arbiter.FromAsyncCallback(callback => serviceChannel.BeginGetPositionLimits(request, callback, null),
                asyncCallback => serviceChannel.EndGetPositionLimits(asyncCallback),
                partialResult => resultPort.Post(partialResult),
                failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            CcrHelpers.HandleCommunicationState(serviceChannel, failed);
        }

        /// <summary>
        /// GetVelocity is scheduled through SafeIterativeTask and InvokeWithRetry like every other
        /// public method.
        /// </summary>
        public PortSet<GetVelocityResponse, Exception> GetVelocityCcr(GetVelocityRequest request)
        {
            var resultPort = new PortSet<GetVelocityResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, GetVelocityCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        /// The yield below keeps the dispatcher thread free while the GetVelocity request is
        /// outstanding.
        /// </summary>
        private IEnumerator<ITask> GetVelocityCcrInternal(GetVelocityRequest request, PortSet<GetVelocityResponse, Exception> resultPort)
        {
            var serviceChannel = PositioningControlPortTypeChannelFactory.CreateChannel();
            var failed = false;
            yield return Arbiter.FromAsyncCallback(callback => serviceChannel.BeginGetVelocity(request, callback, null),
                asyncCallback => serviceChannel.EndGetVelocity(asyncCallback),
                partialResult => resultPort.Post(partialResult),
                failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            CcrHelpers.HandleCommunicationState(serviceChannel, failed);
        }

        /// <summary>
        /// Starts GetVelocityLimits and returns its port at once.
        /// </summary>
        public PortSet<GetVelocityLimitsResponse, Exception> GetVelocityLimitsCcr(GetVelocityLimitsRequest request)
        {
            var resultPort = new PortSet<GetVelocityLimitsResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, GetVelocityLimitsCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        /// Per-attempt channel and failed flag, read after the asynchronous step completes.
        /// </summary>
        private IEnumerator<ITask> GetVelocityLimitsCcrInternal(GetVelocityLimitsRequest request, PortSet<GetVelocityLimitsResponse, Exception> resultPort)
        {
            var serviceChannel = PositioningControlPortTypeChannelFactory.CreateChannel();
            var failed = false;
            yield return Arbiter.FromAsyncCallback(callback => serviceChannel.BeginGetVelocityLimits(request, callback, null),
                asyncCallback => serviceChannel.EndGetVelocityLimits(asyncCallback),
                partialResult => resultPort.Post(partialResult),
                failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            CcrHelpers.HandleCommunicationState(serviceChannel, failed);
        }

        /// <summary>
        /// GetVelocityURL follows the same pattern, and its response type carries whatever the
        /// service returns.
        /// </summary>
        public PortSet<GetVelocityURLResponse, Exception> GetVelocityURLCcr(GetVelocityURLRequest request)
        {
            var resultPort = new PortSet<GetVelocityURLResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, GetVelocityURLCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        /// Single attempt for GetVelocityURL; any exception is posted to the Exception branch
        /// before failed is set.
        /// </summary>
        private IEnumerator<ITask> GetVelocityURLCcrInternal(GetVelocityURLRequest request, PortSet<GetVelocityURLResponse, Exception> resultPort)
        {
            var serviceChannel = PositioningControlPortTypeChannelFactory.CreateChannel();
            var failed = false;
            yield return Arbiter.FromAsyncCallback(callback => serviceChannel.BeginGetVelocityURL(request, callback, null),
                asyncCallback => serviceChannel.EndGetVelocityURL(asyncCallback),
                partialResult => resultPort.Post(partialResult),
                failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            CcrHelpers.HandleCommunicationState(serviceChannel, failed);
        }

        /// <summary>
        /// Starts InitializePosition; the port completes when the service call ends, not when the
        /// scheduled task starts.
        /// </summary>
        public PortSet<InitializePositionResponse, Exception> InitializePositionCcr(InitializePositionRequest request)
        {
            var resultPort = new PortSet<InitializePositionResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, InitializePositionCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        /// Same structure; the channel is handed to HandleCommunicationState after completion.
        /// </summary>
        private IEnumerator<ITask> InitializePositionCcrInternal(InitializePositionRequest request, PortSet<InitializePositionResponse, Exception> resultPort)
        {
            var serviceChannel = PositioningControlPortTypeChannelFactory.CreateChannel();
            var failed = false;
            yield return Arbiter.FromAsyncCallback(callback => serviceChannel.BeginInitializePosition(request, callback, null),
                asyncCallback => serviceChannel.EndInitializePosition(asyncCallback),
                partialResult => resultPort.Post(partialResult),
                failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            CcrHelpers.HandleCommunicationState(serviceChannel, failed);
        }

        /// <summary>
        /// Schedules SetAzimuthZero and returns its port. The request is sent only from the
        /// scheduled task.
        /// </summary>
        public PortSet<SetAzimuthZeroResponse, Exception> SetAzimuthZeroCcr(SetAzimuthZeroRequest request)
        {
            var resultPort = new PortSet<SetAzimuthZeroResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, SetAzimuthZeroCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        /// One SetAzimuthZero attempt, on a new channel from the shared factory.
        /// </summary>
        private IEnumerator<ITask> SetAzimuthZeroCcrInternal(SetAzimuthZeroRequest request, PortSet<SetAzimuthZeroResponse, Exception> resultPort)
        {
            var serviceChannel = PositioningControlPortTypeChannelFactory.CreateChannel();
            var failed = false;
            yield return Arbiter.FromAsyncCallback(callback => serviceChannel.BeginSetAzimuthZero(request, callback, null),
                asyncCallback => serviceChannel.EndSetAzimuthZero(asyncCallback),
                partialResult => resultPort.Post(partialResult),
                failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            CcrHelpers.HandleCommunicationState(serviceChannel, failed);
        }

        /// <summary>
        /// Starts SetPosition through the same activation path; the caller learns of success only
        /// from a SetPositionResponse on the port.
        /// </summary>
        public PortSet<SetPositionResponse, Exception> SetPositionCcr(SetPositionRequest request)
        {
            var resultPort = new PortSet<SetPositionResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, SetPositionCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        /// Attempt body for SetPosition; exceptions are posted to the port, not thrown to the
        /// caller.
        /// </summary>
        private IEnumerator<ITask> SetPositionCcrInternal(SetPositionRequest request, PortSet<SetPositionResponse, Exception> resultPort)
        {
            var serviceChannel = PositioningControlPortTypeChannelFactory.CreateChannel();
            var failed = false;
            yield return Arbiter.FromAsyncCallback(callback => serviceChannel.BeginSetPosition(request, callback, null),
                asyncCallback => serviceChannel.EndSetPosition(asyncCallback),
                partialResult => resultPort.Post(partialResult),
                failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            CcrHelpers.HandleCommunicationState(serviceChannel, failed);
        }

        /// <summary>
        /// SetPositionEventInterval uses the shared pattern and returns its port immediately.
        /// </summary>
        public PortSet<SetPositionEventIntervalResponse, Exception> SetPositionEventIntervalCcr(SetPositionEventIntervalRequest request)
        {
            var resultPort = new PortSet<SetPositionEventIntervalResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, SetPositionEventIntervalCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        /// Per-attempt channel and failure flag, as in the other iterators.
        /// </summary>
        private IEnumerator<ITask> SetPositionEventIntervalCcrInternal(SetPositionEventIntervalRequest request, PortSet<SetPositionEventIntervalResponse, Exception> resultPort)
        {
            var serviceChannel = PositioningControlPortTypeChannelFactory.CreateChannel();
            var failed = false;
            yield return Arbiter.FromAsyncCallback(callback => serviceChannel.BeginSetPositionEventInterval(request, callback, null),
                asyncCallback => serviceChannel.EndSetPositionEventInterval(asyncCallback),
                partialResult => resultPort.Post(partialResult),
                failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            CcrHelpers.HandleCommunicationState(serviceChannel, failed);
        }

        /// <summary>
        /// Starts SetVelocity on DispatcherQueue and returns its result port.
        /// </summary>
        public PortSet<SetVelocityResponse, Exception> SetVelocityCcr(SetVelocityRequest request)
        {
            var resultPort = new PortSet<SetVelocityResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, SetVelocityCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        /// One SetVelocity attempt; the outcome is posted before HandleCommunicationState runs.
        /// </summary>
        private IEnumerator<ITask> SetVelocityCcrInternal(SetVelocityRequest request, PortSet<SetVelocityResponse, Exception> resultPort)
        {
            var serviceChannel = PositioningControlPortTypeChannelFactory.CreateChannel();
            var failed = false;
            yield return Arbiter.FromAsyncCallback(callback => serviceChannel.BeginSetVelocity(request, callback, null),
                asyncCallback => serviceChannel.EndSetVelocity(asyncCallback),
                partialResult => resultPort.Post(partialResult),
                failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            CcrHelpers.HandleCommunicationState(serviceChannel, failed);
        }

        /// <summary>
        /// Starts ViewObject, the last operation, with the same port, task and InvokeWithRetry
        /// steps as the rest.
        /// </summary>
        public PortSet<ViewObjectResponse, Exception> ViewObjectCcr(ViewObjectRequest request)
        {
            var resultPort = new PortSet<ViewObjectResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, ViewObjectCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        /// Attempt body for ViewObject: new channel, asynchronous Begin/End, post the result or
        /// exception, then report on the channel.
        /// </summary>
        private IEnumerator<ITask> ViewObjectCcrInternal(ViewObjectRequest request, PortSet<ViewObjectResponse, Exception> resultPort)
        {
            var serviceChannel = PositioningControlPortTypeChannelFactory.CreateChannel();
            var failed = false;
            yield return Arbiter.FromAsyncCallback(callback => serviceChannel.BeginViewObject(request, callback, null),
                asyncCallback => serviceChannel.EndViewObject(asyncCallback),
                partialResult => resultPort.Post(partialResult),
                failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            // Runs once the ViewObject call has completed, with failed true only if the exception
            // lambda ran.
            CcrHelpers.HandleCommunicationState(serviceChannel, failed);
        }
    }
}
