/*
 * Wraps the device I/O service contract for the Concurrency and Coordination Runtime. Each public
 * ...Ccr method wraps the caller's request in its message-contract type, queues the work on the
 * shared DispatcherQueue and returns a PortSet at once. The queued work goes through
 * CcrHelpers.InvokeWithRetry, which is handed the matching private ...CcrInternal iterator. Each
 * iterator opens a channel from the single ChannelFactory built in the constructor, runs the
 * Begin/End pair asynchronously, and posts either the unwrapped reply or the exception to the
 * port. It then waits on that port before closing or aborting the channel, and only Dispose closes
 * the shared factory.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace ONVIFCommunicationLayer.DeviceIO
{
    using OnvifServicesLatest.DeviceIO;
    using Microsoft.Ccr.Core;
    using System.Collections.Generic;
    using UnitDriverBase;
    using OnvifServicesLatest;
    using OnvifServicesLatest.Device;
    using GetAudioSources = OnvifServicesLatest.Media.GetAudioSources;
    using GetAudioSourcesRequest = OnvifServicesLatest.Media.GetAudioSourcesRequest;
    using GetAudioOutputs = OnvifServicesLatest.Media.GetAudioOutputs;
    using GetAudioOutputsRequest = OnvifServicesLatest.Media.GetAudioOutputsRequest;
    using GetVideoSources = OnvifServicesLatest.Media.GetVideoSources;
    using GetVideoSourcesRequest = OnvifServicesLatest.Media.GetVideoSourcesRequest;

    /// <summary>
    /// Keeps no per-call state in fields. Everything a call needs lives in the iterator's locals,
    /// so each operation gets its own channel and result port rather than sharing one with other
    /// calls on the same instance.
    /// </summary>
    public class DeviceIOPortClientCcr : IDisposable
    {
        /// <summary>
        /// Set once Dispose(bool) has run, so a repeated Dispose does not close the factory a
        /// second time. Only Dispose reads it; the Ccr methods never consult it.
        /// </summary>
        private bool m_disposed;

        /// <summary>
        /// The factory has already been built from this value in the constructor, and nothing
        /// rebuilds it, so assigning a new value later does not change where or how calls are made.
        /// </summary>
        public OnvifConnectParams ConnectParams { get; set; }
        /// <summary>
        /// Like ConnectParams, this is only read while building the factory, so changing it after
        /// construction has no effect on the channels this class opens.
        /// </summary>
        public string ServiceAddress { get; set; }

        /// <summary>
        /// The outer SafeIterativeTask and every Begin/End adapter are activated on this queue, so
        /// the continuations of each call are scheduled through it rather than on the caller's
        /// thread.
        /// </summary>
        private DispatcherQueue DispatcherQueue { get; set; }
        /// <summary>
        /// A single factory shared by every operation. Each run of an internal iterator asks it for
        /// a fresh channel, and Dispose is the only place that closes it.
        /// </summary>
        private ChannelFactory<DeviceIOPortChannel> DeviceIOPortChannelFactory { get; set; }
        /// <summary>
        /// useWSAddressing defaults to false and is only forwarded to
        /// ClientBuilder.BuildChannelFactory, together with the connection parameters and the
        /// service address.
        /// </summary>
        public DeviceIOPortClientCcr(DispatcherQueue dispatcherQueue, OnvifConnectParams connectParams, string serviceAddress, bool useWSAddressing = false)
        {
            DispatcherQueue = dispatcherQueue;
            ConnectParams = connectParams;
            ServiceAddress = serviceAddress;

            // The factory is built eagerly, so any exception from building it surfaces from this
            // constructor rather than from the first operation.
            DeviceIOPortChannelFactory = ServiceWrappers.ClientBuilder.BuildChannelFactory<DeviceIOPortChannel>(ConnectParams, ServiceAddress, useWSAddressing);
        }

        public void Dispose()
        {
            // Passing true lets Dispose(bool) close the channel factory, a step the finalizer path
            // skips.
            Dispose(true);
            // After an explicit dispose the finalizer has nothing left to do, so the runtime is
            // told not to run it.
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // Skips all cleanup when Dispose has already run, so calling Dispose repeatedly closes
            // the factory at most once.
            if (!m_disposed)
            {
                // Only an explicit Dispose touches the factory. When the finalizer calls with
                // false, other managed objects may already have been finalized, so they are left
                // alone.
                if (disposing)
                {
                    if (DeviceIOPortChannelFactory != null)
                    {
                        // Closes the shared factory. Any later Ccr call would then ask a closed
                        // factory for a channel.
                        DeviceIOPortChannelFactory.Close();
                    }
                }
            }
            // This is set outside both checks, so the finalizer path also marks the instance as
            // disposed.
            m_disposed = true;
        }

        ~DeviceIOPortClientCcr()
        {
            // Finalizer path: passes false, so no managed object is closed and only the flag is
            // set.
            Dispose(false);
        }

        
        /// <summary>
        /// Copy of GetRelayOutputOptions using CCR
        /// </summary>
        public PortSet<RelayOutputOptions[], Exception> GetRelayOutputOptionsCcr(GetRelayOutputOptions request)
        {
            // The port is created before any work is queued and handed to both the retry helper
            // and the iterator. The caller receives either the RelayOutputOptions array or an
            // Exception on it.
            var resultPort = new PortSet<RelayOutputOptions[], Exception>();

            // SafeIterativeTask wraps the lambda that produces the retry iterator. Activating it
            // on the queue means this method does no network I/O before returning.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // Wraps the public GetRelayOutputOptions body in its message-contract request.
                // InvokeWithRetry then receives the same port that the internal iterator will post
                // its outcome to.
                return CcrHelpers.InvokeWithRetry<GetRelayOutputOptionsRequest, RelayOutputOptions[]>(new GetRelayOutputOptionsRequest(request), resultPort, GetRelayOutputOptionsCcrInternal, DispatcherQueue);
            }));

            // The port is returned before the queued call has run, so callers must attach a
            // receiver to it instead of expecting a value to be there already.
            return resultPort;
        }

        /// <summary>
        /// Performs one remote GetRelayOutputOptions call on a new channel and reports its outcome
        /// on resultPort. Yielding lets CCR resume the iterator once that outcome has been posted.
        /// </summary>
        private IEnumerator<ITask> GetRelayOutputOptionsCcrInternal(GetRelayOutputOptionsRequest request, PortSet<RelayOutputOptions[], Exception> resultPort)
        {

            DeviceIOPortChannel serviceChannel = null;
            // Each run of the iterator gets its own channel, so an aborted channel from one failed
            // call is never reused by another.
            serviceChannel = DeviceIOPortChannelFactory.CreateChannel();
            // Written by the failure handler and read after the wait, where it decides between
            // Abort and a graceful close.
            bool failed = false;

            // FromBeginEndMethods adapts the channel's asynchronous Begin/End pair into a CCR
            // task. The first lambda starts the call with CCR's callback and a null state, the End
            // method collects the reply, and then the success or failure handler runs.
            Arbiter.Activate(DispatcherQueue, Arbiter.FromBeginEndMethods(
                    (System.AsyncCallback callback) => serviceChannel.BeginGetRelayOutputOptions(request, callback, null),
                    serviceChannel.EndGetRelayOutputOptions,
                    result =>
                    {
                        // Unwraps the message-contract reply to its GetRelayOutputOptionsResponse1
                        // member, the options array. A null reply posts null on the array branch
                        // instead of throwing.
                        resultPort.Post(result?.GetRelayOutputOptionsResponse1);
                    },
                    failureException =>
                    {
                        // Exceptions from Begin or End are posted unchanged, so the caller sees
                        // the original exception rather than a wrapper.
                        resultPort.Post(failureException);
                        // Set after the post. The iterator reads it only after it resumes from the
                        // wait below.
                        failed = true;
                    }
            ));
            // Suspends the iterator until the port holds a value on either branch, so the channel
            // is not touched while the call is still outstanding.
            yield return (Choice)resultPort;
            // A channel whose call failed may be faulted, and closing a faulted WCF channel
            // throws, so the failure path aborts the channel instead.
            if (failed)
            {
                ((IChannel)serviceChannel).Abort();
                // Returning here skips SafeClose, which would otherwise run against a channel that
                // has already been aborted.
                yield break; // Shutdown execution
            }
            // Success path: the reply has been read, so the channel is closed now through the
            // helper rather than left open until the factory closes.
            CcrHelpers.SafeClose(serviceChannel);
        }

        
        /// <summary>
        /// Copy of GetAudioSources using CCR
        /// </summary>
        public PortSet<AudioSource[], Exception> GetAudioSourcesCcr(GetAudioSources request)
        {
            // The result branch carries AudioSource arrays. The request types come from the Media
            // namespace through the using aliases, yet the call still goes over the device I/O
            // channel.
            var resultPort = new PortSet<AudioSource[], Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // GetAudioSources is wrapped in the aliased Media GetAudioSourcesRequest, then
                // handed to InvokeWithRetry together with the port and GetAudioSourcesCcrInternal.
                return CcrHelpers.InvokeWithRetry<GetAudioSourcesRequest, AudioSource[]>(new GetAudioSourcesRequest(request), resultPort, GetAudioSourcesCcrInternal, DispatcherQueue);
            }));

            return resultPort;
        }

        /// <summary>
        /// Same shape as the relay-options iterator: open a channel, start the asynchronous call,
        /// wait on the port, then close the channel or abort it.
        /// </summary>
        private IEnumerator<ITask> GetAudioSourcesCcrInternal(GetAudioSourcesRequest request, PortSet<AudioSource[], Exception> resultPort)
        {

            DeviceIOPortChannel serviceChannel = null;
            // The channel is a DeviceIOPortChannel, so the Media-typed request is sent through
            // that contract's BeginGetAudioSources.
            serviceChannel = DeviceIOPortChannelFactory.CreateChannel();
            bool failed = false;

            Arbiter.Activate(DispatcherQueue, Arbiter.FromBeginEndMethods(
                    (System.AsyncCallback callback) => serviceChannel.BeginGetAudioSources(request, callback, null),
                    serviceChannel.EndGetAudioSources,
                    result =>
                    {
                        // GetAudioSourcesResponse1 holds the AudioSource array that is posted to
                        // callers. A null reply posts null.
                        resultPort.Post(result?.GetAudioSourcesResponse1);
                    },
                    failureException =>
                    {
                        resultPort.Post(failureException);
                        failed = true;
                    }
            ));
            // Waiting here keeps the channel open until BeginGetAudioSources has completed and its
            // outcome is on the port.
            yield return (Choice)resultPort;
            if (failed)
            {
                ((IChannel)serviceChannel).Abort();
                yield break; // Shutdown execution
            }
            // Reached only when the failure handler did not set the flag.
            CcrHelpers.SafeClose(serviceChannel);
        }

        
        /// <summary>
        /// Copy of GetAudioOutputs using CCR
        /// </summary>
        public PortSet<AudioOutput[], Exception> GetAudioOutputsCcr(GetAudioOutputs request)
        {
            // The result branch is an AudioOutput array. The request and its wrapper again come
            // from the Media namespace aliases.
            var resultPort = new PortSet<AudioOutput[], Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // The generic arguments tie the wrapped request type to the array type that
                // InvokeWithRetry and the iterator deliver on resultPort. Both must match the
                // iterator's parameters.
                return CcrHelpers.InvokeWithRetry<GetAudioOutputsRequest, AudioOutput[]>(new GetAudioOutputsRequest(request), resultPort, GetAudioOutputsCcrInternal, DispatcherQueue);
            }));

            return resultPort;
        }

        private IEnumerator<ITask> GetAudioOutputsCcrInternal(GetAudioOutputsRequest request, PortSet<AudioOutput[], Exception> resultPort)
        {

            DeviceIOPortChannel serviceChannel = null;
            // The channel is created on each run of the iterator, so if InvokeWithRetry runs it
            // again, that run starts from a fresh channel.
            serviceChannel = DeviceIOPortChannelFactory.CreateChannel();
            bool failed = false;

            Arbiter.Activate(DispatcherQueue, Arbiter.FromBeginEndMethods(
                    (System.AsyncCallback callback) => serviceChannel.BeginGetAudioOutputs(request, callback, null),
                    serviceChannel.EndGetAudioOutputs,
                    result =>
                    {
                        // Posts the AudioOutput array held in GetAudioOutputsResponse1, or null
                        // when the reply itself is null.
                        resultPort.Post(result?.GetAudioOutputsResponse1);
                    },
                    failureException =>
                    {
                        resultPort.Post(failureException);
                        // Marks the channel for Abort once the wait below returns.
                        failed = true;
                    }
            ));
            yield return (Choice)resultPort;
            // The iterator checks the flag rather than the port contents, because the flag is its
            // only record of which branch was posted.
            if (failed)
            {
                ((IChannel)serviceChannel).Abort();
                yield break; // Shutdown execution
            }
            CcrHelpers.SafeClose(serviceChannel);
        }

        
        /// <summary>
        /// Copy of GetVideoSources using CCR
        /// </summary>
        public PortSet<VideoSource[], Exception> GetVideoSourcesCcr(GetVideoSources request)
        {
            // The port carries VideoSource arrays. This is the third operation that sends a
            // Media-namespace request alias over the device I/O channel.
            var resultPort = new PortSet<VideoSource[], Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // The request is wrapped once, outside the iterator, so every run handed this
                // wrapper by InvokeWithRetry sends the same request object.
                return CcrHelpers.InvokeWithRetry<GetVideoSourcesRequest, VideoSource[]>(new GetVideoSourcesRequest(request), resultPort, GetVideoSourcesCcrInternal, DispatcherQueue);
            }));

            return resultPort;
        }

        private IEnumerator<ITask> GetVideoSourcesCcrInternal(GetVideoSourcesRequest request, PortSet<VideoSource[], Exception> resultPort)
        {

            DeviceIOPortChannel serviceChannel = null;
            serviceChannel = DeviceIOPortChannelFactory.CreateChannel();
            bool failed = false;

            Arbiter.Activate(DispatcherQueue, Arbiter.FromBeginEndMethods(
                    (System.AsyncCallback callback) => serviceChannel.BeginGetVideoSources(request, callback, null),
                    serviceChannel.EndGetVideoSources,
                    result =>
                    {
                        // GetVideoSourcesResponse1 holds the VideoSource array passed on to
                        // callers.
                        resultPort.Post(result?.GetVideoSourcesResponse1);
                    },
                    failureException =>
                    {
                        resultPort.Post(failureException);
                        failed = true;
                    }
            ));
            yield return (Choice)resultPort;
            // On failure the channel used by BeginGetVideoSources is aborted, not closed.
            if (failed)
            {
                ((IChannel)serviceChannel).Abort();
                yield break; // Shutdown execution
            }
            CcrHelpers.SafeClose(serviceChannel);
        }

        
        /// <summary>
        /// Copy of GetVideoOutputs using CCR
        /// </summary>
        public PortSet<VideoOutput[], Exception> GetVideoOutputsCcr(GetVideoOutputs request)
        {
            // GetVideoOutputs has no using alias, so it and its request wrapper resolve through
            // the namespace imports rather than the Media aliases used by the neighbouring audio
            // and video source methods.
            var resultPort = new PortSet<VideoOutput[], Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // The wrapped GetVideoOutputsRequest, the VideoOutput-array port and the iterator
                // are passed together, so the helper and the iterator report through the same
                // port.
                return CcrHelpers.InvokeWithRetry<GetVideoOutputsRequest, VideoOutput[]>(new GetVideoOutputsRequest(request), resultPort, GetVideoOutputsCcrInternal, DispatcherQueue);
            }));

            return resultPort;
        }

        private IEnumerator<ITask> GetVideoOutputsCcrInternal(GetVideoOutputsRequest request, PortSet<VideoOutput[], Exception> resultPort)
        {

            DeviceIOPortChannel serviceChannel = null;
            serviceChannel = DeviceIOPortChannelFactory.CreateChannel();
            bool failed = false;

            Arbiter.Activate(DispatcherQueue, Arbiter.FromBeginEndMethods(
                    (System.AsyncCallback callback) => serviceChannel.BeginGetVideoOutputs(request, callback, null),
                    serviceChannel.EndGetVideoOutputs,
                    result =>
                    {
                        // Unwraps GetVideoOutputsResponse1 to the VideoOutput array.
                        resultPort.Post(result?.GetVideoOutputsResponse1);
                    },
                    failureException =>
                    {
                        resultPort.Post(failureException);
                        failed = true;
                    }
            ));
            yield return (Choice)resultPort;
            // Chooses between tearing down the channel and closing it, using the flag set in the
            // failure handler.
            if (failed)
            {
                ((IChannel)serviceChannel).Abort();
                yield break; // Shutdown execution
            }
            CcrHelpers.SafeClose(serviceChannel);
        }

        
        /// <summary>
        /// Copy of GetVideoSourceConfiguration using CCR
        /// </summary>
        public PortSet<GetVideoSourceConfigurationResponse, Exception> GetVideoSourceConfigurationCcr(GetVideoSourceConfiguration request)
        {
            // From here on the result branch carries the whole response object rather than an
            // array, so callers read the configuration out of it themselves.
            var resultPort = new PortSet<GetVideoSourceConfigurationResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                return CcrHelpers.InvokeWithRetry<GetVideoSourceConfigurationRequest, GetVideoSourceConfigurationResponse>(new GetVideoSourceConfigurationRequest(request), resultPort, GetVideoSourceConfigurationCcrInternal, DispatcherQueue);
            }));

            return resultPort;
        }

        private IEnumerator<ITask> GetVideoSourceConfigurationCcrInternal(GetVideoSourceConfigurationRequest request, PortSet<GetVideoSourceConfigurationResponse, Exception> resultPort)
        {

            DeviceIOPortChannel serviceChannel = null;
            serviceChannel = DeviceIOPortChannelFactory.CreateChannel();
            bool failed = false;

            Arbiter.Activate(DispatcherQueue, Arbiter.FromBeginEndMethods(
                    (System.AsyncCallback callback) => serviceChannel.BeginGetVideoSourceConfiguration(request, callback, null),
                    serviceChannel.EndGetVideoSourceConfiguration,
                    result =>
                    {
                        // Unlike the list operations above, the inner response member has no 1
                        // suffix here. It is the object posted to callers.
                        resultPort.Post(result?.GetVideoSourceConfigurationResponse);
                    },
                    failureException =>
                    {
                        resultPort.Post(failureException);
                        failed = true;
                    }
            ));
            // The wait returns on either branch. Only the failed flag, not the port contents,
            // decides what happens to the channel.
            yield return (Choice)resultPort;
            if (failed)
            {
                ((IChannel)serviceChannel).Abort();
                yield break; // Shutdown execution
            }
            CcrHelpers.SafeClose(serviceChannel);
        }

        
        /// <summary>
        /// Copy of GetVideoOutputConfiguration using CCR
        /// </summary>
        public PortSet<GetVideoOutputConfigurationResponse, Exception> GetVideoOutputConfigurationCcr(GetVideoOutputConfiguration request)
        {
            // Returns a port typed to the full GetVideoOutputConfigurationResponse. An Exception
            // arrives on the other branch.
            var resultPort = new PortSet<GetVideoOutputConfigurationResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                return CcrHelpers.InvokeWithRetry<GetVideoOutputConfigurationRequest, GetVideoOutputConfigurationResponse>(new GetVideoOutputConfigurationRequest(request), resultPort, GetVideoOutputConfigurationCcrInternal, DispatcherQueue);
            }));

            return resultPort;
        }

        private IEnumerator<ITask> GetVideoOutputConfigurationCcrInternal(GetVideoOutputConfigurationRequest request, PortSet<GetVideoOutputConfigurationResponse, Exception> resultPort)
        {

            DeviceIOPortChannel serviceChannel = null;
            serviceChannel = DeviceIOPortChannelFactory.CreateChannel();
            bool failed = false;

            Arbiter.Activate(DispatcherQueue, Arbiter.FromBeginEndMethods(
                    (System.AsyncCallback callback) => serviceChannel.BeginGetVideoOutputConfiguration(request, callback, null),
                    serviceChannel.EndGetVideoOutputConfiguration,
                    result =>
                    {
                        // Posts the GetVideoOutputConfigurationResponse member of the reply, or
                        // null if the reply itself is null.
                        resultPort.Post(result?.GetVideoOutputConfigurationResponse);
                    },
                    failureException =>
                    {
                        resultPort.Post(failureException);
                        failed = true;
                    }
            ));
            yield return (Choice)resultPort;
            if (failed)
            {
                ((IChannel)serviceChannel).Abort();
                yield break; // Shutdown execution
            }
            // Success path: the channel opened for this single configuration read is closed after
            // its reply has been posted.
            CcrHelpers.SafeClose(serviceChannel);
        }

        
        /// <summary>
        /// Copy of GetAudioSourceConfiguration using CCR
        /// </summary>
        public PortSet<GetAudioSourceConfigurationResponse, Exception> GetAudioSourceConfigurationCcr(GetAudioSourceConfiguration request)
        {
            // The audio counterpart of the video source configuration read. It follows the same
            // queue, retry-helper and iterator path.
            var resultPort = new PortSet<GetAudioSourceConfigurationResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                return CcrHelpers.InvokeWithRetry<GetAudioSourceConfigurationRequest, GetAudioSourceConfigurationResponse>(new GetAudioSourceConfigurationRequest(request), resultPort, GetAudioSourceConfigurationCcrInternal, DispatcherQueue);
            }));

            return resultPort;
        }

        private IEnumerator<ITask> GetAudioSourceConfigurationCcrInternal(GetAudioSourceConfigurationRequest request, PortSet<GetAudioSourceConfigurationResponse, Exception> resultPort)
        {

            DeviceIOPortChannel serviceChannel = null;
            serviceChannel = DeviceIOPortChannelFactory.CreateChannel();
            bool failed = false;

            Arbiter.Activate(DispatcherQueue, Arbiter.FromBeginEndMethods(
                    (System.AsyncCallback callback) => serviceChannel.BeginGetAudioSourceConfiguration(request, callback, null),
                    serviceChannel.EndGetAudioSourceConfiguration,
                    result =>
                    {
                        // The GetAudioSourceConfigurationResponse member is what callers receive.
                        resultPort.Post(result?.GetAudioSourceConfigurationResponse);
                    },
                    failureException =>
                    {
                        resultPort.Post(failureException);
                        // Recorded so that the resumed iterator aborts this channel instead of
                        // closing it.
                        failed = true;
                    }
            ));
            yield return (Choice)resultPort;
            if (failed)
            {
                ((IChannel)serviceChannel).Abort();
                yield break; // Shutdown execution
            }
            CcrHelpers.SafeClose(serviceChannel);
        }

        
        /// <summary>
        /// Copy of GetAudioOutputConfiguration using CCR
        /// </summary>
        public PortSet<GetAudioOutputConfigurationResponse, Exception> GetAudioOutputConfigurationCcr(GetAudioOutputConfiguration request)
        {
            // Port for the audio output configuration reply. As with the other configuration
            // reads, the response object is delivered whole rather than unwrapped to an array.
            var resultPort = new PortSet<GetAudioOutputConfigurationResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                return CcrHelpers.InvokeWithRetry<GetAudioOutputConfigurationRequest, GetAudioOutputConfigurationResponse>(new GetAudioOutputConfigurationRequest(request), resultPort, GetAudioOutputConfigurationCcrInternal, DispatcherQueue);
            }));

            return resultPort;
        }

        private IEnumerator<ITask> GetAudioOutputConfigurationCcrInternal(GetAudioOutputConfigurationRequest request, PortSet<GetAudioOutputConfigurationResponse, Exception> resultPort)
        {

            DeviceIOPortChannel serviceChannel = null;
            serviceChannel = DeviceIOPortChannelFactory.CreateChannel();
            bool failed = false;

            Arbiter.Activate(DispatcherQueue, Arbiter.FromBeginEndMethods(
                    (System.AsyncCallback callback) => serviceChannel.BeginGetAudioOutputConfiguration(request, callback, null),
                    serviceChannel.EndGetAudioOutputConfiguration,
                    result =>
                    {
                        // Forwards the GetAudioOutputConfigurationResponse member unchanged.
                        resultPort.Post(result?.GetAudioOutputConfigurationResponse);
                    },
                    failureException =>
                    {
                        resultPort.Post(failureException);
                        failed = true;
                    }
            ));
            yield return (Choice)resultPort;
            if (failed)
            {
                ((IChannel)serviceChannel).Abort();
                yield break; // Shutdown execution
            }
            // Closes this call's channel. The factory and any other calls' channels stay as they
            // are.
            CcrHelpers.SafeClose(serviceChannel);
        }

        
        /// <summary>
        /// Copy of SetVideoSourceConfiguration using CCR
        /// </summary>
        public PortSet<SetVideoSourceConfigurationResponse, Exception> SetVideoSourceConfigurationCcr(SetVideoSourceConfiguration request)
        {
            // A set operation, but it flows through the same path as the getters. The caller's
            // change is wrapped and sent, and the device's reply object is what arrives on the
            // port.
            var resultPort = new PortSet<SetVideoSourceConfigurationResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // The caller's SetVideoSourceConfiguration body is wrapped in its message-contract
                // request before the retry helper sees it.
                return CcrHelpers.InvokeWithRetry<SetVideoSourceConfigurationRequest, SetVideoSourceConfigurationResponse>(new SetVideoSourceConfigurationRequest(request), resultPort, SetVideoSourceConfigurationCcrInternal, DispatcherQueue);
            }));

            return resultPort;
        }

        private IEnumerator<ITask> SetVideoSourceConfigurationCcrInternal(SetVideoSourceConfigurationRequest request, PortSet<SetVideoSourceConfigurationResponse, Exception> resultPort)
        {

            DeviceIOPortChannel serviceChannel = null;
            serviceChannel = DeviceIOPortChannelFactory.CreateChannel();
            bool failed = false;

            Arbiter.Activate(DispatcherQueue, Arbiter.FromBeginEndMethods(
                    (System.AsyncCallback callback) => serviceChannel.BeginSetVideoSourceConfiguration(request, callback, null),
                    serviceChannel.EndSetVideoSourceConfiguration,
                    result =>
                    {
                        // The SetVideoSourceConfigurationResponse member of the reply is posted.
                        // Callers can treat its arrival as the completion signal for the set.
                        resultPort.Post(result?.SetVideoSourceConfigurationResponse);
                    },
                    failureException =>
                    {
                        resultPort.Post(failureException);
                        // On a failed set the exception reaches the caller and the channel is
                        // aborted. Nothing here rolls back or re-reads the configuration.
                        failed = true;
                    }
            ));
            yield return (Choice)resultPort;
            if (failed)
            {
                ((IChannel)serviceChannel).Abort();
                yield break; // Shutdown execution
            }
            CcrHelpers.SafeClose(serviceChannel);
        }

        
        /// <summary>
        /// Copy of SetVideoOutputConfiguration using CCR
        /// </summary>
        public PortSet<SetVideoOutputConfigurationResponse, Exception> SetVideoOutputConfigurationCcr(SetVideoOutputConfiguration request)
        {
            // Sends a video output configuration change and returns a port for the device's reply
            // or the exception.
            var resultPort = new PortSet<SetVideoOutputConfigurationResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                return CcrHelpers.InvokeWithRetry<SetVideoOutputConfigurationRequest, SetVideoOutputConfigurationResponse>(new SetVideoOutputConfigurationRequest(request), resultPort, SetVideoOutputConfigurationCcrInternal, DispatcherQueue);
            }));

            return resultPort;
        }

        private IEnumerator<ITask> SetVideoOutputConfigurationCcrInternal(SetVideoOutputConfigurationRequest request, PortSet<SetVideoOutputConfigurationResponse, Exception> resultPort)
        {

            DeviceIOPortChannel serviceChannel = null;
            serviceChannel = DeviceIOPortChannelFactory.CreateChannel();
            bool failed = false;

            Arbiter.Activate(DispatcherQueue, Arbiter.FromBeginEndMethods(
                    (System.AsyncCallback callback) => serviceChannel.BeginSetVideoOutputConfiguration(request, callback, null),
                    serviceChannel.EndSetVideoOutputConfiguration,
                    result =>
                    {
                        // Posts the SetVideoOutputConfigurationResponse member of the reply.
                        resultPort.Post(result?.SetVideoOutputConfigurationResponse);
                    },
                    failureException =>
                    {
                        resultPort.Post(failureException);
                        failed = true;
                    }
            ));
            yield return (Choice)resultPort;
            // The channel used for the set is aborted on failure and closed on success.
            if (failed)
            {
                ((IChannel)serviceChannel).Abort();
                yield break; // Shutdown execution
            }
            CcrHelpers.SafeClose(serviceChannel);
        }

        
        /// <summary>
        /// Copy of SetAudioSourceConfiguration using CCR
        /// </summary>
        public PortSet<SetAudioSourceConfigurationResponse, Exception> SetAudioSourceConfigurationCcr(SetAudioSourceConfiguration request)
        {
            // Sends an audio source configuration change through the same queued path as the other
            // setters.
            var resultPort = new PortSet<SetAudioSourceConfigurationResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                return CcrHelpers.InvokeWithRetry<SetAudioSourceConfigurationRequest, SetAudioSourceConfigurationResponse>(new SetAudioSourceConfigurationRequest(request), resultPort, SetAudioSourceConfigurationCcrInternal, DispatcherQueue);
            }));

            return resultPort;
        }

        private IEnumerator<ITask> SetAudioSourceConfigurationCcrInternal(SetAudioSourceConfigurationRequest request, PortSet<SetAudioSourceConfigurationResponse, Exception> resultPort)
        {

            DeviceIOPortChannel serviceChannel = null;
            serviceChannel = DeviceIOPortChannelFactory.CreateChannel();
            bool failed = false;

            Arbiter.Activate(DispatcherQueue, Arbiter.FromBeginEndMethods(
                    (System.AsyncCallback callback) => serviceChannel.BeginSetAudioSourceConfiguration(request, callback, null),
                    serviceChannel.EndSetAudioSourceConfiguration,
                    result =>
                    {
                        // Delivers the SetAudioSourceConfigurationResponse member of the reply.
                        resultPort.Post(result?.SetAudioSourceConfigurationResponse);
                    },
                    failureException =>
                    {
                        resultPort.Post(failureException);
                        failed = true;
                    }
            ));
            yield return (Choice)resultPort;
            if (failed)
            {
                ((IChannel)serviceChannel).Abort();
                yield break; // Shutdown execution
            }
            // Closes the channel once the set has replied successfully.
            CcrHelpers.SafeClose(serviceChannel);
        }

        
        /// <summary>
        /// Copy of SetAudioOutputConfiguration using CCR
        /// </summary>
        public PortSet<SetAudioOutputConfigurationResponse, Exception> SetAudioOutputConfigurationCcr(SetAudioOutputConfiguration request)
        {
            // Sends an audio output configuration change. The port's result branch holds the reply
            // object.
            var resultPort = new PortSet<SetAudioOutputConfigurationResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                return CcrHelpers.InvokeWithRetry<SetAudioOutputConfigurationRequest, SetAudioOutputConfigurationResponse>(new SetAudioOutputConfigurationRequest(request), resultPort, SetAudioOutputConfigurationCcrInternal, DispatcherQueue);
            }));

            return resultPort;
        }

        private IEnumerator<ITask> SetAudioOutputConfigurationCcrInternal(SetAudioOutputConfigurationRequest request, PortSet<SetAudioOutputConfigurationResponse, Exception> resultPort)
        {

            DeviceIOPortChannel serviceChannel = null;
            serviceChannel = DeviceIOPortChannelFactory.CreateChannel();
            bool failed = false;

            Arbiter.Activate(DispatcherQueue, Arbiter.FromBeginEndMethods(
                    (System.AsyncCallback callback) => serviceChannel.BeginSetAudioOutputConfiguration(request, callback, null),
                    serviceChannel.EndSetAudioOutputConfiguration,
                    result =>
                    {
                        // Posts the SetAudioOutputConfigurationResponse member of the reply.
                        resultPort.Post(result?.SetAudioOutputConfigurationResponse);
                    },
                    failureException =>
                    {
                        resultPort.Post(failureException);
                        failed = true;
                    }
            ));
            // Waits for the set's outcome before deciding whether to abort or close the channel.
            yield return (Choice)resultPort;
            if (failed)
            {
                ((IChannel)serviceChannel).Abort();
                yield break; // Shutdown execution
            }
            CcrHelpers.SafeClose(serviceChannel);
        }

        
        /// <summary>
        /// Copy of GetVideoSourceConfigurationOptions using CCR
        /// </summary>
        public PortSet<GetVideoSourceConfigurationOptionsResponse, Exception> GetVideoSourceConfigurationOptionsCcr(GetVideoSourceConfigurationOptions request)
        {
            // Asks for the options a video source configuration accepts. The whole response object
            // is returned on the port, not an array.
            var resultPort = new PortSet<GetVideoSourceConfigurationOptionsResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                return CcrHelpers.InvokeWithRetry<GetVideoSourceConfigurationOptionsRequest, GetVideoSourceConfigurationOptionsResponse>(new GetVideoSourceConfigurationOptionsRequest(request), resultPort, GetVideoSourceConfigurationOptionsCcrInternal, DispatcherQueue);
            }));

            return resultPort;
        }

        private IEnumerator<ITask> GetVideoSourceConfigurationOptionsCcrInternal(GetVideoSourceConfigurationOptionsRequest request, PortSet<GetVideoSourceConfigurationOptionsResponse, Exception> resultPort)
        {

            DeviceIOPortChannel serviceChannel = null;
            serviceChannel = DeviceIOPortChannelFactory.CreateChannel();
            bool failed = false;

            Arbiter.Activate(DispatcherQueue, Arbiter.FromBeginEndMethods(
                    (System.AsyncCallback callback) => serviceChannel.BeginGetVideoSourceConfigurationOptions(request, callback, null),
                    serviceChannel.EndGetVideoSourceConfigurationOptions,
                    result =>
                    {
                        // The GetVideoSourceConfigurationOptionsResponse member is what callers
                        // receive.
                        resultPort.Post(result?.GetVideoSourceConfigurationOptionsResponse);
                    },
                    failureException =>
                    {
                        resultPort.Post(failureException);
                        failed = true;
                    }
            ));
            yield return (Choice)resultPort;
            if (failed)
            {
                ((IChannel)serviceChannel).Abort();
                yield break; // Shutdown execution
            }
            // Success path: closes the channel after the options reply has been posted.
            CcrHelpers.SafeClose(serviceChannel);
        }

        
        /// <summary>
        /// Copy of GetVideoOutputConfigurationOptions using CCR
        /// </summary>
        public PortSet<GetVideoOutputConfigurationOptionsResponse, Exception> GetVideoOutputConfigurationOptionsCcr(GetVideoOutputConfigurationOptions request)
        {
            // Video output counterpart of the options query above, following the same flow.
            var resultPort = new PortSet<GetVideoOutputConfigurationOptionsResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                return CcrHelpers.InvokeWithRetry<GetVideoOutputConfigurationOptionsRequest, GetVideoOutputConfigurationOptionsResponse>(new GetVideoOutputConfigurationOptionsRequest(request), resultPort, GetVideoOutputConfigurationOptionsCcrInternal, DispatcherQueue);
            }));

            return resultPort;
        }

        private IEnumerator<ITask> GetVideoOutputConfigurationOptionsCcrInternal(GetVideoOutputConfigurationOptionsRequest request, PortSet<GetVideoOutputConfigurationOptionsResponse, Exception> resultPort)
        {

            DeviceIOPortChannel serviceChannel = null;
            serviceChannel = DeviceIOPortChannelFactory.CreateChannel();
            bool failed = false;

            Arbiter.Activate(DispatcherQueue, Arbiter.FromBeginEndMethods(
                    (System.AsyncCallback callback) => serviceChannel.BeginGetVideoOutputConfigurationOptions(request, callback, null),
                    serviceChannel.EndGetVideoOutputConfigurationOptions,
                    result =>
                    {
                        // Posts the GetVideoOutputConfigurationOptionsResponse member, or null for
                        // a null reply.
                        resultPort.Post(result?.GetVideoOutputConfigurationOptionsResponse);
                    },
                    failureException =>
                    {
                        resultPort.Post(failureException);
                        failed = true;
                    }
            ));
            yield return (Choice)resultPort;
            if (failed)
            {
                ((IChannel)serviceChannel).Abort();
                yield break; // Shutdown execution
            }
            CcrHelpers.SafeClose(serviceChannel);
        }

        
        /// <summary>
        /// Copy of GetAudioSourceConfigurationOptions using CCR
        /// </summary>
        public PortSet<GetAudioSourceConfigurationOptionsResponse, Exception> GetAudioSourceConfigurationOptionsCcr(GetAudioSourceConfigurationOptions request)
        {
            // Options query for audio source configurations.
            var resultPort = new PortSet<GetAudioSourceConfigurationOptionsResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                return CcrHelpers.InvokeWithRetry<GetAudioSourceConfigurationOptionsRequest, GetAudioSourceConfigurationOptionsResponse>(new GetAudioSourceConfigurationOptionsRequest(request), resultPort, GetAudioSourceConfigurationOptionsCcrInternal, DispatcherQueue);
            }));

            return resultPort;
        }

        private IEnumerator<ITask> GetAudioSourceConfigurationOptionsCcrInternal(GetAudioSourceConfigurationOptionsRequest request, PortSet<GetAudioSourceConfigurationOptionsResponse, Exception> resultPort)
        {

            DeviceIOPortChannel serviceChannel = null;
            serviceChannel = DeviceIOPortChannelFactory.CreateChannel();
            bool failed = false;

            Arbiter.Activate(DispatcherQueue, Arbiter.FromBeginEndMethods(
                    (System.AsyncCallback callback) => serviceChannel.BeginGetAudioSourceConfigurationOptions(request, callback, null),
                    serviceChannel.EndGetAudioSourceConfigurationOptions,
                    result =>
                    {
                        // Forwards the GetAudioSourceConfigurationOptionsResponse member.
                        resultPort.Post(result?.GetAudioSourceConfigurationOptionsResponse);
                    },
                    failureException =>
                    {
                        resultPort.Post(failureException);
                        failed = true;
                    }
            ));
            yield return (Choice)resultPort;
            if (failed)
            {
                ((IChannel)serviceChannel).Abort();
                yield break; // Shutdown execution
            }
            CcrHelpers.SafeClose(serviceChannel);
        }

        
        /// <summary>
        /// Copy of GetAudioOutputConfigurationOptions using CCR
        /// </summary>
        public PortSet<GetAudioOutputConfigurationOptionsResponse, Exception> GetAudioOutputConfigurationOptionsCcr(GetAudioOutputConfigurationOptions request)
        {
            // Options query for audio output configurations. The reply and failure travel on the
            // returned port.
            var resultPort = new PortSet<GetAudioOutputConfigurationOptionsResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                return CcrHelpers.InvokeWithRetry<GetAudioOutputConfigurationOptionsRequest, GetAudioOutputConfigurationOptionsResponse>(new GetAudioOutputConfigurationOptionsRequest(request), resultPort, GetAudioOutputConfigurationOptionsCcrInternal, DispatcherQueue);
            }));

            return resultPort;
        }

        private IEnumerator<ITask> GetAudioOutputConfigurationOptionsCcrInternal(GetAudioOutputConfigurationOptionsRequest request, PortSet<GetAudioOutputConfigurationOptionsResponse, Exception> resultPort)
        {

            DeviceIOPortChannel serviceChannel = null;
            serviceChannel = DeviceIOPortChannelFactory.CreateChannel();
            bool failed = false;

            Arbiter.Activate(DispatcherQueue, Arbiter.FromBeginEndMethods(
                    (System.AsyncCallback callback) => serviceChannel.BeginGetAudioOutputConfigurationOptions(request, callback, null),
                    serviceChannel.EndGetAudioOutputConfigurationOptions,
                    result =>
                    {
                        // Posts the GetAudioOutputConfigurationOptionsResponse member.
                        resultPort.Post(result?.GetAudioOutputConfigurationOptionsResponse);
                    },
                    failureException =>
                    {
                        resultPort.Post(failureException);
                        failed = true;
                    }
            ));
            yield return (Choice)resultPort;
            if (failed)
            {
                ((IChannel)serviceChannel).Abort();
                yield break; // Shutdown execution
            }
            CcrHelpers.SafeClose(serviceChannel);
        }

        
        /// <summary>
        /// Copy of GetRelayOutputs using CCR
        /// </summary>
        public PortSet<RelayOutput[], Exception> GetRelayOutputsCcr(GetRelayOutputs request)
        {
            // Lists relay outputs. The result branch carries a RelayOutput array.
            var resultPort = new PortSet<RelayOutput[], Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // The wrapper here is GetRelayOutputsRequest1. InvokeWithRetry's first type
                // argument and the iterator's parameter must name that same type.
                return CcrHelpers.InvokeWithRetry<GetRelayOutputsRequest1, RelayOutput[]>(new GetRelayOutputsRequest1(request), resultPort, GetRelayOutputsCcrInternal, DispatcherQueue);
            }));

            return resultPort;
        }

        private IEnumerator<ITask> GetRelayOutputsCcrInternal(GetRelayOutputsRequest1 request, PortSet<RelayOutput[], Exception> resultPort)
        {

            DeviceIOPortChannel serviceChannel = null;
            serviceChannel = DeviceIOPortChannelFactory.CreateChannel();
            bool failed = false;

            Arbiter.Activate(DispatcherQueue, Arbiter.FromBeginEndMethods(
                    (System.AsyncCallback callback) => serviceChannel.BeginGetRelayOutputs(request, callback, null),
                    serviceChannel.EndGetRelayOutputs,
                    result =>
                    {
                        // The reply member is GetRelayOutputsResponse, without a suffix, and it
                        // carries the RelayOutput array.
                        resultPort.Post(result?.GetRelayOutputsResponse);
                    },
                    failureException =>
                    {
                        resultPort.Post(failureException);
                        failed = true;
                    }
            ));
            // Holds the iterator until the relay list or the exception has been posted.
            yield return (Choice)resultPort;
            if (failed)
            {
                ((IChannel)serviceChannel).Abort();
                yield break; // Shutdown execution
            }
            CcrHelpers.SafeClose(serviceChannel);
        }

        
        /// <summary>
        /// Copy of GetDigitalInputs using CCR
        /// </summary>
        public PortSet<DigitalInput[], Exception> GetDigitalInputsCcr(GetDigitalInputs request)
        {
            // Lists digital inputs. The result branch carries a DigitalInput array.
            var resultPort = new PortSet<DigitalInput[], Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                return CcrHelpers.InvokeWithRetry<GetDigitalInputsRequest, DigitalInput[]>(new GetDigitalInputsRequest(request), resultPort, GetDigitalInputsCcrInternal, DispatcherQueue);
            }));

            return resultPort;
        }

        private IEnumerator<ITask> GetDigitalInputsCcrInternal(GetDigitalInputsRequest request, PortSet<DigitalInput[], Exception> resultPort)
        {

            DeviceIOPortChannel serviceChannel = null;
            serviceChannel = DeviceIOPortChannelFactory.CreateChannel();
            bool failed = false;

            Arbiter.Activate(DispatcherQueue, Arbiter.FromBeginEndMethods(
                    (System.AsyncCallback callback) => serviceChannel.BeginGetDigitalInputs(request, callback, null),
                    serviceChannel.EndGetDigitalInputs,
                    result =>
                    {
                        // GetDigitalInputsResponse1 holds the DigitalInput array passed on to
                        // callers.
                        resultPort.Post(result?.GetDigitalInputsResponse1);
                    },
                    failureException =>
                    {
                        resultPort.Post(failureException);
                        failed = true;
                    }
            ));
            yield return (Choice)resultPort;
            // Aborts the channel when the digital input query failed.
            if (failed)
            {
                ((IChannel)serviceChannel).Abort();
                yield break; // Shutdown execution
            }
            CcrHelpers.SafeClose(serviceChannel);
        }

        
        /// <summary>
        /// Copy of GetSerialPorts using CCR
        /// </summary>
        public PortSet<SerialPort[], Exception> GetSerialPortsCcr(GetSerialPorts request)
        {
            // Lists serial ports. The result branch carries a SerialPort array.
            var resultPort = new PortSet<SerialPort[], Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                return CcrHelpers.InvokeWithRetry<GetSerialPortsRequest, SerialPort[]>(new GetSerialPortsRequest(request), resultPort, GetSerialPortsCcrInternal, DispatcherQueue);
            }));

            return resultPort;
        }

        private IEnumerator<ITask> GetSerialPortsCcrInternal(GetSerialPortsRequest request, PortSet<SerialPort[], Exception> resultPort)
        {

            DeviceIOPortChannel serviceChannel = null;
            serviceChannel = DeviceIOPortChannelFactory.CreateChannel();
            bool failed = false;

            Arbiter.Activate(DispatcherQueue, Arbiter.FromBeginEndMethods(
                    (System.AsyncCallback callback) => serviceChannel.BeginGetSerialPorts(request, callback, null),
                    serviceChannel.EndGetSerialPorts,
                    result =>
                    {
                        // GetSerialPortsResponse1 holds the SerialPort array.
                        resultPort.Post(result?.GetSerialPortsResponse1);
                    },
                    failureException =>
                    {
                        resultPort.Post(failureException);
                        failed = true;
                    }
            ));
            yield return (Choice)resultPort;
            if (failed)
            {
                ((IChannel)serviceChannel).Abort();
                yield break; // Shutdown execution
            }
            CcrHelpers.SafeClose(serviceChannel);
        }

        
        /// <summary>
        /// Copy of GetSerialPortConfiguration using CCR
        /// </summary>
        public PortSet<GetSerialPortConfigurationResponse, Exception> GetSerialPortConfigurationCcr(GetSerialPortConfiguration request)
        {
            // Reads a serial port's configuration and returns the whole response object on the
            // port.
            var resultPort = new PortSet<GetSerialPortConfigurationResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                return CcrHelpers.InvokeWithRetry<GetSerialPortConfigurationRequest, GetSerialPortConfigurationResponse>(new GetSerialPortConfigurationRequest(request), resultPort, GetSerialPortConfigurationCcrInternal, DispatcherQueue);
            }));

            return resultPort;
        }

        private IEnumerator<ITask> GetSerialPortConfigurationCcrInternal(GetSerialPortConfigurationRequest request, PortSet<GetSerialPortConfigurationResponse, Exception> resultPort)
        {

            DeviceIOPortChannel serviceChannel = null;
            serviceChannel = DeviceIOPortChannelFactory.CreateChannel();
            bool failed = false;

            Arbiter.Activate(DispatcherQueue, Arbiter.FromBeginEndMethods(
                    (System.AsyncCallback callback) => serviceChannel.BeginGetSerialPortConfiguration(request, callback, null),
                    serviceChannel.EndGetSerialPortConfiguration,
                    result =>
                    {
                        // Posts the GetSerialPortConfigurationResponse member.
                        resultPort.Post(result?.GetSerialPortConfigurationResponse);
                    },
                    failureException =>
                    {
                        resultPort.Post(failureException);
                        failed = true;
                    }
            ));
            yield return (Choice)resultPort;
            if (failed)
            {
                ((IChannel)serviceChannel).Abort();
                yield break; // Shutdown execution
            }
            CcrHelpers.SafeClose(serviceChannel);
        }

        
        /// <summary>
        /// Copy of SetSerialPortConfiguration using CCR
        /// </summary>
        public PortSet<SetSerialPortConfigurationResponse, Exception> SetSerialPortConfigurationCcr(SetSerialPortConfiguration request)
        {
            // Sends a serial port configuration change through the same queued path as the other
            // setters.
            var resultPort = new PortSet<SetSerialPortConfigurationResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                return CcrHelpers.InvokeWithRetry<SetSerialPortConfigurationRequest, SetSerialPortConfigurationResponse>(new SetSerialPortConfigurationRequest(request), resultPort, SetSerialPortConfigurationCcrInternal, DispatcherQueue);
            }));

            return resultPort;
        }

        private IEnumerator<ITask> SetSerialPortConfigurationCcrInternal(SetSerialPortConfigurationRequest request, PortSet<SetSerialPortConfigurationResponse, Exception> resultPort)
        {

            DeviceIOPortChannel serviceChannel = null;
            serviceChannel = DeviceIOPortChannelFactory.CreateChannel();
            bool failed = false;

            Arbiter.Activate(DispatcherQueue, Arbiter.FromBeginEndMethods(
                    (System.AsyncCallback callback) => serviceChannel.BeginSetSerialPortConfiguration(request, callback, null),
                    serviceChannel.EndSetSerialPortConfiguration,
                    result =>
                    {
                        // Posts the SetSerialPortConfigurationResponse member once the device has
                        // replied.
                        resultPort.Post(result?.SetSerialPortConfigurationResponse);
                    },
                    failureException =>
                    {
                        // A failed set is reported to the caller unchanged, and the iterator then
                        // aborts the channel.
                        resultPort.Post(failureException);
                        failed = true;
                    }
            ));
            yield return (Choice)resultPort;
            if (failed)
            {
                ((IChannel)serviceChannel).Abort();
                yield break; // Shutdown execution
            }
            CcrHelpers.SafeClose(serviceChannel);
        }

        
        /// <summary>
        /// Copy of GetSerialPortConfigurationOptions using CCR
        /// </summary>
        public PortSet<GetSerialPortConfigurationOptionsResponse, Exception> GetSerialPortConfigurationOptionsCcr(GetSerialPortConfigurationOptions request)
        {
            // Asks which serial port configuration options the device accepts.
            var resultPort = new PortSet<GetSerialPortConfigurationOptionsResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                return CcrHelpers.InvokeWithRetry<GetSerialPortConfigurationOptionsRequest, GetSerialPortConfigurationOptionsResponse>(new GetSerialPortConfigurationOptionsRequest(request), resultPort, GetSerialPortConfigurationOptionsCcrInternal, DispatcherQueue);
            }));

            return resultPort;
        }

        private IEnumerator<ITask> GetSerialPortConfigurationOptionsCcrInternal(GetSerialPortConfigurationOptionsRequest request, PortSet<GetSerialPortConfigurationOptionsResponse, Exception> resultPort)
        {

            DeviceIOPortChannel serviceChannel = null;
            serviceChannel = DeviceIOPortChannelFactory.CreateChannel();
            bool failed = false;

            Arbiter.Activate(DispatcherQueue, Arbiter.FromBeginEndMethods(
                    (System.AsyncCallback callback) => serviceChannel.BeginGetSerialPortConfigurationOptions(request, callback, null),
                    serviceChannel.EndGetSerialPortConfigurationOptions,
                    result =>
                    {
                        // Forwards the GetSerialPortConfigurationOptionsResponse member.
                        resultPort.Post(result?.GetSerialPortConfigurationOptionsResponse);
                    },
                    failureException =>
                    {
                        resultPort.Post(failureException);
                        failed = true;
                    }
            ));
            yield return (Choice)resultPort;
            if (failed)
            {
                ((IChannel)serviceChannel).Abort();
                yield break; // Shutdown execution
            }
            CcrHelpers.SafeClose(serviceChannel);
        }

        
        /// <summary>
        /// Copy of SendReceiveSerialCommand using CCR
        /// </summary>
        public PortSet<SendReceiveSerialCommandResponse, Exception> SendReceiveSerialCommandCcr(SendReceiveSerialCommand request)
        {
            // The one operation that sends a command and gets the device's answer in the same
            // request and response, so the answer arrives inside the
            // SendReceiveSerialCommandResponse posted to the port.
            var resultPort = new PortSet<SendReceiveSerialCommandResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // The command body is wrapped once here. Every run of the iterator that
                // InvokeWithRetry makes with this wrapper sends that same command.
                return CcrHelpers.InvokeWithRetry<SendReceiveSerialCommandRequest, SendReceiveSerialCommandResponse>(new SendReceiveSerialCommandRequest(request), resultPort, SendReceiveSerialCommandCcrInternal, DispatcherQueue);
            }));

            return resultPort;
        }

        private IEnumerator<ITask> SendReceiveSerialCommandCcrInternal(SendReceiveSerialCommandRequest request, PortSet<SendReceiveSerialCommandResponse, Exception> resultPort)
        {

            DeviceIOPortChannel serviceChannel = null;
            serviceChannel = DeviceIOPortChannelFactory.CreateChannel();
            bool failed = false;

            Arbiter.Activate(DispatcherQueue, Arbiter.FromBeginEndMethods(
                    (System.AsyncCallback callback) => serviceChannel.BeginSendReceiveSerialCommand(request, callback, null),
                    serviceChannel.EndSendReceiveSerialCommand,
                    result =>
                    {
                        // Posts the SendReceiveSerialCommandResponse member, which carries the
                        // device's answer.
                        resultPort.Post(result?.SendReceiveSerialCommandResponse);
                    },
                    failureException =>
                    {
                        resultPort.Post(failureException);
                        // Records the failure so that the channel carrying the serial exchange is
                        // aborted after the wait.
                        failed = true;
                    }
            ));
            yield return (Choice)resultPort;
            // Same decision as in every other iterator: abort after a failure, close after a
            // success.
            if (failed)
            {
                ((IChannel)serviceChannel).Abort();
                yield break; // Shutdown execution
            }
            // Closes only this exchange's channel. The shared factory stays open for further calls
            // until Dispose.
            CcrHelpers.SafeClose(serviceChannel);
        }
    }
}
