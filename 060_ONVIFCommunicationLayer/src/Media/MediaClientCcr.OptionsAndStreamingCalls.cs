/*
 * Exposes fifteen media-service calls of MediaClientCcr as Concurrency and Coordination Runtime
 * operations that return a result port instead of blocking. Each public method ending in Ccr wraps
 * its message in the matching Request type and creates a fresh PortSet that carries either the
 * answer or an Exception. It then activates a SafeIterativeTask on the class's DispatcherQueue,
 * which hands the wrapped request, the port and the paired private CcrInternal iterator to
 * CcrHelpers.InvokeWithRetry. Each iterator yields an interleave whose exclusive group holds a
 * task from CcrHelpers.CreateFuncTask, built around the class's synchronous method of the same
 * name, and a receiver from CcrHelpers.GetPortSetReceiver on that same port. Apart from
 * DispatcherQueue and those synchronous methods, no state is shared, and each call gets its own
 * port.
 */
using Microsoft.Ccr.Core;
using OnvifServicesLatest.Media;
using System;
using System.Collections.Generic;
using UnitDriverBase;

namespace ONVIFCommunicationLayer.Media
{
    public partial class MediaClientCcr : IDisposable
    {

        /// <summary>
        /// Starts the request without waiting for it. The returned port later holds either the
        /// response or an Exception, so the caller must attach a receiver for both types, for
        /// example a Choice, to learn the outcome.
        /// </summary>
        public PortSet<GetAudioSourceConfigurationOptionsResponse, Exception> GetAudioSourceConfigurationOptionsCcr(GetAudioSourceConfigurationOptions request)
        {
            // A new port per call keeps the results of concurrent calls apart. The same instance
            // goes to the background work and back to the caller, and that is the only path by
            // which the answer reaches the caller.
            PortSet<GetAudioSourceConfigurationOptionsResponse, Exception> resultPort = new PortSet<GetAudioSourceConfigurationOptionsResponse, Exception>();
            // Arbiter.Activate queues the task on DispatcherQueue, so the method returns the port
            // at once. The message is wrapped here because the internal iterator and the
            // synchronous method take the Request wrapper rather than the bare message.
            Arbiter.Activate(this.DispatcherQueue, new ITask[] { new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(new GetAudioSourceConfigurationOptionsRequest(request), resultPort, GetAudioSourceConfigurationOptionsCcrInternal, DispatcherQueue)) });
            return resultPort;
        }

        /// <summary>
        /// InvokeWithRetry runs this iterator as its routine for the wrapped request. It must post
        /// to the port it is given, because that is the instance the caller holds.
        /// </summary>
        private IEnumerator<ITask> GetAudioSourceConfigurationOptionsCcrInternal(GetAudioSourceConfigurationOptionsRequest request, PortSet<GetAudioSourceConfigurationOptionsResponse, Exception> resultPort)
        {
            // The teardown and concurrent groups are empty, so all the work sits in the exclusive
            // group. CCR never runs two exclusive handlers at the same time, so the task that
            // calls the synchronous method and the receiver on resultPort do not overlap.
            yield return this.Interleave
            (
                new TeardownReceiverGroup
                (
                ),
                new ExclusiveReceiverGroup
                (
                    CcrHelpers.CreateFuncTask<GetAudioSourceConfigurationOptionsRequest, GetAudioSourceConfigurationOptionsResponse>(GetAudioSourceConfigurationOptions, request, resultPort),
                    CcrHelpers.GetPortSetReceiver(resultPort)
                ),
                new ConcurrentReceiverGroup
                (
                )
            );
        }

