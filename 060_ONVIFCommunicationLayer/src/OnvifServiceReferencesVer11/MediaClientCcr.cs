/*
 * Exposes media-service SOAP operations as CCR ports. Each public ...Ccr method returns a PortSet
 * at once and schedules a task on the shared DispatcherQueue, and CcrHelpers.InvokeWithRetry is
 * given the matching private ...CcrInternal iterator to run. Each iterator opens a fresh channel
 * from the single ChannelFactory built in the constructor, makes one call through InvokeAndClose,
 * and posts either the typed response or the caught exception to the port. Channels never outlive
 * one call, while the factory lives until Dispose closes it. Errors from the service call are
 * logged and posted to the port rather than thrown, so callers must receive on the returned port.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Microsoft.Ccr.Core;
using OnvifServicesVer11.OnvifServiceReferencesVer11;
using UnitDriverBase;

namespace ONVIFCommunicationLayer.OnvifServiceReferencesVer11
{
    /// <summary>
    /// Wrapper class for media service client for ONVIFVer11
    /// </summary>
    public partial class MediaClientCcr : IDisposable
    {
        /// <summary>
        /// Set at the end of Dispose(bool) so that later Dispose calls skip closing the factory
        /// again; it guards only disposal, and the ...Ccr methods do not check it.
        /// </summary>
        private bool m_disposed;

        /// <summary>
        /// Connect parameters need to establish a connection with specified service
        /// </summary>
        public OnvifConnectParams ConnectParams { get; set; }

        /// <summary>
        /// Service address needs to be consumed (BaseAddress + ServiceAddress() = ServiceAddress)
        /// </summary>
        public string ServiceAddress { get; set; }

        /// <summary>
        /// CCR's dispatcher queue used to establish SOAP connection
        /// </summary>
        private DispatcherQueue DispatcherQueue { get; set; }

        /// <summary>
        /// A channel factory created using actual client connect parameters
        /// </summary>
        private ChannelFactory<MediaChannel> MediaChannelFactory { get; set; }

        #region Constructor

        /// <summary>
        /// Parameterized constructor
        /// </summary>
        /// <param name="dispatcherQueue">A CCR task dispatcher queue</param>
        /// <param name="connectParams">Parameters to be used for connection</param>
        /// <param name="serviceAddress">Service address</param>
        /// <param name="useWSAddressing">Flag for consideration of Web-Service Addressing as part of activities identification</param>
        public MediaClientCcr(DispatcherQueue dispatcherQueue, OnvifConnectParams connectParams, string serviceAddress, bool useWSAddressing = false)
        {
            // The queue is kept because every ...Ccr method both activates its task on it and
            // passes it on to CcrHelpers.InvokeWithRetry.
            DispatcherQueue = dispatcherQueue;
            ConnectParams = connectParams;
            ServiceAddress = serviceAddress;
            // The factory is built once here and shared by every call. ConnectParams and
            // ServiceAddress are plain auto-properties, so setting them later does not rebuild it.
            // useWSAddressing is passed straight through and defaults to false.
            MediaChannelFactory = ServiceWrappers.ClientBuilder.BuildChannelFactory<MediaChannel>(ConnectParams, ServiceAddress, useWSAddressing);
            
        }

        #endregion

        #region Dispose and dtor implementation

        /// <summary>
        /// Standard implementation of IDispoable
        /// </summary>
        public void Dispose()
        {
            // Managed cleanup runs first; GC.SuppressFinalize then stops the finalizer from
            // calling Dispose(false) later for an object already released.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Actual implementation of Dispose
        /// </summary>
        /// <param name="disposing">
        /// A value indicating whether or not the class is disposing.
        /// If this value is false then the class is finalizing and certain operations are unsafe.
        /// </param>
        private void Dispose(bool disposing)
        {
            // A second call finds the flag already set and does nothing, so Dispose may be called
            // any number of times.
            if (!m_disposed)
            {
                // On the finalizer path (disposing false) the factory is left alone, because as a
                // managed object it may already have been finalized itself.
                if (disposing)
                {
                    if (MediaChannelFactory != null)
                    {
                        // Close runs after the flag check but before the flag is set, so if Close
                        // throws, m_disposed stays false and a later Dispose tries again.
                        MediaChannelFactory.Close();
                    }
                }
            }
            m_disposed = true;
        }

        /// <summary>
        /// Destructor for MediaClientCcr
        /// </summary>
        ~MediaClientCcr()
        {
            // Finalizer path only: it releases nothing and just marks the object disposed.
            Dispose(false);
        }

        #endregion

        /// <summary>
        /// Runs one call on a channel and then releases the channel. A faulted channel, or one
        /// that cannot be closed cleanly, is aborted.
        /// </summary>
        private static TResponse InvokeAndClose<TResponse>(MediaChannel proxy, Func<MediaChannel, TResponse> call)
        {
            // Returning from inside try still runs the finally block. The channel is released
            // whether call returns a value or throws, and an exception from call continues to the
            // caller after that cleanup.
            try
            {
                return call(proxy);
            }
            finally
            {
                // Channels from ChannelFactory.CreateChannel implement ICommunicationObject; the
                // as-cast with a null check skips cleanup for any proxy that does not.
                ICommunicationObject channel = proxy as ICommunicationObject;
                if (channel != null)
                {
                    // Close on a faulted channel throws, so a channel left faulted by the call is
                    // aborted directly instead.
                    if (channel.State == CommunicationState.Faulted)
                    {
                        channel.Abort();
                    }
                    else
                    {
                        // Close can block until its timeout and can fail on a broken connection.
                        // Those two exception types are caught, and Abort then tears the channel
                        // down without waiting. Other exception types from Close are not caught
                        // here.
                        try
                        {
                            channel.Close();
                        }
                        catch (CommunicationException)
                        {
                            channel.Abort();
                        }
                        catch (TimeoutException)
                        {
                            channel.Abort();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A CCR way of invoking GetVideoSources()
        /// </summary>
        public PortSet<GetVideoSourcesResponse, Exception> GetVideoSourcesCcr(GetVideoSourcesRequest request)
        {
            // The port is created before the task is scheduled and returned at once. A caller may
            // attach its receiver before or after the reply is posted, since a CCR port queues
            // messages until they are received.
            PortSet<GetVideoSourcesResponse, Exception> resultPort = new PortSet<GetVideoSourcesResponse, Exception>();
            // The lambda defers the whole operation to the dispatcher queue. InvokeWithRetry is
            // handed the request, the port, the internal iterator and the queue, and the iterator
            // is what actually talks to the service.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, GetVideoSourcesCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        /// Runs as a CCR iterator. C# does not execute its body until the first MoveNext, and the
        /// body then finishes in that one step because it yields nothing before yield break.
        /// </summary>
        private IEnumerator<ITask> GetVideoSourcesCcrInternal(GetVideoSourcesRequest request, PortSet<GetVideoSourcesResponse, Exception> resultPort)
        {
            GetVideoSourcesResponse response = null;
            Exception CCRException = null;

            try
            {
                // A new channel is created for every call rather than kept in a field, because
                // InvokeAndClose closes or aborts it before returning.
                MediaChannel MediaProxy = MediaChannelFactory.CreateChannel();
                response = InvokeAndClose(MediaProxy, p => p.GetVideoSources(request));
            }
            catch (Exception ex)
            {
                // Any exception lands here, whether from CreateChannel, from the service call, or
                // from channel cleanup that InvokeAndClose did not absorb. It is logged with its
                // full ToString text and kept for posting rather than rethrown.
                Log.WriteErrorLine("[OnvifCommunicationLayer] MediaClientCCR exception in GetVideoSources:");
                Log.WriteErrorLine(ex.ToString());

                CCRException = ex;
            }

            //Post the response or exception back to the calling port.
            if (CCRException != null)
            {
                // Exactly one message goes to the port per run: the exception when one was caught,
                // otherwise the response.
                resultPort.Post(CCRException);
            }
            else
            {
                resultPort.Post(response);
            }

            // yield break ends the iterator without yielding any task, so the dispatcher has
            // nothing further to schedule for this run.
            yield break;
        }




        /// <summary>
        /// CCR way of invoking GetAudioSources()
        /// </summary>
        public PortSet<GetAudioSourcesResponse, Exception> GetAudioSourcesCcr(GetAudioSourcesRequest request)
        {
            // Example: GetAudioSourcesCcr(request) returns an empty PortSet at once. Later the
            // port receives either a GetAudioSourcesResponse or an Exception, never both from a
            // single run of the internal iterator.
            PortSet<GetAudioSourcesResponse, Exception> resultPort = new PortSet<GetAudioSourcesResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, GetAudioSourcesCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        /// <summary>
        /// Same shape as the other ...CcrInternal iterators; the request object is passed to the
        /// service unchanged.
        /// </summary>
        private IEnumerator<ITask> GetAudioSourcesCcrInternal(GetAudioSourcesRequest request, PortSet<GetAudioSourcesResponse, Exception> resultPort)
        {
            GetAudioSourcesResponse response = null;
            Exception CCRException = null;

            try
            {
                MediaChannel MediaProxy = MediaChannelFactory.CreateChannel();
                // InvokeAndClose invokes the lambda p => p.GetAudioSources(request) on MediaProxy
                // itself, so the call and the cleanup use the same channel.
                response = InvokeAndClose(MediaProxy, p => p.GetAudioSources(request));
            }
            catch (Exception ex)
            {
                Log.WriteErrorLine("[OnvifCommunicationLayer] MediaClientCCR exception in GetAudioSources:");
                Log.WriteErrorLine(ex.ToString());

                CCRException = ex;
            }

            //Post the response or exception back to the calling port.
            if (CCRException != null)
            {
                resultPort.Post(CCRException);
            }
            else
            {
                // The branch depends only on CCRException, not on response, so a response the call
                // returned as null still takes this path.
                resultPort.Post(response);
            }

            yield break;
        }


        /// <summary>
        /// CCR way of invoking CreateProfile()
        /// </summary>
        public PortSet<CreateProfileResponse, Exception> CreateProfileCcr(CreateProfileRequest request)
        {
            PortSet<CreateProfileResponse, Exception> resultPort = new PortSet<CreateProfileResponse, Exception>();
            // Same scheduling as the other ...Ccr methods. This method returns before the service
            // is contacted, so the returned port is the only place the outcome appears.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, CreateProfileCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        private IEnumerator<ITask> CreateProfileCcrInternal(CreateProfileRequest request, PortSet<CreateProfileResponse, Exception> resultPort)
        {
            // response and CCRException both start as null, so that after the try/catch exactly
            // one of them decides what is posted.
            CreateProfileResponse response = null;
            Exception CCRException = null;

            try
            {
                MediaChannel MediaProxy = MediaChannelFactory.CreateChannel();
                response = InvokeAndClose(MediaProxy, p => p.CreateProfile(request));
            }
            catch (Exception ex)
            {
                // The log line names the operation, so failures from different operations sharing
                // one factory can be told apart.
                Log.WriteErrorLine("[OnvifCommunicationLayer] MediaClientCCR exception in CreateProfile:");
                Log.WriteErrorLine(ex.ToString());

                CCRException = ex;
            }

            //Post the response or exception back to the calling port.
            if (CCRException != null)
            {
                resultPort.Post(CCRException);
            }
            else
            {
                resultPort.Post(response);
            }

            yield break;
        }


        /// <summary>
        /// CCR way of invoking GetProfile()
        /// </summary>
        public PortSet<GetProfileResponse, Exception> GetProfileCcr(GetProfileRequest request)
        {
            // Each call builds its own port, so concurrent GetProfileCcr calls never receive each
            // other's replies.
            PortSet<GetProfileResponse, Exception> resultPort = new PortSet<GetProfileResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, GetProfileCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        private IEnumerator<ITask> GetProfileCcrInternal(GetProfileRequest request, PortSet<GetProfileResponse, Exception> resultPort)
        {
            GetProfileResponse response = null;
            Exception CCRException = null;

            try
            {
                MediaChannel MediaProxy = MediaChannelFactory.CreateChannel();
                // Only this single call runs on the channel. A further operation needs a new
                // channel, because InvokeAndClose has already released this one.
                response = InvokeAndClose(MediaProxy, p => p.GetProfile(request));
            }
            catch (Exception ex)
            {
                Log.WriteErrorLine("[OnvifCommunicationLayer] MediaClientCCR exception in GetProfile:");
                Log.WriteErrorLine(ex.ToString());

                CCRException = ex;
            }

            //Post the response or exception back to the calling port.
            if (CCRException != null)
            {
                // The caller of GetProfileCcr has already returned by the time this runs, so
                // posting to the port is the only route back for the failure.
                resultPort.Post(CCRException);
            }
            else
            {
                resultPort.Post(response);
            }

            yield break;
        }



        /// <summary>
        /// CCR way of invoking GetProfiles()
        /// </summary>
        public PortSet<GetProfilesResponse, Exception> GetProfilesCcr(GetProfilesRequest request)
        {
            PortSet<GetProfilesResponse, Exception> resultPort = new PortSet<GetProfilesResponse, Exception>();
            // Same pattern as the others. Each invocation schedules an independent task, so
            // several GetProfilesCcr calls can be in flight on the queue at once.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, GetProfilesCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        private IEnumerator<ITask> GetProfilesCcrInternal(GetProfilesRequest request, PortSet<GetProfilesResponse, Exception> resultPort)
        {
            GetProfilesResponse response = null;
            Exception CCRException = null;

            try
            {
                // Iterators running on the queue each create their own channel here; the factory
                // is the only instance state the internal iterators touch.
                MediaChannel MediaProxy = MediaChannelFactory.CreateChannel();
                response = InvokeAndClose(MediaProxy, p => p.GetProfiles(request));
            }
            catch (Exception ex)
            {
                Log.WriteErrorLine("[OnvifCommunicationLayer] MediaClientCCR exception in GetProfiles:");
                Log.WriteErrorLine(ex.ToString());

                CCRException = ex;
            }

            //Post the response or exception back to the calling port.
            if (CCRException != null)
            {
                resultPort.Post(CCRException);
            }
            else
            {
                // A successful response reaches the port only after InvokeAndClose has closed or
                // aborted the channel, so receivers never see a reply while its channel is still
                // open.
                resultPort.Post(response);
            }

            yield break;
        }



        /// <summary>
        /// CCR way of invoking AddVideoEncoderConfiguration()
        /// </summary>
        public PortSet<AddVideoEncoderConfigurationResponse, Exception> AddVideoEncoderConfigurationCcr(AddVideoEncoderConfigurationRequest request)
        {
            PortSet<AddVideoEncoderConfigurationResponse, Exception> resultPort = new PortSet<AddVideoEncoderConfigurationResponse, Exception>();
            // Returns a port that later carries an AddVideoEncoderConfigurationResponse or an
            // Exception; the request is captured by the lambda and travels unchanged to the
            // iterator.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, AddVideoEncoderConfigurationCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        private IEnumerator<ITask> AddVideoEncoderConfigurationCcrInternal(AddVideoEncoderConfigurationRequest request, PortSet<AddVideoEncoderConfigurationResponse, Exception> resultPort)
        {
            AddVideoEncoderConfigurationResponse response = null;
            Exception CCRException = null;

            try
            {
                MediaChannel MediaProxy = MediaChannelFactory.CreateChannel();
                // A timeout or communication error raised by the call itself is not absorbed by
                // InvokeAndClose. It propagates here after the channel has been aborted or closed,
                // and the catch below turns it into a port message.
                response = InvokeAndClose(MediaProxy, p => p.AddVideoEncoderConfiguration(request));
            }
            catch (Exception ex)
            {
                // Logging happens before posting, so the error is recorded even if nothing ever
                // receives from the port.
                Log.WriteErrorLine("[OnvifCommunicationLayer] MediaClientCCR exception in AddVideoEncoderConfiguration:");
                Log.WriteErrorLine(ex.ToString());

                CCRException = ex;
            }

            //Post the response or exception back to the calling port.
            if (CCRException != null)
            {
                resultPort.Post(CCRException);
            }
            else
            {
                resultPort.Post(response);
            }

            yield break;
        }



        /// <summary>
        /// CCR way of invoking RemoveVideoEncoderConfiguration()
        /// </summary>
        public PortSet<RemoveVideoEncoderConfigurationResponse, Exception> RemoveVideoEncoderConfigurationCcr(RemoveVideoEncoderConfigurationRequest request)
        {
            PortSet<RemoveVideoEncoderConfigurationResponse, Exception> resultPort = new PortSet<RemoveVideoEncoderConfigurationResponse, Exception>();
            // Like the Add counterpart above, this method returns before any work is done; the
            // removal request is only sent when the dispatcher runs the scheduled task.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, RemoveVideoEncoderConfigurationCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        private IEnumerator<ITask> RemoveVideoEncoderConfigurationCcrInternal(RemoveVideoEncoderConfigurationRequest request, PortSet<RemoveVideoEncoderConfigurationResponse, Exception> resultPort)
        {
            RemoveVideoEncoderConfigurationResponse response = null;
            Exception CCRException = null;

            try
            {
                MediaChannel MediaProxy = MediaChannelFactory.CreateChannel();
                // Once Dispose has closed the factory, CreateChannel here fails, and that failure
                // is logged and posted like any other error.
                response = InvokeAndClose(MediaProxy, p => p.RemoveVideoEncoderConfiguration(request));
            }
            catch (Exception ex)
            {
                Log.WriteErrorLine("[OnvifCommunicationLayer] MediaClientCCR exception in RemoveVideoEncoderConfiguration:");
                Log.WriteErrorLine(ex.ToString());

                CCRException = ex;
            }

            //Post the response or exception back to the calling port.
            if (CCRException != null)
            {
                resultPort.Post(CCRException);
            }
            else
            {
                resultPort.Post(response);
            }

            yield break;
        }



        /// <summary>
        /// CCR way of invoking AddVideoSourceConfiguration()
        /// </summary>
        public PortSet<AddVideoSourceConfigurationResponse, Exception> AddVideoSourceConfigurationCcr(AddVideoSourceConfigurationRequest request)
        {
            PortSet<AddVideoSourceConfigurationResponse, Exception> resultPort = new PortSet<AddVideoSourceConfigurationResponse, Exception>();
            // The same DispatcherQueue both runs the task and is passed to InvokeWithRetry, so all
            // work for this client stays on the queue given to the constructor.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, AddVideoSourceConfigurationCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        private IEnumerator<ITask> AddVideoSourceConfigurationCcrInternal(AddVideoSourceConfigurationRequest request, PortSet<AddVideoSourceConfigurationResponse, Exception> resultPort)
        {
            AddVideoSourceConfigurationResponse response = null;
            Exception CCRException = null;

            try
            {
                MediaChannel MediaProxy = MediaChannelFactory.CreateChannel();
                // The call runs synchronously on a dispatcher thread and holds that thread until
                // the reply arrives or the call fails.
                response = InvokeAndClose(MediaProxy, p => p.AddVideoSourceConfiguration(request));
            }
            catch (Exception ex)
            {
                Log.WriteErrorLine("[OnvifCommunicationLayer] MediaClientCCR exception in AddVideoSourceConfiguration:");
                Log.WriteErrorLine(ex.ToString());

                CCRException = ex;
            }

            //Post the response or exception back to the calling port.
            if (CCRException != null)
            {
                // Only the exception object is posted; the log lines above carry the operation
                // name, which this message does not add.
                resultPort.Post(CCRException);
            }
            else
            {
                resultPort.Post(response);
            }

            yield break;
        }



        /// <summary>
        /// CCR way of invoking RemoveVideoSourceConfiguration()
        /// </summary>
        public PortSet<RemoveVideoSourceConfigurationResponse, Exception> RemoveVideoSourceConfigurationCcr(RemoveVideoSourceConfigurationRequest request)
        {
            PortSet<RemoveVideoSourceConfigurationResponse, Exception> resultPort = new PortSet<RemoveVideoSourceConfigurationResponse, Exception>();
            // Returns a port for a RemoveVideoSourceConfigurationResponse or an Exception; nothing
            // is thrown to the caller for service failures.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, RemoveVideoSourceConfigurationCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        private IEnumerator<ITask> RemoveVideoSourceConfigurationCcrInternal(RemoveVideoSourceConfigurationRequest request, PortSet<RemoveVideoSourceConfigurationResponse, Exception> resultPort)
        {
            RemoveVideoSourceConfigurationResponse response = null;
            Exception CCRException = null;

            try
            {
                MediaChannel MediaProxy = MediaChannelFactory.CreateChannel();
                // The channel used here is private to this run, so a fault on it cannot affect
                // channels other operations are using.
                response = InvokeAndClose(MediaProxy, p => p.RemoveVideoSourceConfiguration(request));
            }
            catch (Exception ex)
            {
                Log.WriteErrorLine("[OnvifCommunicationLayer] MediaClientCCR exception in RemoveVideoSourceConfiguration:");
                Log.WriteErrorLine(ex.ToString());

                CCRException = ex;
            }

            //Post the response or exception back to the calling port.
            if (CCRException != null)
            {
                resultPort.Post(CCRException);
            }
            else
            {
                resultPort.Post(response);
            }

            yield break;
        }



        /// <summary>
        /// CCR way of invoking AddAudioEncoderConfiguration()
        /// </summary>
        public PortSet<AddAudioEncoderConfigurationResponse, Exception> AddAudioEncoderConfigurationCcr(AddAudioEncoderConfigurationRequest request)
        {
            PortSet<AddAudioEncoderConfigurationResponse, Exception> resultPort = new PortSet<AddAudioEncoderConfigurationResponse, Exception>();
            // Scheduling is identical to the other ...Ccr methods; only the request, response and
            // service method types differ.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, AddAudioEncoderConfigurationCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        private IEnumerator<ITask> AddAudioEncoderConfigurationCcrInternal(AddAudioEncoderConfigurationRequest request, PortSet<AddAudioEncoderConfigurationResponse, Exception> resultPort)
        {
            AddAudioEncoderConfigurationResponse response = null;
            Exception CCRException = null;

            try
            {
                MediaChannel MediaProxy = MediaChannelFactory.CreateChannel();
                // If CreateChannel throws, InvokeAndClose is never entered, and no channel exists
                // to clean up.
                response = InvokeAndClose(MediaProxy, p => p.AddAudioEncoderConfiguration(request));
            }
            catch (Exception ex)
            {
                Log.WriteErrorLine("[OnvifCommunicationLayer] MediaClientCCR exception in AddAudioEncoderConfiguration:");
                Log.WriteErrorLine(ex.ToString());

                CCRException = ex;
            }

            //Post the response or exception back to the calling port.
            if (CCRException != null)
            {
                resultPort.Post(CCRException);
            }
            else
            {
                // The response is posted as the typed first port of the PortSet, which is what
                // lets a receiver tell success from failure by message type.
                resultPort.Post(response);
            }

            yield break;
        }


        /// <summary>
        /// CCR way of invoking RemoveAudioEncoderConfiguration()
        /// </summary>
        public PortSet<RemoveAudioEncoderConfigurationResponse, Exception> RemoveAudioEncoderConfigurationCcr(RemoveAudioEncoderConfigurationRequest request)
        {
            PortSet<RemoveAudioEncoderConfigurationResponse, Exception> resultPort = new PortSet<RemoveAudioEncoderConfigurationResponse, Exception>();
            // Returns immediately with a fresh port; the reply type is
            // RemoveAudioEncoderConfigurationResponse, and failures arrive as an Exception.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, RemoveAudioEncoderConfigurationCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        private IEnumerator<ITask> RemoveAudioEncoderConfigurationCcrInternal(RemoveAudioEncoderConfigurationRequest request, PortSet<RemoveAudioEncoderConfigurationResponse, Exception> resultPort)
        {
            RemoveAudioEncoderConfigurationResponse response = null;
            Exception CCRException = null;

            try
            {
                MediaChannel MediaProxy = MediaChannelFactory.CreateChannel();
                // The channel is closed, or aborted if faulted or if Close fails, before control
                // returns here, whether the call succeeded or not.
                response = InvokeAndClose(MediaProxy, p => p.RemoveAudioEncoderConfiguration(request));
            }
            catch (Exception ex)
            {
                Log.WriteErrorLine("[OnvifCommunicationLayer] MediaClientCCR exception in RemoveAudioEncoderConfiguration:");
                Log.WriteErrorLine(ex.ToString());

                CCRException = ex;
            }

            //Post the response or exception back to the calling port.
            if (CCRException != null)
            {
                // Because the exception is caught and posted, the iterator itself finishes
                // normally on both paths.
                resultPort.Post(CCRException);
            }
            else
            {
                resultPort.Post(response);
            }

            yield break;
        }



        /// <summary>
        /// CCR way of invoking AddAudioSourceConfiguration()
        /// </summary>
        public PortSet<AddAudioSourceConfigurationResponse, Exception> AddAudioSourceConfigurationCcr(AddAudioSourceConfigurationRequest request)
        {
            PortSet<AddAudioSourceConfigurationResponse, Exception> resultPort = new PortSet<AddAudioSourceConfigurationResponse, Exception>();
            // Same pattern: the port is returned first, and the work runs later on the dispatcher
            // queue through InvokeWithRetry.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, AddAudioSourceConfigurationCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        private IEnumerator<ITask> AddAudioSourceConfigurationCcrInternal(AddAudioSourceConfigurationRequest request, PortSet<AddAudioSourceConfigurationResponse, Exception> resultPort)
        {
            AddAudioSourceConfigurationResponse response = null;
            Exception CCRException = null;

            try
            {
                MediaChannel MediaProxy = MediaChannelFactory.CreateChannel();
                // One channel, one call. The lambda captures request, so the same request object
                // is sent each time this iterator runs.
                response = InvokeAndClose(MediaProxy, p => p.AddAudioSourceConfiguration(request));
            }
            catch (Exception ex)
            {
                Log.WriteErrorLine("[OnvifCommunicationLayer] MediaClientCCR exception in AddAudioSourceConfiguration:");
                Log.WriteErrorLine(ex.ToString());

                CCRException = ex;
            }

            //Post the response or exception back to the calling port.
            if (CCRException != null)
            {
                // The error branch is chosen only when the catch above assigned CCRException; a
                // successful call leaves it null.
                resultPort.Post(CCRException);
            }
            else
            {
                resultPort.Post(response);
            }

            yield break;
        }



        /// <summary>
        /// CCR way of invoking RemoveAudioSourceConfiguration()
        /// </summary>
        public PortSet<RemoveAudioSourceConfigurationResponse, Exception> RemoveAudioSourceConfigurationCcr(RemoveAudioSourceConfigurationRequest request)
        {
            PortSet<RemoveAudioSourceConfigurationResponse, Exception> resultPort = new PortSet<RemoveAudioSourceConfigurationResponse, Exception>();
            // Last operation of the set; like all the others, it returns a port that receives
            // either a RemoveAudioSourceConfigurationResponse or an Exception.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry(request, resultPort, RemoveAudioSourceConfigurationCcrInternal, DispatcherQueue)));
            return resultPort;
        }

        private IEnumerator<ITask> RemoveAudioSourceConfigurationCcrInternal(RemoveAudioSourceConfigurationRequest request, PortSet<RemoveAudioSourceConfigurationResponse, Exception> resultPort)
        {
            RemoveAudioSourceConfigurationResponse response = null;
            Exception CCRException = null;

            try
            {
                MediaChannel MediaProxy = MediaChannelFactory.CreateChannel();
                // The result of the call becomes the response only if the call returns normally;
                // an exception leaves response null and is handled by the catch below.
                response = InvokeAndClose(MediaProxy, p => p.RemoveAudioSourceConfiguration(request));
            }
            catch (Exception ex)
            {
                Log.WriteErrorLine("[OnvifCommunicationLayer] MediaClientCCR exception in RemoveAudioSourceConfiguration:");
                Log.WriteErrorLine(ex.ToString());

                CCRException = ex;
            }

            //Post the response or exception back to the calling port.
            if (CCRException != null)
            {
                resultPort.Post(CCRException);
            }
            else
            {
                // Posting the response here completes this run; the iterator then ends at yield
                // break with nothing more scheduled.
                resultPort.Post(response);
            }

            yield break;
        }
    }
}
