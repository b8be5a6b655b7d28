/*
 * Adds four media operations to MediaClientCcr: starting and stopping multicast streaming, setting
 * a synchronization point and fetching a snapshot URI. Each is exposed in CCR style. Every public
 * method returns a PortSet that later carries either the typed response or an Exception. The work
 * runs as a SafeIterativeTask on the class's DispatcherQueue through CcrHelpers.InvokeWithRetry,
 * which is given the matching private iterator. All four iterators follow one pattern: they take a
 * MediaChannel from CreateChannel, start the Begin call via PopulateCcrTask, and forward the
 * single outcome to the result port. They then release the channel with CloseProxy.
 */
using System;
using System.Collections.Generic;
using Microsoft.Ccr.Core;
using ONVIFCommunicationLayer.ServiceWrappers;
using OnvifServicesVer11.OnvifServiceReferencesVer11;
using UnitDriverBase;

namespace ONVIFCommunicationLayer.OnvifServiceReferencesVer11
{  
    public partial class MediaClientCcr : IDisposable
    {
        public PortSet<StartMulticastStreamingResponse, System.Exception> StartMulticastStreamingCcr(OnvifServicesVer11.OnvifServiceReferencesVer11.StartMulticastStreamingRequest request)
        {
            // resultPort is the only channel back to the caller; the iterator below posts to it
            // exactly once per run, either the response or the failure.
            PortSet<StartMulticastStreamingResponse, System.Exception> resultPort = new PortSet<StartMulticastStreamingResponse, System.Exception>();
            // Arbiter.Activate only queues the task, so this method never blocks and never throws
            // for a failed call; errors arrive as an Exception on the returned port.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry<OnvifServicesVer11.OnvifServiceReferencesVer11.StartMulticastStreamingRequest, StartMulticastStreamingResponse>(request, resultPort,
                   StartMulticastStreamingCcrInternal, DispatcherQueue)));
            return resultPort;
        }
        private IEnumerator<ITask> StartMulticastStreamingCcrInternal(OnvifServicesVer11.OnvifServiceReferencesVer11.StartMulticastStreamingRequest request, PortSet<StartMulticastStreamingResponse, System.Exception> resultPort)
        {
            bool failed = false;
            // A channel is created per run of the iterator, so each run started by InvokeWithRetry
            // uses its own channel.
            OnvifServicesVer11.OnvifServiceReferencesVer11.MediaChannel serviceChannel = CreateChannel();
            try
            {
                PortSet<StartMulticastStreamingResponse, System.Exception> responsePort = serviceChannel.PopulateCcrTask<System.IAsyncResult, StartMulticastStreamingResponse>(
                    delegate(System.AsyncCallback callback) 
                    { 
                        // The Begin call is made through the Media interface view of the channel;
                        // PopulateCcrTask supplies the callback that completes responsePort.
                        return ((Media)(serviceChannel)).BeginStartMulticastStreaming(request, callback, null); 
                    },
                    delegate(System.Exception failureException) 
                    { 
                        resultPort.Post(failureException);
                        failed = true;
                    });
                // This branch is taken only when the failure handler ran before PopulateCcrTask
                // returned; the exception is already on resultPort, so waiting on responsePort
                // would add nothing.
                if (failed)
                {
                    yield break;
                }
                // The iterator suspends here until responsePort receives one message, then runs
                // the matching handler and falls through to finally.
                yield return Arbiter.Choice(responsePort, resultPort.Post,
                    delegate(System.Exception failureException) 
                    { 
                        resultPort.Post(failureException);
                        failed = true;
                    });
            }
            finally
            {
                // Closing in finally covers the normal end, the early yield break and disposal of
                // the iterator, so the channel is released after every call.
                CloseProxy((System.ServiceModel.Channels.IChannel)serviceChannel);
            }            
        }

        public PortSet<StopMulticastStreamingResponse, System.Exception> StopMulticastStreamingCcr(OnvifServicesVer11.OnvifServiceReferencesVer11.StopMulticastStreamingRequest request)
        {
            PortSet<StopMulticastStreamingResponse, System.Exception> resultPort = new PortSet<StopMulticastStreamingResponse, System.Exception>();
            // Like StartMulticastStreamingCcr, this returns at once and reports only through the
            // returned port.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry<OnvifServicesVer11.OnvifServiceReferencesVer11.StopMulticastStreamingRequest, StopMulticastStreamingResponse>(request, resultPort,
                   StopMulticastStreamingCcrInternal, DispatcherQueue)));
            return resultPort;
        }
        /// <summary>
        /// Mirrors StartMulticastStreamingCcrInternal but calls BeginStopMulticastStreaming.
        /// </summary>
        private IEnumerator<ITask> StopMulticastStreamingCcrInternal(OnvifServicesVer11.OnvifServiceReferencesVer11.StopMulticastStreamingRequest request, PortSet<StopMulticastStreamingResponse, System.Exception> resultPort)
        {
            bool failed = false;
            OnvifServicesVer11.OnvifServiceReferencesVer11.MediaChannel serviceChannel = CreateChannel();
            try
            {
                PortSet<StopMulticastStreamingResponse, System.Exception> responsePort = serviceChannel.PopulateCcrTask<System.IAsyncResult, StopMulticastStreamingResponse>(
                    delegate(System.AsyncCallback callback) 
                    { 
                        return ((Media)(serviceChannel)).BeginStopMulticastStreaming(request, callback, null); 
                    },
                    delegate(System.Exception failureException) 
                    { 
                        resultPort.Post(failureException);
                        failed = true;
                    });
                if (failed)
                {
                    yield break;
                }
                // One message is taken from responsePort; a response goes to resultPort as is and
                // an exception is re-posted there.
                yield return Arbiter.Choice(responsePort, resultPort.Post,
                    delegate(System.Exception failureException) 
                    { 
                        resultPort.Post(failureException);
                        failed = true;
                    });
            }
            finally
            {
                CloseProxy((System.ServiceModel.Channels.IChannel)serviceChannel);
            }            
        }

        public PortSet<SetSynchronizationPointResponse, System.Exception> SetSynchronizationPointCcr(OnvifServicesVer11.OnvifServiceReferencesVer11.SetSynchronizationPointRequest request)
        {
            PortSet<SetSynchronizationPointResponse, System.Exception> resultPort = new PortSet<SetSynchronizationPointResponse, System.Exception>();
            // The request object is captured by the lambda and passed to every run of the iterator
            // that InvokeWithRetry starts.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry<OnvifServicesVer11.OnvifServiceReferencesVer11.SetSynchronizationPointRequest, SetSynchronizationPointResponse>(request, resultPort,
                   SetSynchronizationPointCcrInternal, DispatcherQueue)));
            return resultPort;
        }
        /// <summary>
        /// Same create, begin, wait and close sequence as the multicast iterators, using
        /// BeginSetSynchronizationPoint.
        /// </summary>
        private IEnumerator<ITask> SetSynchronizationPointCcrInternal(OnvifServicesVer11.OnvifServiceReferencesVer11.SetSynchronizationPointRequest request, PortSet<SetSynchronizationPointResponse, System.Exception> resultPort)
        {
            bool failed = false;
            OnvifServicesVer11.OnvifServiceReferencesVer11.MediaChannel serviceChannel = CreateChannel();
            try
            {
                PortSet<SetSynchronizationPointResponse, System.Exception> responsePort = serviceChannel.PopulateCcrTask<System.IAsyncResult, SetSynchronizationPointResponse>(
                    delegate(System.AsyncCallback callback) 
                    { 
                        return ((Media)(serviceChannel)).BeginSetSynchronizationPoint(request, callback, null); 
                    },
                    delegate(System.Exception failureException) 
                    { 
                        resultPort.Post(failureException);
                        failed = true;
                    });
                if (failed)
                {
                    yield break;
                }
                yield return Arbiter.Choice(responsePort, resultPort.Post,
                    delegate(System.Exception failureException) 
                    { 
                        resultPort.Post(failureException);
                        failed = true;
                    });
            }
            finally
            {
                // The cast to IChannel is what CloseProxy takes; the channel is closed even when
                // the failure handler has already posted.
                CloseProxy((System.ServiceModel.Channels.IChannel)serviceChannel);
            }            
        }

        /// <summary>
        /// Returns a port on which the snapshot URI response or an Exception arrives once the
        /// queued task completes.
        /// </summary>
        public PortSet<GetSnapshotUriResponse, System.Exception> GetSnapshotUriCcr(OnvifServicesVer11.OnvifServiceReferencesVer11.GetSnapshotUriRequest request)
        {
            PortSet<GetSnapshotUriResponse, System.Exception> resultPort = new PortSet<GetSnapshotUriResponse, System.Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry<OnvifServicesVer11.OnvifServiceReferencesVer11.GetSnapshotUriRequest, GetSnapshotUriResponse>(request, resultPort,
                   GetSnapshotUriCcrInternal, DispatcherQueue)));
            return resultPort;
        }
        /// <summary>
        /// Follows the same pattern as the other iterators in this class, with BeginGetSnapshotUri
        /// as the operation.
        /// </summary>
        private IEnumerator<ITask> GetSnapshotUriCcrInternal(OnvifServicesVer11.OnvifServiceReferencesVer11.GetSnapshotUriRequest request, PortSet<GetSnapshotUriResponse, System.Exception> resultPort)
        {
            bool failed = false;
            OnvifServicesVer11.OnvifServiceReferencesVer11.MediaChannel serviceChannel = CreateChannel();
            try
            {
                PortSet<GetSnapshotUriResponse, System.Exception> responsePort = serviceChannel.PopulateCcrTask<System.IAsyncResult, GetSnapshotUriResponse>(
                    delegate(System.AsyncCallback callback) 
                    { 
                        return ((Media)(serviceChannel)).BeginGetSnapshotUri(request, callback, null); 
                    },
                    delegate(System.Exception failureException) 
                    { 
                        resultPort.Post(failureException);
                        failed = true;
                    });
                if (failed)
                {
                    yield break;
                }
                // Choice ends the wait on the first message, so exactly one of the response or the
                // exception reaches resultPort from this step.
                yield return Arbiter.Choice(responsePort, resultPort.Post,
                    delegate(System.Exception failureException) 
                    { 
                        resultPort.Post(failureException);
                        failed = true;
                    });
            }
            finally
            {
                CloseProxy((System.ServiceModel.Channels.IChannel)serviceChannel);
            }            
        }

    }
}