        /// <summary>
        /// Works the same way as the audio-source call but targets the encoder options. The caller
        /// still receives on the port for the response or an Exception.
        /// </summary>
        public PortSet<GetAudioEncoderConfigurationOptionsResponse, Exception> GetAudioEncoderConfigurationOptionsCcr(GetAudioEncoderConfigurationOptions request)
        {
            PortSet<GetAudioEncoderConfigurationOptionsResponse, Exception> resultPort = new PortSet<GetAudioEncoderConfigurationOptionsResponse, Exception>();
            // The encoder-options message is wrapped before scheduling. Once this runs, the method
            // returns before any work on DispatcherQueue has finished.
            Arbiter.Activate(this.DispatcherQueue, new ITask[] { new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(new GetAudioEncoderConfigurationOptionsRequest(request), resultPort, GetAudioEncoderConfigurationOptionsCcrInternal, DispatcherQueue)) });
            return resultPort;
        }

        /// <summary>
        /// Routine for InvokeWithRetry. It posts the result of the synchronous
        /// GetAudioEncoderConfigurationOptions, or its failure, into resultPort.
        /// </summary>
        private IEnumerator<ITask> GetAudioEncoderConfigurationOptionsCcrInternal(GetAudioEncoderConfigurationOptionsRequest request, PortSet<GetAudioEncoderConfigurationOptionsResponse, Exception> resultPort)
        {
            // The receiver on resultPort shares the exclusive group with the call task, so the two
            // never run concurrently within this interleave.
            yield return this.Interleave
            (
                new TeardownReceiverGroup
                (
                ),
                new ExclusiveReceiverGroup
                (
                    CcrHelpers.CreateFuncTask<GetAudioEncoderConfigurationOptionsRequest, GetAudioEncoderConfigurationOptionsResponse>(GetAudioEncoderConfigurationOptions, request, resultPort),
                    CcrHelpers.GetPortSetReceiver(resultPort)
                ),
                new ConcurrentReceiverGroup
                (
                )
            );
        }

        /// <summary>
        /// Asynchronous form of the metadata-options request. The port holds either
        /// GetMetadataConfigurationOptionsResponse or an Exception.
        /// </summary>
        public PortSet<GetMetadataConfigurationOptionsResponse, Exception> GetMetadataConfigurationOptionsCcr(GetMetadataConfigurationOptions request)
        {
            PortSet<GetMetadataConfigurationOptionsResponse, Exception> resultPort = new PortSet<GetMetadataConfigurationOptionsResponse, Exception>();
            Arbiter.Activate(this.DispatcherQueue, new ITask[] { new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(new GetMetadataConfigurationOptionsRequest(request), resultPort, GetMetadataConfigurationOptionsCcrInternal, DispatcherQueue)) });
            return resultPort;
        }

        /// <summary>
        /// The port passed in is the one the public method returned, so a result posted here
        /// reaches the caller without copying.
        /// </summary>
        private IEnumerator<ITask> GetMetadataConfigurationOptionsCcrInternal(GetMetadataConfigurationOptionsRequest request, PortSet<GetMetadataConfigurationOptionsResponse, Exception> resultPort)
        {
            yield return this.Interleave
            (
                new TeardownReceiverGroup
                (
                ),
                new ExclusiveReceiverGroup
                (
                    CcrHelpers.CreateFuncTask<GetMetadataConfigurationOptionsRequest, GetMetadataConfigurationOptionsResponse>(GetMetadataConfigurationOptions, request, resultPort),
                    CcrHelpers.GetPortSetReceiver(resultPort)
                ),
                new ConcurrentReceiverGroup
                (
                )
            );
        }

        /// <summary>
        /// Audio-output options follow the same schedule-then-return pattern. The caller must not
        /// read the result until the port delivers it.
        /// </summary>
        public PortSet<GetAudioOutputConfigurationOptionsResponse, Exception> GetAudioOutputConfigurationOptionsCcr(GetAudioOutputConfigurationOptions request)
        {
            PortSet<GetAudioOutputConfigurationOptionsResponse, Exception> resultPort = new PortSet<GetAudioOutputConfigurationOptionsResponse, Exception>();
            Arbiter.Activate(this.DispatcherQueue, new ITask[] { new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(new GetAudioOutputConfigurationOptionsRequest(request), resultPort, GetAudioOutputConfigurationOptionsCcrInternal, DispatcherQueue)) });
            return resultPort;
        }

        /// <summary>
        /// Pairs the synchronous GetAudioOutputConfigurationOptions with the caller's port inside
        /// an interleave.
        /// </summary>
        private IEnumerator<ITask> GetAudioOutputConfigurationOptionsCcrInternal(GetAudioOutputConfigurationOptionsRequest request, PortSet<GetAudioOutputConfigurationOptionsResponse, Exception> resultPort)
        {
            yield return this.Interleave
            (
                new TeardownReceiverGroup
                (
                ),
                new ExclusiveReceiverGroup
                (
                    CcrHelpers.CreateFuncTask<GetAudioOutputConfigurationOptionsRequest, GetAudioOutputConfigurationOptionsResponse>(GetAudioOutputConfigurationOptions, request, resultPort),
                    CcrHelpers.GetPortSetReceiver(resultPort)
                ),
                new ConcurrentReceiverGroup
                (
                )
            );
        }

        /// <summary>
        /// Audio-decoder options request. Failures arrive as an Exception on the port rather than
        /// being thrown to the caller.
        /// </summary>
        public PortSet<GetAudioDecoderConfigurationOptionsResponse, Exception> GetAudioDecoderConfigurationOptionsCcr(GetAudioDecoderConfigurationOptions request)
        {
            PortSet<GetAudioDecoderConfigurationOptionsResponse, Exception> resultPort = new PortSet<GetAudioDecoderConfigurationOptionsResponse, Exception>();
            Arbiter.Activate(this.DispatcherQueue, new ITask[] { new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(new GetAudioDecoderConfigurationOptionsRequest(request), resultPort, GetAudioDecoderConfigurationOptionsCcrInternal, DispatcherQueue)) });
            return resultPort;
        }

        /// <summary>
        /// Routine for InvokeWithRetry that wraps the synchronous
        /// GetAudioDecoderConfigurationOptions.
        /// </summary>
        private IEnumerator<ITask> GetAudioDecoderConfigurationOptionsCcrInternal(GetAudioDecoderConfigurationOptionsRequest request, PortSet<GetAudioDecoderConfigurationOptionsResponse, Exception> resultPort)
        {
            yield return this.Interleave
            (
                new TeardownReceiverGroup
                (
                ),
                new ExclusiveReceiverGroup
                (
                    CcrHelpers.CreateFuncTask<GetAudioDecoderConfigurationOptionsRequest, GetAudioDecoderConfigurationOptionsResponse>(GetAudioDecoderConfigurationOptions, request, resultPort),
                    CcrHelpers.GetPortSetReceiver(resultPort)
                ),
                new ConcurrentReceiverGroup
                (
                )
            );
        }

        /// <summary>
        /// Asks for the guaranteed number of video encoder instances. The answer comes back only
        /// through the port, as the response object or an Exception.
        /// </summary>
        public PortSet<GetGuaranteedNumberOfVideoEncoderInstancesResponse, Exception> GetGuaranteedNumberOfVideoEncoderInstancesCcr(GetGuaranteedNumberOfVideoEncoderInstances request)
        {
            PortSet<GetGuaranteedNumberOfVideoEncoderInstancesResponse, Exception> resultPort = new PortSet<GetGuaranteedNumberOfVideoEncoderInstancesResponse, Exception>();
            Arbiter.Activate(this.DispatcherQueue, new ITask[] { new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(new GetGuaranteedNumberOfVideoEncoderInstancesRequest(request), resultPort, GetGuaranteedNumberOfVideoEncoderInstancesCcrInternal, DispatcherQueue)) });
            return resultPort;
        }

        /// <summary>
        /// CreateFuncTask is given the synchronous method, the wrapped request and this port, and
        /// the receiver watches the same port.
        /// </summary>
        private IEnumerator<ITask> GetGuaranteedNumberOfVideoEncoderInstancesCcrInternal(GetGuaranteedNumberOfVideoEncoderInstancesRequest request, PortSet<GetGuaranteedNumberOfVideoEncoderInstancesResponse, Exception> resultPort)
        {
            yield return this.Interleave
            (
                new TeardownReceiverGroup
                (
                ),
                new ExclusiveReceiverGroup
                (
                    CcrHelpers.CreateFuncTask<GetGuaranteedNumberOfVideoEncoderInstancesRequest, GetGuaranteedNumberOfVideoEncoderInstancesResponse>(GetGuaranteedNumberOfVideoEncoderInstances, request, resultPort),
                    CcrHelpers.GetPortSetReceiver(resultPort)
                ),
                new ConcurrentReceiverGroup
                (
                )
            );
        }

        /// <summary>
        /// Stream-URI request. Each call creates its own port, so two callers asking at once
        /// receive separate answers.
        /// </summary>
        public PortSet<GetStreamUriResponse, Exception> GetStreamUriCcr(GetStreamUri request)
        {
            PortSet<GetStreamUriResponse, Exception> resultPort = new PortSet<GetStreamUriResponse, Exception>();
            Arbiter.Activate(this.DispatcherQueue, new ITask[] { new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(new GetStreamUriRequest(request), resultPort, GetStreamUriCcrInternal, DispatcherQueue)) });
            return resultPort;
        }

        /// <summary>
        /// Wraps the synchronous GetStreamUri in the same exclusive-group interleave used by every
        /// call here.
        /// </summary>
        private IEnumerator<ITask> GetStreamUriCcrInternal(GetStreamUriRequest request, PortSet<GetStreamUriResponse, Exception> resultPort)
        {
            yield return this.Interleave
            (
                new TeardownReceiverGroup
                (
                ),
                new ExclusiveReceiverGroup
                (
                    CcrHelpers.CreateFuncTask<GetStreamUriRequest, GetStreamUriResponse>(GetStreamUri, request, resultPort),
                    CcrHelpers.GetPortSetReceiver(resultPort)
                ),
                new ConcurrentReceiverGroup
                (
                )
            );
        }

        /// <summary>
        /// Queues a start-multicast request and returns immediately. Nothing in this code orders it
        /// against a later StopMulticastStreamingCcr, so a caller that needs start before stop must
        /// wait for this port first.
        /// </summary>
        public PortSet<StartMulticastStreamingResponse, Exception> StartMulticastStreamingCcr(StartMulticastStreaming request)
        {
            PortSet<StartMulticastStreamingResponse, Exception> resultPort = new PortSet<StartMulticastStreamingResponse, Exception>();
            Arbiter.Activate(this.DispatcherQueue, new ITask[] { new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(new StartMulticastStreamingRequest(request), resultPort, StartMulticastStreamingCcrInternal, DispatcherQueue)) });
            return resultPort;
        }

        /// <summary>
        /// Routine that runs the synchronous StartMulticastStreaming and reports through
        /// resultPort.
        /// </summary>
        private IEnumerator<ITask> StartMulticastStreamingCcrInternal(StartMulticastStreamingRequest request, PortSet<StartMulticastStreamingResponse, Exception> resultPort)
        {
            yield return this.Interleave
            (
                new TeardownReceiverGroup
                (
                ),
                new ExclusiveReceiverGroup
                (
                    CcrHelpers.CreateFuncTask<StartMulticastStreamingRequest, StartMulticastStreamingResponse>(StartMulticastStreaming, request, resultPort),
                    CcrHelpers.GetPortSetReceiver(resultPort)
                ),
                new ConcurrentReceiverGroup
                (
                )
            );
        }

        /// <summary>
        /// Stop counterpart of the multicast pair. It is scheduled independently, with the same
        /// response-or-Exception port contract.
        /// </summary>
        public PortSet<StopMulticastStreamingResponse, Exception> StopMulticastStreamingCcr(StopMulticastStreaming request)
        {
            PortSet<StopMulticastStreamingResponse, Exception> resultPort = new PortSet<StopMulticastStreamingResponse, Exception>();
            Arbiter.Activate(this.DispatcherQueue, new ITask[] { new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(new StopMulticastStreamingRequest(request), resultPort, StopMulticastStreamingCcrInternal, DispatcherQueue)) });
            return resultPort;
        }

        /// <summary>
        /// Runs the synchronous StopMulticastStreaming under the exclusive group, alongside the
        /// receiver on its port.
        /// </summary>
        private IEnumerator<ITask> StopMulticastStreamingCcrInternal(StopMulticastStreamingRequest request, PortSet<StopMulticastStreamingResponse, Exception> resultPort)
        {
            yield return this.Interleave
            (
                new TeardownReceiverGroup
                (
                ),
                new ExclusiveReceiverGroup
                (
                    CcrHelpers.CreateFuncTask<StopMulticastStreamingRequest, StopMulticastStreamingResponse>(StopMulticastStreaming, request, resultPort),
                    CcrHelpers.GetPortSetReceiver(resultPort)
                ),
                new ConcurrentReceiverGroup
                (
                )
            );
        }

        /// <summary>
        /// Sends a synchronization-point request. The call returns before the request completes,
        /// and the outcome is known only when the port delivers.
        /// </summary>
        public PortSet<SetSynchronizationPointResponse, Exception> SetSynchronizationPointCcr(SetSynchronizationPoint request)
        {
            PortSet<SetSynchronizationPointResponse, Exception> resultPort = new PortSet<SetSynchronizationPointResponse, Exception>();
            Arbiter.Activate(this.DispatcherQueue, new ITask[] { new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(new SetSynchronizationPointRequest(request), resultPort, SetSynchronizationPointCcrInternal, DispatcherQueue)) });
            return resultPort;
        }

        /// <summary>
        /// Routine for InvokeWithRetry that wraps the synchronous SetSynchronizationPoint.
        /// </summary>
        private IEnumerator<ITask> SetSynchronizationPointCcrInternal(SetSynchronizationPointRequest request, PortSet<SetSynchronizationPointResponse, Exception> resultPort)
        {
            yield return this.Interleave
            (
                new TeardownReceiverGroup
                (
                ),
                new ExclusiveReceiverGroup
                (
                    CcrHelpers.CreateFuncTask<SetSynchronizationPointRequest, SetSynchronizationPointResponse>(SetSynchronizationPoint, request, resultPort),
                    CcrHelpers.GetPortSetReceiver(resultPort)
                ),
                new ConcurrentReceiverGroup
                (
                )
            );
        }

        /// <summary>
        /// Snapshot-URI request, following the same pattern as GetStreamUriCcr with its own
        /// response type on the port.
        /// </summary>
        public PortSet<GetSnapshotUriResponse, Exception> GetSnapshotUriCcr(GetSnapshotUri request)
        {
            PortSet<GetSnapshotUriResponse, Exception> resultPort = new PortSet<GetSnapshotUriResponse, Exception>();
            Arbiter.Activate(this.DispatcherQueue, new ITask[] { new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(new GetSnapshotUriRequest(request), resultPort, GetSnapshotUriCcrInternal, DispatcherQueue)) });
            return resultPort;
        }

        /// <summary>
        /// Pairs the synchronous GetSnapshotUri with the caller's port.
        /// </summary>
        private IEnumerator<ITask> GetSnapshotUriCcrInternal(GetSnapshotUriRequest request, PortSet<GetSnapshotUriResponse, Exception> resultPort)
        {
            yield return this.Interleave
            (
                new TeardownReceiverGroup
                (
                ),
                new ExclusiveReceiverGroup
                (
                    CcrHelpers.CreateFuncTask<GetSnapshotUriRequest, GetSnapshotUriResponse>(GetSnapshotUri, request, resultPort),
                    CcrHelpers.GetPortSetReceiver(resultPort)
                ),
                new ConcurrentReceiverGroup
                (
                )
            );
        }

        /// <summary>
        /// Unlike most calls here, the port carries a bare VideoSourceMode array rather than a
        /// response object, so a receiver must be typed for VideoSourceMode[] and Exception.
        /// </summary>
        public PortSet<VideoSourceMode[], Exception> GetVideoSourceModesCcr(GetVideoSourceModes request)
        {
            PortSet<VideoSourceMode[], Exception> resultPort = new PortSet<VideoSourceMode[], Exception>();
            Arbiter.Activate(this.DispatcherQueue, new ITask[] { new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(new GetVideoSourceModesRequest(request), resultPort, GetVideoSourceModesCcrInternal, DispatcherQueue)) });
            return resultPort;
        }

        /// <summary>
        /// The generic arguments to CreateFuncTask name VideoSourceMode[] as the result, matching
        /// the synchronous GetVideoSourceModes and the port type. If one of these changes, the
        /// others must change with it.
        /// </summary>
        private IEnumerator<ITask> GetVideoSourceModesCcrInternal(GetVideoSourceModesRequest request, PortSet<VideoSourceMode[], Exception> resultPort)
        {
            yield return this.Interleave
            (
                new TeardownReceiverGroup
                (
                ),
                new ExclusiveReceiverGroup
                (
                    CcrHelpers.CreateFuncTask<GetVideoSourceModesRequest, VideoSourceMode[]>(GetVideoSourceModes, request, resultPort),
                    CcrHelpers.GetPortSetReceiver(resultPort)
                ),
                new ConcurrentReceiverGroup
                (
                )
            );
        }

        /// <summary>
        /// Requests a change of video source mode. Whether the change has taken effect is known
        /// only once the port delivers a response or an Exception.
        /// </summary>
        public PortSet<SetVideoSourceModeResponse, Exception> SetVideoSourceModeCcr(SetVideoSourceMode request)
        {
            PortSet<SetVideoSourceModeResponse, Exception> resultPort = new PortSet<SetVideoSourceModeResponse, Exception>();
            Arbiter.Activate(this.DispatcherQueue, new ITask[] { new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(new SetVideoSourceModeRequest(request), resultPort, SetVideoSourceModeCcrInternal, DispatcherQueue)) });
            return resultPort;
        }

        /// <summary>
        /// Runs the synchronous SetVideoSourceMode under the exclusive group with the receiver on
        /// the caller's port.
        /// </summary>
        private IEnumerator<ITask> SetVideoSourceModeCcrInternal(SetVideoSourceModeRequest request, PortSet<SetVideoSourceModeResponse, Exception> resultPort)
        {
            yield return this.Interleave
            (
                new TeardownReceiverGroup
                (
                ),
                new ExclusiveReceiverGroup
                (
                    CcrHelpers.CreateFuncTask<SetVideoSourceModeRequest, SetVideoSourceModeResponse>(SetVideoSourceMode, request, resultPort),
                    CcrHelpers.GetPortSetReceiver(resultPort)
                ),
                new ConcurrentReceiverGroup
                (
                )
            );
        }

        /// <summary>
        /// Like GetVideoSourceModesCcr, the port carries an array, here of the fully qualified
        /// OnvifServicesLatest.OSDConfiguration type, rather than a response object.
        /// </summary>
        public PortSet<OnvifServicesLatest.OSDConfiguration[], Exception> GetOSDsCcr(GetOSDs request)
        {
            PortSet<OnvifServicesLatest.OSDConfiguration[], Exception> resultPort = new PortSet<OnvifServicesLatest.OSDConfiguration[], Exception>();
            Arbiter.Activate(this.DispatcherQueue, new ITask[] { new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(new GetOSDsRequest(request), resultPort, GetOSDsCcrInternal, DispatcherQueue)) });
            return resultPort;
        }

        /// <summary>
        /// The result type given to CreateFuncTask must stay identical to the port's first type,
        /// OSDConfiguration[], or this call no longer compiles.
        /// </summary>
        private IEnumerator<ITask> GetOSDsCcrInternal(GetOSDsRequest request, PortSet<OnvifServicesLatest.OSDConfiguration[], Exception> resultPort)
        {
            yield return this.Interleave
            (
                new TeardownReceiverGroup
                (
                ),
                new ExclusiveReceiverGroup
                (
                    CcrHelpers.CreateFuncTask<GetOSDsRequest, OnvifServicesLatest.OSDConfiguration[]>(GetOSDs, request, resultPort),
                    CcrHelpers.GetPortSetReceiver(resultPort)
                ),
                new ConcurrentReceiverGroup
                (
                )
            );
        }

        /// <summary>
        /// Single-item OSD lookup. Unlike GetOSDsCcr, it returns a GetOSDResponse object on the
        /// port.
        /// </summary>
        public PortSet<GetOSDResponse, Exception> GetOSDCcr(GetOSD request)
        {
            PortSet<GetOSDResponse, Exception> resultPort = new PortSet<GetOSDResponse, Exception>();
            Arbiter.Activate(this.DispatcherQueue, new ITask[] { new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(new GetOSDRequest(request), resultPort, GetOSDCcrInternal, DispatcherQueue)) });
            return resultPort;
        }

        /// <summary>
        /// Routine for InvokeWithRetry that wraps the synchronous GetOSD and reports its result or
        /// failure through resultPort.
        /// </summary>
        private IEnumerator<ITask> GetOSDCcrInternal(GetOSDRequest request, PortSet<GetOSDResponse, Exception> resultPort)
        {
            yield return this.Interleave
            (
                new TeardownReceiverGroup
                (
                ),
                new ExclusiveReceiverGroup
                (
                    CcrHelpers.CreateFuncTask<GetOSDRequest, GetOSDResponse>(GetOSD, request, resultPort),
                    CcrHelpers.GetPortSetReceiver(resultPort)
                ),
                new ConcurrentReceiverGroup
                (
                )
            );
        }
    }
}
