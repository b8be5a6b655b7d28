/*
 * Exposes each operation of an ONVIF Media2 service as a CCR PortSet, which later receives either
 * the unwrapped response body or an Exception. The constructor builds one WCF ChannelFactory from
 * the connect parameters and the service address, and every operation shares that factory and the
 * DispatcherQueue. Each public ...Ccr method wraps its request body in a message type and
 * schedules a SafeIterativeTask on the queue. That task hands the message, a fresh port and the
 * matching private ...CcrInternal iterator to CcrHelpers.InvokeWithRetry, and the public method
 * returns the port at once. Each iterator opens its own channel, yields an IterativeExecuteTask
 * around the Begin call, posts the outcome, then closes the channel or aborts it. Dispose closes
 * the factory, so operations must be issued while it is still open.
 */
using Microsoft.Ccr.Core;
using OnvifServicesLatest.Media2;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using UnitDriverBase;

using static UnitDriverBase.CcrHelpers;
using VideoSourceConfiguration = OnvifServicesLatest.VideoSourceConfiguration;
using ONVIFCommunicationLayer.ServiceWrappers;
using VideoEncoder2Configuration = OnvifServicesLatest.VideoEncoder2Configuration;
using AudioSourceConfiguration = OnvifServicesLatest.AudioSourceConfiguration;
using AudioEncoder2Configuration = OnvifServicesLatest.AudioEncoder2Configuration;
using VideoAnalyticsConfiguration = OnvifServicesLatest.VideoAnalyticsConfiguration;
using MetadataConfiguration = OnvifServicesLatest.MetadataConfiguration;
using AudioOutputConfiguration = OnvifServicesLatest.AudioOutputConfiguration;
using AudioDecoderConfiguration = OnvifServicesLatest.AudioDecoderConfiguration;
using VideoEncoder2ConfigurationOptions = OnvifServicesLatest.VideoEncoder2ConfigurationOptions;
using AudioEncoder2ConfigurationOptions = OnvifServicesLatest.AudioEncoder2ConfigurationOptions;

namespace ONVIFCommunicationLayer.Media2
{
    /// <summary>
    /// CCR-based Media 2.0 Client
    /// </summary>
    public class Media2ClientCcr : IDisposable
    {
        #region Constructors & Destructors
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dispatcherQueue">The dispatcher queue to be used.</param>
        /// <param name="connectParams">The connect parameters containing correct ONVIF camera URL and authorization data.</param>
        /// <param name="serviceAddress">The correct service address for this service.</param>
        /// <param name="useWSAddressing">If true, use WS-Addressing for the service request</param>
        public Media2ClientCcr(DispatcherQueue dispatcherQueue, OnvifConnectParams connectParams, string serviceAddress, bool useWSAddressing=false)
        {
            // The queue is stored first because every public method schedules its work on it. No
            // null check is made here, so a bad queue shows up only when an operation is
            // scheduled, not at construction.
            this.DispatcherQueue = dispatcherQueue;
            // ConnectParams and ServiceAddress are assigned before the factory is built because
            // the builder call reads these properties rather than the constructor arguments. If
            // the builder ran first, it would see their default null values.
            this.ConnectParams = connectParams;
            // The factory is built once, from the values held at this moment. Reassigning
            // ConnectParams or ServiceAddress later through their public setters does not change
            // the factory already built, and nothing in this class rebuilds it.
            this.ServiceAddress = serviceAddress;

            // Create the channel factory
            this.Media2ChannelFactory = ClientBuilder.BuildChannelFactory<Media2Channel>(ConnectParams, ServiceAddress, useWSAddressing);
        }
        /// <summary>
        /// Dispose pattern to properly clean all the unmanaged objects.
        /// </summary>
        public void Dispose()
        {
            // Passing true lets Dispose(bool) close the channel factory; the finalizer passes
            // false instead and leaves the factory alone.
            Dispose(true);
            // This comes after Dispose(true), so if closing the factory throws, this line is
            // skipped and the finalizer stays registered. After a clean dispose the finalizer has
            // nothing left to do, so it is removed from finalization.
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Internal dispose method which properly clean all the unmanaged objects.
        /// </summary>
        /// <param name="disposing"> Shows, if the resource disposing should be initiated or it is finalizer call. </param>
        private void Dispose(bool disposing)
        {
            // The flag makes repeat calls do nothing: a second Dispose, or the finalizer after an
            // earlier Dispose, skips the close entirely.
            if (!m_disposed)
            {
                // Only the explicit path touches the factory. From the finalizer the factory is
                // another managed object, which may already have been finalized, so nothing is
                // done with it there.
                if (disposing)
                {
                    // Guards against a factory that was never assigned, so disposal does not throw
                    // a NullReferenceException in that case.
                    if (Media2ChannelFactory != null)
                    {
                        // After Close, CreateChannel on this factory throws. Any ...Ccr call
                        // issued after disposal therefore fails inside its scheduled iterator
                        // rather than in the public method, and never reaches the device.
                        Media2ChannelFactory.Close();
                    }
                }
            }
            // The assignment sits outside the outer check, so it also runs on the finalizer path.
            // If Close threw above, it is never reached and the flag stays false.
            m_disposed = true;
        }
        /// <summary>
        /// Destructor
        /// </summary>
        ~Media2ClientCcr()
        {
            // The finalizer passes false, so only the flag is set and the channel factory is not
            // touched from the finalizer thread.
            Dispose(false);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the Media2 client service capabilities.
        /// </summary>
        /// <returns>Capability information indicating which features are supported by the Media2 service.</returns>
        public PortSet<GetServiceCapabilitiesResponse2, Exception> GetServiceCapabilitiesCcr(GetServiceCapabilities request)
        {
            // Each call gets its own PortSet, not shared with other calls. The iterator feeds it
            // with the capabilities body, which may be null, or with an Exception.
            PortSet<GetServiceCapabilitiesResponse2, Exception> resultPort = new PortSet<GetServiceCapabilitiesResponse2, Exception>();

            // Activation only queues the task. The lambda, the channel creation and the network
            // call all run later on a dispatcher thread, so this method does not block, and a
            // device or network failure never throws here.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // The body is wrapped in GetServiceCapabilitiesRequest, the message type that
                // BeginGetServiceCapabilities takes. CcrHelpers.InvokeWithRetry is handed that
                // message, the result port, the iterator method below and the queue, and it is the
                // helper that runs the iterator.
                return CcrHelpers.InvokeWithRetry(
                    new GetServiceCapabilitiesRequest(request),
                    resultPort,
                    GetServiceCapabilitiesCcrInternal,
                    DispatcherQueue
                );
            }));

            // The port is returned before any work has run. Callers must attach a receiver to it,
            // for example through Arbiter.Choice over its two sides, to get the outcome.
            return resultPort;
        }
        /// <summary>
        /// Runs one attempt as a CCR iterator. The yield suspends it while the asynchronous WCF
        /// call is in flight, and the code after the yield releases the channel once the outcome
        /// has been posted.
        /// </summary>
        private IEnumerator<ITask> GetServiceCapabilitiesCcrInternal(GetServiceCapabilitiesRequest request, PortSet<GetServiceCapabilitiesResponse2, Exception> resultPort)
        {
            // A new channel is created for each attempt from the shared factory. Concurrent
            // operations on one client never share a channel, and a channel that has faulted is
            // never used again.
            var serviceChannel = Media2ChannelFactory.CreateChannel();
            // Only the failure action below sets this flag; the code after the yield reads it to
            // choose between Close and Abort.
            bool failed = false;
            // The task receives the wrapped request, a function that starts the Begin call with
            // the task's callback, a success action and a failure action. On success the inner
            // GetServiceCapabilitiesResponse2 is posted. A null wrapper posts null on the success
            // side rather than an exception, so callers must expect a null response. On failure
            // the exception is posted and the flag is raised.
            yield return new IterativeExecuteTask<GetServiceCapabilitiesRequest, GetServiceCapabilitiesResponse>(
                request,
                callback => ((OnvifServicesLatest.Media2.Media2)serviceChannel).BeginGetServiceCapabilities(request, callback, null),
                result =>  { resultPort.Post( result != null ? result.GetServiceCapabilitiesResponse2 : null); },
                failureException => { resultPort.Post(failureException); failed = true; }
            );

            // The outcome has already been posted by now, so the caller may act on it before this
            // channel is released.
            if (!failed)
            {
                // Close shuts down a healthy channel gracefully. It is kept off the failure path
                // because Close on a faulted WCF channel throws.
                serviceChannel.Close();
            }
            else
            {
                // Abort tears the channel down at once without waiting. This is how a failed or
                // faulted channel is released without raising a second exception.
                serviceChannel.Abort();
            }
        }

        /// <summary>
        /// Creates a new profile
        /// </summary>
        /// <param name="request"><see cref="Media2.CreateProfile"/>The request message</param>
        /// <returns><see cref="CreateProfileResponse"/>Media profile</returns>
        public PortSet<CreateProfileResponse, Exception> CreateProfileCcr(CreateProfile request)
        {
            // The success side carries the CreateProfileResponse body taken out of the
            // CreateProfileResponse1 wrapper, not the wrapper itself.
            PortSet<CreateProfileResponse, Exception> resultPort = new PortSet<CreateProfileResponse, Exception>();

            // The work is queued rather than run inline, so the profile has not been requested yet
            // when this method returns.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // The CreateProfile body is wrapped in CreateProfileRequest, the message type that
                // BeginCreateProfile accepts, before it is handed to CcrHelpers.InvokeWithRetry
                // together with the port and the iterator.
                return CcrHelpers.InvokeWithRetry(
                    new CreateProfileRequest(request),
                    resultPort,
                    CreateProfileCcrInternal,
                    DispatcherQueue
                );
            }));

            // Returned before the device has been contacted; a caller that needs the created
            // profile must wait for the success side.
            return resultPort;
        }
        private IEnumerator<ITask> CreateProfileCcrInternal(CreateProfileRequest request, PortSet<CreateProfileResponse, Exception> resultPort)
        {
            // Each run of this iterator opens its own channel, so if the iterator is run again it
            // does not start from a channel that has faulted.
            var serviceChannel = Media2ChannelFactory.CreateChannel();
            bool failed = false;
            // Example: a CreateProfileResponse1 wrapper from the device is unwrapped to its
            // CreateProfileResponse and posted. A null wrapper posts null instead, which is
            // distinct from the exception path.
            yield return new IterativeExecuteTask<CreateProfileRequest, CreateProfileResponse1>(
                request,
                callback => ((OnvifServicesLatest.Media2.Media2)serviceChannel).BeginCreateProfile(request, callback, null),
                result =>  { resultPort.Post( result != null ? result.CreateProfileResponse : null); },
                failureException => { resultPort.Post(failureException); failed = true; }
            );

            // Close is chosen only when the failure action never ran during the yielded task.
            if (!failed)
            {
                serviceChannel.Close();
            }
            else
            {
                // After a failed CreateProfile the channel is aborted, avoiding the exception
                // Close would raise on a faulted channel.
                serviceChannel.Abort();
            }
        }

        /// <summary>
        /// Gets profiles based on the filter property
        /// </summary>
        /// <param name="request"><see cref="GetProfiles"/>The request message</param>
        /// <returns><see cref="MediaProfile"/>Media profiles</returns>
        public PortSet<MediaProfile[], Exception> GetProfilesCcr(GetProfiles request)
        {
            // The success side carries the MediaProfile array itself rather than a response
            // wrapper, so receivers read the profiles directly.
            PortSet<MediaProfile[], Exception> resultPort = new PortSet<MediaProfile[], Exception>();

            // Scheduled on the shared queue like every other operation; many GetProfiles calls can
            // be in flight at once, each with its own port.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // GetProfiles is wrapped in GetProfilesRequest, the message BeginGetProfiles
                // takes.
                return CcrHelpers.InvokeWithRetry(
                    new GetProfilesRequest(request),
                    resultPort,
                    GetProfilesCcrInternal,
                    DispatcherQueue
                );
            }));

            return resultPort;
        }
        /// <summary>
        /// Unlike CreateProfile, the posted value is an array: the GetProfilesResponse1 member of
        /// the GetProfilesResponse wrapper.
        /// </summary>
        private IEnumerator<ITask> GetProfilesCcrInternal(GetProfilesRequest request, PortSet<MediaProfile[], Exception> resultPort)
        {
            // A channel per attempt keeps this call independent of any other profile operation
            // running on the same factory.
            var serviceChannel = Media2ChannelFactory.CreateChannel();
            bool failed = false;
            // If the device returns a wrapper holding three profiles, that three-element array is
            // posted, and an empty array is posted as empty. A null wrapper and a wrapper with a
            // null array both post null, so receivers cannot tell those two cases apart.
            yield return new IterativeExecuteTask<GetProfilesRequest, GetProfilesResponse>(
                request,
                callback => ((OnvifServicesLatest.Media2.Media2)serviceChannel).BeginGetProfiles(request, callback, null),
                result =>  { resultPort.Post( result != null ? result.GetProfilesResponse1 : null); },
                failureException => { resultPort.Post(failureException); failed = true; }
            );

            // The flag is read only after the yielded task has handed control back to this
            // iterator.
            if (!failed)
            {
                serviceChannel.Close();
            }
            else
            {
                // Aborting on failure releases the channel immediately, whatever state the failed
                // call left it in.
                serviceChannel.Abort();
            }
        }

        /// <summary>
        /// Adds one or more Configurations to a profile
        /// </summary>
        /// <param name="request"><see cref="Media2.AddConfiguration"/>The request message</param>
        /// <returns><see cref="AddConfigurationResponse"/>The result message</returns>
        public PortSet<AddConfigurationResponse, Exception> AddConfigurationCcr(AddConfiguration request)
        {
            // Receives the AddConfigurationResponse body, or the Exception from a failed attempt.
            PortSet<AddConfigurationResponse, Exception> resultPort = new PortSet<AddConfigurationResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // AddConfiguration is wrapped in AddConfigurationRequest for
                // BeginAddConfiguration; the body itself is passed through unchanged.
                return CcrHelpers.InvokeWithRetry(
                    new AddConfigurationRequest(request),
                    resultPort,
                    AddConfigurationCcrInternal,
                    DispatcherQueue
                );
            }));

            // The port is returned at once; whether the configurations were added is known only
            // from what is later posted to it.
            return resultPort;
        }
        private IEnumerator<ITask> AddConfigurationCcrInternal(AddConfigurationRequest request, PortSet<AddConfigurationResponse, Exception> resultPort)
        {
            // The channel is created inside the iterator, not in the public method, so a failure
            // to create it occurs on the dispatcher thread.
            var serviceChannel = Media2ChannelFactory.CreateChannel();
            bool failed = false;
            // The response arrives as AddConfigurationResponse1, and its AddConfigurationResponse
            // member is what gets posted; a null wrapper posts null.
            yield return new IterativeExecuteTask<AddConfigurationRequest, AddConfigurationResponse1>(
                request,
                callback => ((OnvifServicesLatest.Media2.Media2)serviceChannel).BeginAddConfiguration(request, callback, null),
                result =>  { resultPort.Post( result != null ? result.AddConfigurationResponse : null); },
                failureException => { resultPort.Post(failureException); failed = true; }
            );

            // On success the channel is closed only after the response has been posted.
            if (!failed)
            {
                serviceChannel.Close();
            }
            else
            {
                // On failure the exception is already on the port before the channel is aborted.
                serviceChannel.Abort();
            }
        }

        /// <summary>
        /// Removes a specific Configuration from a given media profile. 
        /// </summary>
        /// <param name="request"><see cref="Media2.RemoveConfiguration"/>The request message</param>
        /// <returns><see cref="RemoveConfigurationResponse"/>The result message</returns>
        public PortSet<RemoveConfigurationResponse, Exception> RemoveConfigurationCcr(RemoveConfiguration request)
        {
            // The port's success type is RemoveConfigurationResponse, the body inside the
            // RemoveConfigurationResponse1 wrapper.
            PortSet<RemoveConfigurationResponse, Exception> resultPort = new PortSet<RemoveConfigurationResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // RemoveConfiguration is wrapped in RemoveConfigurationRequest before being handed
                // to CcrHelpers.InvokeWithRetry with this port and the iterator below.
                return CcrHelpers.InvokeWithRetry(
                    new RemoveConfigurationRequest(request),
                    resultPort,
                    RemoveConfigurationCcrInternal,
                    DispatcherQueue
                );
            }));

            return resultPort;
        }
        private IEnumerator<ITask> RemoveConfigurationCcrInternal(RemoveConfigurationRequest request, PortSet<RemoveConfigurationResponse, Exception> resultPort)
        {
            // The shared factory is used only to create a channel; all per-call state stays in
            // this iterator.
            var serviceChannel = Media2ChannelFactory.CreateChannel();
            bool failed = false;
            // Success posts the inner RemoveConfigurationResponse, or null when no wrapper came
            // back; failure posts the exception and raises the flag.
            yield return new IterativeExecuteTask<RemoveConfigurationRequest, RemoveConfigurationResponse1>(
                request,
                callback => ((OnvifServicesLatest.Media2.Media2)serviceChannel).BeginRemoveConfiguration(request, callback, null),
                result =>  { resultPort.Post( result != null ? result.RemoveConfigurationResponse : null); },
                failureException => { resultPort.Post(failureException); failed = true; }
            );

            // Same release rule as every operation here: Close after success, Abort after failure.
            if (!failed)
            {
                serviceChannel.Close();
            }
            else
            {
                // Abort keeps a failed removal from leaving an open or faulted channel behind.
                serviceChannel.Abort();
            }
        }

        /// <summary>
        /// Deletes a profile.
        /// </summary>
        /// <param name="request"><see cref="Media2.DeleteProfile"/>The request message.</param>
        /// <returns><see cref="DeleteProfileResponse"/>The result message.</returns>
        public PortSet<DeleteProfileResponse, Exception> DeleteProfileCcr(DeleteProfile request)
        {
            // Receives the DeleteProfileResponse body or an Exception.
            PortSet<DeleteProfileResponse, Exception> resultPort = new PortSet<DeleteProfileResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // DeleteProfile is wrapped in DeleteProfileRequest, the message BeginDeleteProfile
                // takes.
                return CcrHelpers.InvokeWithRetry(
                    new DeleteProfileRequest(request),
                    resultPort,
                    DeleteProfileCcrInternal,
                    DispatcherQueue
                );
            }));

            // Returned before the delete is sent; callers must not assume the profile is gone
            // until the success side fires.
            return resultPort;
        }
        private IEnumerator<ITask> DeleteProfileCcrInternal(DeleteProfileRequest request, PortSet<DeleteProfileResponse, Exception> resultPort)
        {
            // Each deletion gets its own channel from the shared factory.
            var serviceChannel = Media2ChannelFactory.CreateChannel();
            bool failed = false;
            // The DeleteProfileResponse1 wrapper is unwrapped to its DeleteProfileResponse; a null
            // wrapper posts null.
            yield return new IterativeExecuteTask<DeleteProfileRequest, DeleteProfileResponse1>(
                request,
                callback => ((OnvifServicesLatest.Media2.Media2)serviceChannel).BeginDeleteProfile(request, callback, null),
                result =>  { resultPort.Post( result != null ? result.DeleteProfileResponse : null); },
                failureException => { resultPort.Post(failureException); failed = true; }
            );

            // The failure action runs during the yielded task, so the flag already holds its final
            // value here.
            if (!failed)
            {
                serviceChannel.Close();
            }
            else
            {
                // The channel is aborted, not closed, after a failed delete.
                serviceChannel.Abort();
            }
        }

        /// <summary>
        /// Get-The video source configurations
        /// </summary>
        /// <param name="request"><see cref="Media2.GetConfiguration"/>The request message</param>
        /// <returns><see cref="VideoSourceConfiguration"/>Video source configurations</returns>
        public PortSet<VideoSourceConfiguration[], Exception> GetVideoSourceConfigurationsCcr(GetConfiguration request)
        {
            // VideoSourceConfiguration here is the OnvifServicesLatest type selected by the alias
            // at the top of the file, and the port carries an array of it.
            PortSet<VideoSourceConfiguration[], Exception> resultPort = new PortSet<VideoSourceConfiguration[], Exception>();

            // Queued on the shared dispatcher like the other configuration getters, so several can
            // run at once.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // The generic GetConfiguration body is wrapped in
                // GetVideoSourceConfigurationsRequest. That message type, not the body, is what
                // selects the video source variant of the operation.
                return CcrHelpers.InvokeWithRetry(
                    new GetVideoSourceConfigurationsRequest(request),
                    resultPort,
                    GetVideoSourceConfigurationsCcrInternal,
                    DispatcherQueue
                );
            }));

            return resultPort;
        }
        /// <summary>
        /// This iterator and the seven that follow it share one shape and differ only in the
        /// message, the Begin method and the wrapper member that holds the array.
        /// </summary>
        private IEnumerator<ITask> GetVideoSourceConfigurationsCcrInternal(GetVideoSourceConfigurationsRequest request, PortSet<VideoSourceConfiguration[], Exception> resultPort)
        {
            // A fresh channel per attempt keeps this query separate from any other operation on
            // the factory.
            var serviceChannel = Media2ChannelFactory.CreateChannel();
            bool failed = false;
            // The array is read from GetVideoSourceConfigurationsResponse1 on the wrapper.
            // Example: a wrapper with two configurations posts that two-element array, and a null
            // wrapper posts null.
            yield return new IterativeExecuteTask<GetVideoSourceConfigurationsRequest, GetVideoSourceConfigurationsResponse>(
                request,
                callback => ((OnvifServicesLatest.Media2.Media2)serviceChannel).BeginGetVideoSourceConfigurations(request, callback, null),
                result =>  { resultPort.Post( result != null ? result.GetVideoSourceConfigurationsResponse1 : null); },
                failureException => { resultPort.Post(failureException); failed = true; }
            );

            // Close runs only after a successful post.
            if (!failed)
            {
                serviceChannel.Close();
            }
            else
            {
                // Abort runs after the exception has been posted.
                serviceChannel.Abort();
            }
        }

        /// <summary>
        /// Get-The video encoder configurations
        /// </summary>
        /// <param name="request"><see cref="Media2.GetConfiguration"/>The request message</param>
        /// <returns><see cref="VideoEncoder2Configuration"/>Video encoder configurations</returns>
        public PortSet<VideoEncoder2Configuration[], Exception> GetVideoEncoderConfigurationsCcr(GetConfiguration request)
        {
            // The port carries VideoEncoder2Configuration objects, the OnvifServicesLatest type
            // chosen by the alias above.
            PortSet<VideoEncoder2Configuration[], Exception> resultPort = new PortSet<VideoEncoder2Configuration[], Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // The same GetConfiguration body is wrapped in
                // GetVideoEncoderConfigurationsRequest, which routes it to
                // BeginGetVideoEncoderConfigurations.
                return CcrHelpers.InvokeWithRetry(
                    new GetVideoEncoderConfigurationsRequest(request),
                    resultPort,
                    GetVideoEncoderConfigurationsCcrInternal,
                    DispatcherQueue
                );
            }));

            // Returned immediately; the encoder array arrives later on the success side.
            return resultPort;
        }
        private IEnumerator<ITask> GetVideoEncoderConfigurationsCcrInternal(GetVideoEncoderConfigurationsRequest request, PortSet<VideoEncoder2Configuration[], Exception> resultPort)
        {
            // The channel is owned by this iterator and released by it, whichever way the call
            // ends.
            var serviceChannel = Media2ChannelFactory.CreateChannel();
            bool failed = false;
            // The posted array is GetVideoEncoderConfigurationsResponse1 from the wrapper, or null
            // when the wrapper itself is null.
            yield return new IterativeExecuteTask<GetVideoEncoderConfigurationsRequest, GetVideoEncoderConfigurationsResponse>(
                request,
                callback => ((OnvifServicesLatest.Media2.Media2)serviceChannel).BeginGetVideoEncoderConfigurations(request, callback, null),
                result =>  { resultPort.Post( result != null ? result.GetVideoEncoderConfigurationsResponse1 : null); },
                failureException => { resultPort.Post(failureException); failed = true; }
            );

            // Choosing between Close and Abort depends on the flag that only the failure action
            // sets.
            if (!failed)
            {
                serviceChannel.Close();
            }
            else
            {
                // On failure the channel is aborted so that no exception is raised while releasing
                // it.
                serviceChannel.Abort();
            }
        }

        /// <summary>
        /// Get-The audio source configurations
        /// </summary>
        /// <param name="request"><see cref="Media2.GetConfiguration"/>The request message</param>
        /// <returns><see cref="AudioSourceConfiguration"/>Audio source configurations</returns>
        public PortSet<AudioSourceConfiguration[], Exception> GetAudioSourceConfigurationsCcr(GetConfiguration request)
        {
            // The port carries AudioSourceConfiguration objects from OnvifServicesLatest, as
            // chosen by the alias above.
            PortSet<AudioSourceConfiguration[], Exception> resultPort = new PortSet<AudioSourceConfiguration[], Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // GetConfiguration is wrapped in GetAudioSourceConfigurationsRequest for the audio
                // source variant.
                return CcrHelpers.InvokeWithRetry(
                    new GetAudioSourceConfigurationsRequest(request),
                    resultPort,
                    GetAudioSourceConfigurationsCcrInternal,
                    DispatcherQueue
                );
            }));

            // The caller gets the port before the request has been sent.
            return resultPort;
        }
        private IEnumerator<ITask> GetAudioSourceConfigurationsCcrInternal(GetAudioSourceConfigurationsRequest request, PortSet<AudioSourceConfiguration[], Exception> resultPort)
        {
            // Each attempt opens and releases its own channel.
            var serviceChannel = Media2ChannelFactory.CreateChannel();
            bool failed = false;
            // The GetAudioSourceConfigurationsResponse1 array is taken from the wrapper and
            // posted, or null if no wrapper came back.
            yield return new IterativeExecuteTask<GetAudioSourceConfigurationsRequest, GetAudioSourceConfigurationsResponse>(
                request,
                callback => ((OnvifServicesLatest.Media2.Media2)serviceChannel).BeginGetAudioSourceConfigurations(request, callback, null),
                result =>  { resultPort.Post( result != null ? result.GetAudioSourceConfigurationsResponse1 : null); },
                failureException => { resultPort.Post(failureException); failed = true; }
            );

            // Close is used only when no exception was posted.
            if (!failed)
            {
                serviceChannel.Close();
            }
            else
            {
                // Abort follows a posted exception.
                serviceChannel.Abort();
            }
        }

        /// <summary>
        /// Get-The audio encoder configurations
        /// </summary>
        /// <param name="request"><see cref="Media2.GetConfiguration"/>The request message</param>
        /// <returns><see cref="AudioEncoder2Configuration"/>Audio encoder configurations</returns>
        public PortSet<AudioEncoder2Configuration[], Exception> GetAudioEncoderConfigurationsCcr(GetConfiguration request)
        {
            // The port carries AudioEncoder2Configuration objects, the OnvifServicesLatest type
            // selected by the alias above.
            PortSet<AudioEncoder2Configuration[], Exception> resultPort = new PortSet<AudioEncoder2Configuration[], Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // GetConfiguration is wrapped in GetAudioEncoderConfigurationsRequest, the message
                // BeginGetAudioEncoderConfigurations takes.
                return CcrHelpers.InvokeWithRetry(
                    new GetAudioEncoderConfigurationsRequest(request),
                    resultPort,
                    GetAudioEncoderConfigurationsCcrInternal,
                    DispatcherQueue
                );
            }));

            // Returned before any network work has started.
            return resultPort;
        }
        private IEnumerator<ITask> GetAudioEncoderConfigurationsCcrInternal(GetAudioEncoderConfigurationsRequest request, PortSet<AudioEncoder2Configuration[], Exception> resultPort)
        {
            // The channel comes from the shared factory, which must still be open at this point.
            var serviceChannel = Media2ChannelFactory.CreateChannel();
            bool failed = false;
            // Success posts GetAudioEncoderConfigurationsResponse1 from the wrapper; a null
            // wrapper posts null on the success side.
            yield return new IterativeExecuteTask<GetAudioEncoderConfigurationsRequest, GetAudioEncoderConfigurationsResponse>(
                request,
                callback => ((OnvifServicesLatest.Media2.Media2)serviceChannel).BeginGetAudioEncoderConfigurations(request, callback, null),
                result =>  { resultPort.Post( result != null ? result.GetAudioEncoderConfigurationsResponse1 : null); },
                failureException => { resultPort.Post(failureException); failed = true; }
            );

            // A clean outcome leads to a graceful Close.
            if (!failed)
            {
                serviceChannel.Close();
            }
            else
            {
                // A failed outcome leads to an immediate Abort.
                serviceChannel.Abort();
            }
        }

        /// <summary>
        /// Get-The video analytics configurations
        /// </summary>
        /// <param name="request"><see cref="Media2.GetConfiguration"/>The request message</param>
        /// <returns><see cref="VideoAnalyticsConfiguration"/>Video analytics configurations</returns>
        public PortSet<VideoAnalyticsConfiguration[], Exception> GetAnalyticsConfigurationsCcr(GetConfiguration request)
        {
            // The port carries VideoAnalyticsConfiguration objects, the OnvifServicesLatest type
            // selected by the alias above, even though the operation name speaks only of analytics
            // configurations.
            PortSet<VideoAnalyticsConfiguration[], Exception> resultPort = new PortSet<VideoAnalyticsConfiguration[], Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // GetConfiguration is wrapped in GetAnalyticsConfigurationsRequest, which routes
                // it to BeginGetAnalyticsConfigurations.
                return CcrHelpers.InvokeWithRetry(
                    new GetAnalyticsConfigurationsRequest(request),
                    resultPort,
                    GetAnalyticsConfigurationsCcrInternal,
                    DispatcherQueue
                );
            }));

            // The port is handed back at once for the caller to receive on.
            return resultPort;
        }
        private IEnumerator<ITask> GetAnalyticsConfigurationsCcrInternal(GetAnalyticsConfigurationsRequest request, PortSet<VideoAnalyticsConfiguration[], Exception> resultPort)
        {
            // One channel per attempt, created here and released below.
            var serviceChannel = Media2ChannelFactory.CreateChannel();
            bool failed = false;
            // The array posted is GetAnalyticsConfigurationsResponse1 from the wrapper, or null
            // when there is no wrapper.
            yield return new IterativeExecuteTask<GetAnalyticsConfigurationsRequest, GetAnalyticsConfigurationsResponse>(
                request,
                callback => ((OnvifServicesLatest.Media2.Media2)serviceChannel).BeginGetAnalyticsConfigurations(request, callback, null),
                result =>  { resultPort.Post( result != null ? result.GetAnalyticsConfigurationsResponse1 : null); },
                failureException => { resultPort.Post(failureException); failed = true; }
            );

            // Close only when the failure action did not run.
            if (!failed)
            {
                serviceChannel.Close();
            }
            else
            {
                // Abort after a failure, so releasing the channel does not throw.
                serviceChannel.Abort();
            }
        }

        /// <summary>
        /// Get-The metadata configurations
        /// </summary>
        /// <param name="request"><see cref="Media2.GetConfiguration"/>The request message</param>
        /// <returns><see cref="MetadataConfiguration"/>Metadata configurations</returns>
        public PortSet<MetadataConfiguration[], Exception> GetMetadataConfigurationsCcr(GetConfiguration request)
        {
            // The port carries MetadataConfiguration objects from OnvifServicesLatest, as chosen
            // by the alias above.
            PortSet<MetadataConfiguration[], Exception> resultPort = new PortSet<MetadataConfiguration[], Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // GetConfiguration is wrapped in GetMetadataConfigurationsRequest for the metadata
                // variant.
                return CcrHelpers.InvokeWithRetry(
                    new GetMetadataConfigurationsRequest(request),
                    resultPort,
                    GetMetadataConfigurationsCcrInternal,
                    DispatcherQueue
                );
            }));

            // Returned before the query has run.
            return resultPort;
        }
        private IEnumerator<ITask> GetMetadataConfigurationsCcrInternal(GetMetadataConfigurationsRequest request, PortSet<MetadataConfiguration[], Exception> resultPort)
        {
            // A separate channel keeps this query apart from other calls on the shared factory.
            var serviceChannel = Media2ChannelFactory.CreateChannel();
            bool failed = false;
            // GetMetadataConfigurationsResponse1 is posted from the wrapper; a null wrapper posts
            // null.
            yield return new IterativeExecuteTask<GetMetadataConfigurationsRequest, GetMetadataConfigurationsResponse>(
                request,
                callback => ((OnvifServicesLatest.Media2.Media2)serviceChannel).BeginGetMetadataConfigurations(request, callback, null),
                result =>  { resultPort.Post( result != null ? result.GetMetadataConfigurationsResponse1 : null); },
                failureException => { resultPort.Post(failureException); failed = true; }
            );

            // Close after success.
            if (!failed)
            {
                serviceChannel.Close();
            }
            else
            {
                // Abort after failure.
                serviceChannel.Abort();
            }
        }

        /// <summary>
        /// Get-The audio output configurations
        /// </summary>
        /// <param name="request"><see cref="Media2.GetConfiguration"/>The request message</param>
        /// <returns><see cref="AudioOutputConfiguration"/>Audio output configurations</returns>
        public PortSet<AudioOutputConfiguration[], Exception> GetAudioOutputConfigurationsCcr(GetConfiguration request)
        {
            // The port carries AudioOutputConfiguration objects, the OnvifServicesLatest type
            // selected by the alias above.
            PortSet<AudioOutputConfiguration[], Exception> resultPort = new PortSet<AudioOutputConfiguration[], Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // GetConfiguration is wrapped in GetAudioOutputConfigurationsRequest, the message
                // that BeginGetAudioOutputConfigurations takes.
                return CcrHelpers.InvokeWithRetry(
                    new GetAudioOutputConfigurationsRequest(request),
                    resultPort,
                    GetAudioOutputConfigurationsCcrInternal,
                    DispatcherQueue
                );
            }));

            // Returned immediately; the result arrives asynchronously.
            return resultPort;
        }
        private IEnumerator<ITask> GetAudioOutputConfigurationsCcrInternal(GetAudioOutputConfigurationsRequest request, PortSet<AudioOutputConfiguration[], Exception> resultPort)
        {
            // A channel is created per attempt from the shared factory.
            var serviceChannel = Media2ChannelFactory.CreateChannel();
            bool failed = false;
            // The GetAudioOutputConfigurationsResponse1 array is unwrapped and posted, or null if
            // the wrapper is null.
            yield return new IterativeExecuteTask<GetAudioOutputConfigurationsRequest, GetAudioOutputConfigurationsResponse>(
                request,
                callback => ((OnvifServicesLatest.Media2.Media2)serviceChannel).BeginGetAudioOutputConfigurations(request, callback, null),
                result =>  { resultPort.Post( result != null ? result.GetAudioOutputConfigurationsResponse1 : null); },
                failureException => { resultPort.Post(failureException); failed = true; }
            );

            // The flag decides how the channel is released.
            if (!failed)
            {
                serviceChannel.Close();
            }
            else
            {
                // A faulted or failed channel is aborted rather than closed.
                serviceChannel.Abort();
            }
        }

        /// <summary>
        /// Get-The audio decoder configurations
        /// </summary>
        /// <param name="request"><see cref="Media2.GetConfiguration"/>The request message</param>
        /// <returns><see cref="AudioDecoderConfiguration"/>Audio decoder configurations</returns>
        public PortSet<AudioDecoderConfiguration[], Exception> GetAudioDecoderConfigurationsCcr(GetConfiguration request)
        {
            // The port carries AudioDecoderConfiguration objects from OnvifServicesLatest, as
            // chosen by the alias above.
            PortSet<AudioDecoderConfiguration[], Exception> resultPort = new PortSet<AudioDecoderConfiguration[], Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // GetConfiguration is wrapped in GetAudioDecoderConfigurationsRequest; this is the
                // last of the getters that share the GetConfiguration body.
                return CcrHelpers.InvokeWithRetry(
                    new GetAudioDecoderConfigurationsRequest(request),
                    resultPort,
                    GetAudioDecoderConfigurationsCcrInternal,
                    DispatcherQueue
                );
            }));

            // Returned before any response exists.
            return resultPort;
        }
        private IEnumerator<ITask> GetAudioDecoderConfigurationsCcrInternal(GetAudioDecoderConfigurationsRequest request, PortSet<AudioDecoderConfiguration[], Exception> resultPort)
        {
            // A fresh channel is used for this attempt.
            var serviceChannel = Media2ChannelFactory.CreateChannel();
            bool failed = false;
            // The GetAudioDecoderConfigurationsResponse1 array is posted, or null when no wrapper
            // came back.
            yield return new IterativeExecuteTask<GetAudioDecoderConfigurationsRequest, GetAudioDecoderConfigurationsResponse>(
                request,
                callback => ((OnvifServicesLatest.Media2.Media2)serviceChannel).BeginGetAudioDecoderConfigurations(request, callback, null),
                result =>  { resultPort.Post( result != null ? result.GetAudioDecoderConfigurationsResponse1 : null); },
                failureException => { resultPort.Post(failureException); failed = true; }
            );

            // Close on success.
            if (!failed)
            {
                serviceChannel.Close();
            }
            else
            {
                // Abort on failure.
                serviceChannel.Abort();
            }
        }

        /// <summary>
        /// Set-The video source configurations
        /// </summary>
        /// <param name="request"><see cref="Media2.SetVideoSourceConfiguration"/>The request message</param>
        /// <returns><see cref="SetConfigurationResponse"/>The result message</returns>
        public PortSet<SetConfigurationResponse, Exception> SetVideoSourceConfigurationCcr(SetVideoSourceConfiguration request)
        {
            // All the Set...Configuration operations, SetOSD and DeleteOSD post the same
            // SetConfigurationResponse type, so a receiver can tell them apart only by the port it
            // waits on.
            PortSet<SetConfigurationResponse, Exception> resultPort = new PortSet<SetConfigurationResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // SetVideoSourceConfiguration is wrapped in SetVideoSourceConfigurationRequest for
                // BeginSetVideoSourceConfiguration.
                return CcrHelpers.InvokeWithRetry(
                    new SetVideoSourceConfigurationRequest(request),
                    resultPort,
                    SetVideoSourceConfigurationCcrInternal,
                    DispatcherQueue
                );
            }));

            // The port is returned before the change reaches the device; success is known only
            // once SetConfigurationResponse is posted.
            return resultPort;
        }
        /// <summary>
        /// This is the first of the setters whose response wrapper type is
        /// SetVideoSourceConfigurationResponse.
        /// </summary>
        private IEnumerator<ITask> SetVideoSourceConfigurationCcrInternal(SetVideoSourceConfigurationRequest request, PortSet<SetConfigurationResponse, Exception> resultPort)
        {
            // Each set operation uses its own channel, so two changes sent at once do not share
            // one.
            var serviceChannel = Media2ChannelFactory.CreateChannel();
            bool failed = false;
            // The wrapper's SetConfigurationResponse member is posted. A null wrapper posts null
            // on the success side, which a receiver could otherwise read as success without a
            // body.
            yield return new IterativeExecuteTask<SetVideoSourceConfigurationRequest, SetVideoSourceConfigurationResponse>(
                request,
                callback => ((OnvifServicesLatest.Media2.Media2)serviceChannel).BeginSetVideoSourceConfiguration(request, callback, null),
                result =>  { resultPort.Post( result != null ? result.SetConfigurationResponse : null); },
                failureException => { resultPort.Post(failureException); failed = true; }
            );

            // Close after the posted success.
            if (!failed)
            {
                serviceChannel.Close();
            }
            else
            {
                // Abort after the posted exception.
                serviceChannel.Abort();
            }
        }

        /// <summary>
        /// Set-The video encoder configurations
        /// </summary>
        /// <param name="request"><see cref="Media2.SetVideoEncoderConfiguration"/>The request message</param>
        /// <returns><see cref="SetConfigurationResponse"/>The result message</returns>
        public PortSet<SetConfigurationResponse, Exception> SetVideoEncoderConfigurationCcr(SetVideoEncoderConfiguration request)
        {
            // The success type matches the other setters: SetConfigurationResponse.
            PortSet<SetConfigurationResponse, Exception> resultPort = new PortSet<SetConfigurationResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // SetVideoEncoderConfiguration is wrapped in SetVideoEncoderConfigurationRequest,
                // the message BeginSetVideoEncoderConfiguration takes.
                return CcrHelpers.InvokeWithRetry(
                    new SetVideoEncoderConfigurationRequest(request),
                    resultPort,
                    SetVideoEncoderConfigurationCcrInternal,
                    DispatcherQueue
                );
            }));

            // Returned immediately, before the encoder settings are sent.
            return resultPort;
        }
        private IEnumerator<ITask> SetVideoEncoderConfigurationCcrInternal(SetVideoEncoderConfigurationRequest request, PortSet<SetConfigurationResponse, Exception> resultPort)
        {
            // The channel is opened here and released at the end of this iterator.
            var serviceChannel = Media2ChannelFactory.CreateChannel();
            bool failed = false;
            // The task is typed with the same wrapper as the video source setter,
            // SetVideoSourceConfigurationResponse, and its SetConfigurationResponse member is what
            // gets posted; null is posted when no wrapper came back.
            yield return new IterativeExecuteTask<SetVideoEncoderConfigurationRequest, SetVideoSourceConfigurationResponse>(
                request,
                callback => ((OnvifServicesLatest.Media2.Media2)serviceChannel).BeginSetVideoEncoderConfiguration(request, callback, null),
                result =>  { resultPort.Post( result != null ? result.SetConfigurationResponse : null); },
                failureException => { resultPort.Post(failureException); failed = true; }
            );

            // Close only if no exception was posted.
            if (!failed)
            {
                serviceChannel.Close();
            }
            else
            {
                // Abort otherwise.
                serviceChannel.Abort();
            }
        }

        /// <summary>
        /// Set-The audio source configurations
        /// </summary>
        /// <param name="request"><see cref="Media2.SetAudioSourceConfiguration"/>The request message</param>
        /// <returns><see cref="SetConfigurationResponse"/>The result message</returns>
        public PortSet<SetConfigurationResponse, Exception> SetAudioSourceConfigurationCcr(SetAudioSourceConfiguration request)
        {
            // The port success type is the shared SetConfigurationResponse.
            PortSet<SetConfigurationResponse, Exception> resultPort = new PortSet<SetConfigurationResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // SetAudioSourceConfiguration is wrapped in SetAudioSourceConfigurationRequest
                // before being handed to the helper.
                return CcrHelpers.InvokeWithRetry(
                    new SetAudioSourceConfigurationRequest(request),
                    resultPort,
                    SetAudioSourceConfigurationCcrInternal,
                    DispatcherQueue
                );
            }));

            // The caller receives the port right away.
            return resultPort;
        }
        private IEnumerator<ITask> SetAudioSourceConfigurationCcrInternal(SetAudioSourceConfigurationRequest request, PortSet<SetConfigurationResponse, Exception> resultPort)
        {
            // A channel per attempt, created from the shared factory.
            var serviceChannel = Media2ChannelFactory.CreateChannel();
            bool failed = false;
            // As in the other setters, the task is typed with the
            // SetVideoSourceConfigurationResponse wrapper and posts its SetConfigurationResponse
            // member, or null.
            yield return new IterativeExecuteTask<SetAudioSourceConfigurationRequest, SetVideoSourceConfigurationResponse>(
                request,
                callback => ((OnvifServicesLatest.Media2.Media2)serviceChannel).BeginSetAudioSourceConfiguration(request, callback, null),
                result =>  { resultPort.Post( result != null ? result.SetConfigurationResponse : null); },
                failureException => { resultPort.Post(failureException); failed = true; }
            );

            // Graceful Close after success.
            if (!failed)
            {
                serviceChannel.Close();
            }
            else
            {
                // Immediate Abort after failure.
                serviceChannel.Abort();
            }
        }

        /// <summary>
        /// Set-The audio encoder configurations
        /// </summary>
        /// <param name="request"><see cref="Media2.SetAudioEncoderConfiguration"/>The request message</param>
        /// <returns><see cref="SetConfigurationResponse"/>The result message</returns>
        public PortSet<SetConfigurationResponse, Exception> SetAudioEncoderConfigurationCcr(SetAudioEncoderConfiguration request)
        {
            // The success side is SetConfigurationResponse, the same as the other setters.
            PortSet<SetConfigurationResponse, Exception> resultPort = new PortSet<SetConfigurationResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // SetAudioEncoderConfiguration is wrapped in SetAudioEncoderConfigurationRequest
                // for BeginSetAudioEncoderConfiguration.
                return CcrHelpers.InvokeWithRetry(
                    new SetAudioEncoderConfigurationRequest(request),
                    resultPort,
                    SetAudioEncoderConfigurationCcrInternal,
                    DispatcherQueue
                );
            }));

            // Returned before the request is sent.
            return resultPort;
        }
        private IEnumerator<ITask> SetAudioEncoderConfigurationCcrInternal(SetAudioEncoderConfigurationRequest request, PortSet<SetConfigurationResponse, Exception> resultPort)
        {
            // The channel belongs to this attempt only.
            var serviceChannel = Media2ChannelFactory.CreateChannel();
            bool failed = false;
            // The SetVideoSourceConfigurationResponse wrapper's SetConfigurationResponse is posted
            // on success; the exception is posted on failure, and the flag is raised.
            yield return new IterativeExecuteTask<SetAudioEncoderConfigurationRequest, SetVideoSourceConfigurationResponse>(
                request,
                callback => ((OnvifServicesLatest.Media2.Media2)serviceChannel).BeginSetAudioEncoderConfiguration(request, callback, null),
                result =>  { resultPort.Post( result != null ? result.SetConfigurationResponse : null); },
                failureException => { resultPort.Post(failureException); failed = true; }
            );

            // The flag has its final value once the yielded task hands control back.
            if (!failed)
            {
                serviceChannel.Close();
            }
            else
            {
                // Abort releases the channel after a failure.
                serviceChannel.Abort();
            }
        }

        /// <summary>
        /// Set-The metadata configurations
        /// </summary>
        /// <param name="request"><see cref="Media2.SetMetadataConfiguration"/>The request message</param>
        /// <returns><see cref="SetConfigurationResponse"/>The result message</returns>
        public PortSet<SetConfigurationResponse, Exception> SetMetadataConfigurationCcr(SetMetadataConfiguration request)
        {
            // The success side is the shared SetConfigurationResponse.
            PortSet<SetConfigurationResponse, Exception> resultPort = new PortSet<SetConfigurationResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // SetMetadataConfiguration is wrapped in SetMetadataConfigurationRequest, the
                // message BeginSetMetadataConfiguration takes.
                return CcrHelpers.InvokeWithRetry(
                    new SetMetadataConfigurationRequest(request),
                    resultPort,
                    SetMetadataConfigurationCcrInternal,
                    DispatcherQueue
                );
            }));

            // Returned immediately; the change is not yet applied.
            return resultPort;
        }
        private IEnumerator<ITask> SetMetadataConfigurationCcrInternal(SetMetadataConfigurationRequest request, PortSet<SetConfigurationResponse, Exception> resultPort)
        {
            // A fresh channel for this attempt.
            var serviceChannel = Media2ChannelFactory.CreateChannel();
            bool failed = false;
            // The SetConfigurationResponse member of the SetVideoSourceConfigurationResponse
            // wrapper is posted, or null.
            yield return new IterativeExecuteTask<SetMetadataConfigurationRequest, SetVideoSourceConfigurationResponse>(
                request,
                callback => ((OnvifServicesLatest.Media2.Media2)serviceChannel).BeginSetMetadataConfiguration(request, callback, null),
                result =>  { resultPort.Post( result != null ? result.SetConfigurationResponse : null); },
                failureException => { resultPort.Post(failureException); failed = true; }
            );

            // Close on success.
            if (!failed)
            {
                serviceChannel.Close();
            }
            else
            {
                // Abort on failure.
                serviceChannel.Abort();
            }
        }

        /// <summary>
        /// Set-The audio output configurations
        /// </summary>
        /// <param name="request"><see cref="Media2.SetAudioOutputConfiguration"/>The request message</param>
        /// <returns><see cref="SetConfigurationResponse"/>The result message</returns>
        public PortSet<SetConfigurationResponse, Exception> SetAudioOutputConfigurationCcr(SetAudioOutputConfiguration request)
        {
            // The success side is SetConfigurationResponse, as for every setter.
            PortSet<SetConfigurationResponse, Exception> resultPort = new PortSet<SetConfigurationResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // SetAudioOutputConfiguration is wrapped in SetAudioOutputConfigurationRequest for
                // BeginSetAudioOutputConfiguration.
                return CcrHelpers.InvokeWithRetry(
                    new SetAudioOutputConfigurationRequest(request),
                    resultPort,
                    SetAudioOutputConfigurationCcrInternal,
                    DispatcherQueue
                );
            }));

            // Returned before any reply exists.
            return resultPort;
        }
        private IEnumerator<ITask> SetAudioOutputConfigurationCcrInternal(SetAudioOutputConfigurationRequest request, PortSet<SetConfigurationResponse, Exception> resultPort)
        {
            // The channel is created here and released below.
            var serviceChannel = Media2ChannelFactory.CreateChannel();
            bool failed = false;
            // Success posts the wrapper's SetConfigurationResponse, or null; failure posts the
            // exception and raises the flag.
            yield return new IterativeExecuteTask<SetAudioOutputConfigurationRequest, SetVideoSourceConfigurationResponse>(
                request,
                callback => ((OnvifServicesLatest.Media2.Media2)serviceChannel).BeginSetAudioOutputConfiguration(request, callback, null),
                result =>  { resultPort.Post( result != null ? result.SetConfigurationResponse : null); },
                failureException => { resultPort.Post(failureException); failed = true; }
            );

            // Close only when the call did not fail.
            if (!failed)
            {
                serviceChannel.Close();
            }
            else
            {
                // Abort when it did.
                serviceChannel.Abort();
            }
        }

        /// <summary>
        /// Set-The audio decoder configurations
        /// </summary>
        /// <param name="request"><see cref="Media2.SetAudioDecoderConfiguration"/>The request message</param>
        /// <returns><see cref="SetConfigurationResponse"/>The result message</returns>
        public PortSet<SetConfigurationResponse, Exception> SetAudioDecoderConfigurationCcr(SetAudioDecoderConfiguration request)
        {
            // The success side is the shared SetConfigurationResponse.
            PortSet<SetConfigurationResponse, Exception> resultPort = new PortSet<SetConfigurationResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // SetAudioDecoderConfiguration is wrapped in SetAudioDecoderConfigurationRequest,
                // the last of the configuration setters.
                return CcrHelpers.InvokeWithRetry(
                    new SetAudioDecoderConfigurationRequest(request),
                    resultPort,
                    SetAudioDecoderConfigurationCcrInternal,
                    DispatcherQueue
                );
            }));

            // The port is handed back at once.
            return resultPort;
        }
        private IEnumerator<ITask> SetAudioDecoderConfigurationCcrInternal(SetAudioDecoderConfigurationRequest request, PortSet<SetConfigurationResponse, Exception> resultPort)
        {
            // A separate channel per attempt.
            var serviceChannel = Media2ChannelFactory.CreateChannel();
            bool failed = false;
            // The same wrapper type as the other setters is used, and its SetConfigurationResponse
            // member is posted, or null when the wrapper is null.
            yield return new IterativeExecuteTask<SetAudioDecoderConfigurationRequest, SetVideoSourceConfigurationResponse>(
                request,
                callback => ((OnvifServicesLatest.Media2.Media2)serviceChannel).BeginSetAudioDecoderConfiguration(request, callback, null),
                result =>  { resultPort.Post( result != null ? result.SetConfigurationResponse : null); },
                failureException => { resultPort.Post(failureException); failed = true; }
            );

            // Close after success.
            if (!failed)
            {
                serviceChannel.Close();
            }
            else
            {
                // Abort after failure.
                serviceChannel.Abort();
            }
        }

        /// <summary>
        /// Get-The video source configuration options
        /// </summary>
        /// <param name="request"><see cref="Media2.GetConfiguration"/>The request message</param>
        /// <returns><see cref="GetVideoSourceConfigurationOptionsResponse"/>Options of video source configurations</returns>
        public PortSet<GetVideoSourceConfigurationOptionsResponse, Exception> GetVideoSourceConfigurationOptionsCcr(GetConfiguration request)
        {
            // Unlike the encoder option getters, this port carries a whole
            // GetVideoSourceConfigurationOptionsResponse body rather than an array.
            PortSet<GetVideoSourceConfigurationOptionsResponse, Exception> resultPort = new PortSet<GetVideoSourceConfigurationOptionsResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // The GetConfiguration body is wrapped in
                // GetVideoSourceConfigurationOptionsRequest, which routes it to the options call
                // rather than the configurations call.
                return CcrHelpers.InvokeWithRetry(
                    new GetVideoSourceConfigurationOptionsRequest(request),
                    resultPort,
                    GetVideoSourceConfigurationOptionsCcrInternal,
                    DispatcherQueue
                );
            }));

            // Returned before the options are fetched.
            return resultPort;
        }
        private IEnumerator<ITask> GetVideoSourceConfigurationOptionsCcrInternal(GetVideoSourceConfigurationOptionsRequest request, PortSet<GetVideoSourceConfigurationOptionsResponse, Exception> resultPort)
        {
            // Each attempt creates its own channel.
            var serviceChannel = Media2ChannelFactory.CreateChannel();
            bool failed = false;
            // The GetVideoSourceConfigurationOptionsResponse1 wrapper is unwrapped to its
            // GetVideoSourceConfigurationOptionsResponse member, which is posted, or null when no
            // wrapper came back.
            yield return new IterativeExecuteTask<GetVideoSourceConfigurationOptionsRequest, GetVideoSourceConfigurationOptionsResponse1>(
                request,
                callback => ((OnvifServicesLatest.Media2.Media2)serviceChannel).BeginGetVideoSourceConfigurationOptions(request, callback, null),
                result =>  { resultPort.Post( result != null ? result.GetVideoSourceConfigurationOptionsResponse : null); },
                failureException => { resultPort.Post(failureException); failed = true; }
            );

            // Close on success.
            if (!failed)
            {
                serviceChannel.Close();
            }
            else
            {
                // Abort on failure.
                serviceChannel.Abort();
            }
        }

        /// <summary>
        /// Get-The video encoder configuration options
        /// </summary>
        /// <param name="request"><see cref="Media2.GetConfiguration"/>The request message</param>
        /// <returns><see cref="VideoEncoder2ConfigurationOptions"/>Video encoder configuration options</returns>
        public PortSet<VideoEncoder2ConfigurationOptions[], Exception> GetVideoEncoderConfigurationOptionsCcr(GetConfiguration request)
        {
            // This options getter yields an array of VideoEncoder2ConfigurationOptions, the
            // OnvifServicesLatest type chosen by the alias above, with one entry per set of
            // options the device reports.
            PortSet<VideoEncoder2ConfigurationOptions[], Exception> resultPort = new PortSet<VideoEncoder2ConfigurationOptions[], Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // GetConfiguration is wrapped in GetVideoEncoderConfigurationOptionsRequest for
                // BeginGetVideoEncoderConfigurationOptions.
                return CcrHelpers.InvokeWithRetry(
                    new GetVideoEncoderConfigurationOptionsRequest(request),
                    resultPort,
                    GetVideoEncoderConfigurationOptionsCcrInternal,
                    DispatcherQueue
                );
            }));

            // Returned immediately; the options arrive later.
            return resultPort;
        }
        private IEnumerator<ITask> GetVideoEncoderConfigurationOptionsCcrInternal(GetVideoEncoderConfigurationOptionsRequest request, PortSet<VideoEncoder2ConfigurationOptions[], Exception> resultPort)
        {
            // A fresh channel per attempt.
            var serviceChannel = Media2ChannelFactory.CreateChannel();
            bool failed = false;
            // The array is read from GetVideoEncoderConfigurationOptionsResponse1 on the wrapper.
            // Example: a wrapper listing options for two encodings posts a two-element array, and
            // a null wrapper posts null.
            yield return new IterativeExecuteTask<GetVideoEncoderConfigurationOptionsRequest, GetVideoEncoderConfigurationOptionsResponse>(
                request,
                callback => ((OnvifServicesLatest.Media2.Media2)serviceChannel).BeginGetVideoEncoderConfigurationOptions(request, callback, null),
                result =>  { resultPort.Post( result != null ? result.GetVideoEncoderConfigurationOptionsResponse1 : null); },
                failureException => { resultPort.Post(failureException); failed = true; }
            );

            // Close only when nothing failed.
            if (!failed)
            {
                serviceChannel.Close();
            }
            else
            {
                // Abort after a failure.
                serviceChannel.Abort();
            }
        }

        /// <summary>
        /// Get-The audio source configuration options
        /// </summary>
        /// <param name="request"><see cref="Media2.GetConfiguration"/>The request message</param>
        /// <returns><see cref="GetAudioSourceConfigurationOptionsResponse"/>Options of audio source configurations</returns>
        public PortSet<GetAudioSourceConfigurationOptionsResponse, Exception> GetAudioSourceConfigurationOptionsCcr(GetConfiguration request)
        {
            // The port carries the GetAudioSourceConfigurationOptionsResponse body, not an array.
            PortSet<GetAudioSourceConfigurationOptionsResponse, Exception> resultPort = new PortSet<GetAudioSourceConfigurationOptionsResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // GetConfiguration is wrapped in GetAudioSourceConfigurationOptionsRequest.
                return CcrHelpers.InvokeWithRetry(
                    new GetAudioSourceConfigurationOptionsRequest(request),
                    resultPort,
                    GetAudioSourceConfigurationOptionsCcrInternal,
                    DispatcherQueue
                );
            }));

            // Returned before the request runs.
            return resultPort;
        }
        private IEnumerator<ITask> GetAudioSourceConfigurationOptionsCcrInternal(GetAudioSourceConfigurationOptionsRequest request, PortSet<GetAudioSourceConfigurationOptionsResponse, Exception> resultPort)
        {
            // The channel is owned by this attempt.
            var serviceChannel = Media2ChannelFactory.CreateChannel();
            bool failed = false;
            // The GetAudioSourceConfigurationOptionsResponse1 wrapper is unwrapped to
            // GetAudioSourceConfigurationOptionsResponse and posted, or null is posted.
            yield return new IterativeExecuteTask<GetAudioSourceConfigurationOptionsRequest, GetAudioSourceConfigurationOptionsResponse1>(
                request,
                callback => ((OnvifServicesLatest.Media2.Media2)serviceChannel).BeginGetAudioSourceConfigurationOptions(request, callback, null),
                result =>  { resultPort.Post( result != null ? result.GetAudioSourceConfigurationOptionsResponse : null); },
                failureException => { resultPort.Post(failureException); failed = true; }
            );

            // Close on success.
            if (!failed)
            {
                serviceChannel.Close();
            }
            else
            {
                // Abort on failure.
                serviceChannel.Abort();
            }
        }

        /// <summary>
        /// Get-The audio encoder configuration options
        /// </summary>
        /// <param name="request"><see cref="Media2.GetConfiguration"/>The request message</param>
        /// <returns><see cref="AudioEncoder2ConfigurationOptions"/>Audio encoder configuration options</returns>
        public PortSet<AudioEncoder2ConfigurationOptions[], Exception> GetAudioEncoderConfigurationOptionsCcr(GetConfiguration request)
        {
            // The port carries an array of AudioEncoder2ConfigurationOptions, the
            // OnvifServicesLatest type selected by the alias above.
            PortSet<AudioEncoder2ConfigurationOptions[], Exception> resultPort = new PortSet<AudioEncoder2ConfigurationOptions[], Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // GetConfiguration is wrapped in GetAudioEncoderConfigurationOptionsRequest for
                // BeginGetAudioEncoderConfigurationOptions.
                return CcrHelpers.InvokeWithRetry(
                    new GetAudioEncoderConfigurationOptionsRequest(request),
                    resultPort,
                    GetAudioEncoderConfigurationOptionsCcrInternal,
                    DispatcherQueue
                );
            }));

            // Returned at once.
            return resultPort;
        }
        private IEnumerator<ITask> GetAudioEncoderConfigurationOptionsCcrInternal(GetAudioEncoderConfigurationOptionsRequest request, PortSet<AudioEncoder2ConfigurationOptions[], Exception> resultPort)
        {
            // A fresh channel per attempt.
            var serviceChannel = Media2ChannelFactory.CreateChannel();
            bool failed = false;
            // GetAudioEncoderConfigurationOptionsResponse1 is posted from the wrapper, or null
            // when there is no wrapper.
            yield return new IterativeExecuteTask<GetAudioEncoderConfigurationOptionsRequest, GetAudioEncoderConfigurationOptionsResponse>(
                request,
                callback => ((OnvifServicesLatest.Media2.Media2)serviceChannel).BeginGetAudioEncoderConfigurationOptions(request, callback, null),
                result =>  { resultPort.Post( result != null ? result.GetAudioEncoderConfigurationOptionsResponse1 : null); },
                failureException => { resultPort.Post(failureException); failed = true; }
            );

            // Close on success.
            if (!failed)
            {
                serviceChannel.Close();
            }
            else
            {
                // Abort on failure.
                serviceChannel.Abort();
            }
        }

        /// <summary>
        /// Get-The metadata configuration options
        /// </summary>
        /// <param name="request"><see cref="Media2.GetConfiguration"/>The request message</param>
        /// <returns><see cref="GetMetadataConfigurationOptionsResponse"/>Metadata configuration options</returns>
        public PortSet<GetMetadataConfigurationOptionsResponse, Exception> GetMetadataConfigurationOptionsCcr(GetConfiguration request)
        {
            // The port carries the GetMetadataConfigurationOptionsResponse body itself.
            PortSet<GetMetadataConfigurationOptionsResponse, Exception> resultPort = new PortSet<GetMetadataConfigurationOptionsResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // GetConfiguration is wrapped in GetMetadataConfigurationOptionsRequest.
                return CcrHelpers.InvokeWithRetry(
                    new GetMetadataConfigurationOptionsRequest(request),
                    resultPort,
                    GetMetadataConfigurationOptionsCcrInternal,
                    DispatcherQueue
                );
            }));

            // Returned before the options are read.
            return resultPort;
        }
        private IEnumerator<ITask> GetMetadataConfigurationOptionsCcrInternal(GetMetadataConfigurationOptionsRequest request, PortSet<GetMetadataConfigurationOptionsResponse, Exception> resultPort)
        {
            // Each attempt uses its own channel.
            var serviceChannel = Media2ChannelFactory.CreateChannel();
            bool failed = false;
            // The GetMetadataConfigurationOptionsResponse1 wrapper is unwrapped to its
            // GetMetadataConfigurationOptionsResponse member, or null is posted.
            yield return new IterativeExecuteTask<GetMetadataConfigurationOptionsRequest, GetMetadataConfigurationOptionsResponse1>(
                request,
                callback => ((OnvifServicesLatest.Media2.Media2)serviceChannel).BeginGetMetadataConfigurationOptions(request, callback, null),
                result =>  { resultPort.Post( result != null ? result.GetMetadataConfigurationOptionsResponse : null); },
                failureException => { resultPort.Post(failureException); failed = true; }
            );

            // Close on success.
            if (!failed)
            {
                serviceChannel.Close();
            }
            else
            {
                // Abort on failure.
                serviceChannel.Abort();
            }
        }

        /// <summary>
        /// Get-The audio output configuration options
        /// </summary>
        /// <param name="request"><see cref="Media2.GetConfiguration"/>The request message</param>
        /// <returns><see cref="GetAudioOutputConfigurationOptionsResponse"/>Options of audio output configurations</returns>
        public PortSet<GetAudioOutputConfigurationOptionsResponse, Exception> GetAudioOutputConfigurationOptionsCcr(GetConfiguration request)
        {
            // The port carries the GetAudioOutputConfigurationOptionsResponse body.
            PortSet<GetAudioOutputConfigurationOptionsResponse, Exception> resultPort = new PortSet<GetAudioOutputConfigurationOptionsResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // GetConfiguration is wrapped in GetAudioOutputConfigurationOptionsRequest for
                // BeginGetAudioOutputConfigurationOptions.
                return CcrHelpers.InvokeWithRetry(
                    new GetAudioOutputConfigurationOptionsRequest(request),
                    resultPort,
                    GetAudioOutputConfigurationOptionsCcrInternal,
                    DispatcherQueue
                );
            }));

            // Returned immediately.
            return resultPort;
        }
        private IEnumerator<ITask> GetAudioOutputConfigurationOptionsCcrInternal(GetAudioOutputConfigurationOptionsRequest request, PortSet<GetAudioOutputConfigurationOptionsResponse, Exception> resultPort)
        {
            // A channel per attempt from the shared factory.
            var serviceChannel = Media2ChannelFactory.CreateChannel();
            bool failed = false;
            // The GetAudioOutputConfigurationOptionsResponse member of the
            // GetAudioOutputConfigurationOptionsResponse1 wrapper is posted, or null.
            yield return new IterativeExecuteTask<GetAudioOutputConfigurationOptionsRequest, GetAudioOutputConfigurationOptionsResponse1>(
                request,
                callback => ((OnvifServicesLatest.Media2.Media2)serviceChannel).BeginGetAudioOutputConfigurationOptions(request, callback, null),
                result =>  { resultPort.Post( result != null ? result.GetAudioOutputConfigurationOptionsResponse : null); },
                failureException => { resultPort.Post(failureException); failed = true; }
            );

            // Close on success.
            if (!failed)
            {
                serviceChannel.Close();
            }
            else
            {
                // Abort on failure.
                serviceChannel.Abort();
            }
        }

        /// <summary>
        /// Get-The audio decoder configuration options
        /// </summary>
        /// <param name="request"><see cref="Media2.GetConfiguration"/>The request message</param>
        /// <returns><see cref="AudioEncoder2ConfigurationOptions"/>Audio decoder configuration options</returns>
        public PortSet<AudioEncoder2ConfigurationOptions[], Exception> GetAudioDecoderConfigurationOptionsCcr(GetConfiguration request)
        {
            // Although this is the audio decoder options call, the port's success type is an array
            // of AudioEncoder2ConfigurationOptions, and receivers get exactly that type.
            PortSet<AudioEncoder2ConfigurationOptions[], Exception> resultPort = new PortSet<AudioEncoder2ConfigurationOptions[], Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // GetConfiguration is wrapped in GetAudioDecoderConfigurationOptionsRequest, the
                // message BeginGetAudioDecoderConfigurationOptions takes.
                return CcrHelpers.InvokeWithRetry(
                    new GetAudioDecoderConfigurationOptionsRequest(request),
                    resultPort,
                    GetAudioDecoderConfigurationOptionsCcrInternal,
                    DispatcherQueue
                );
            }));

            // Returned before any reply exists.
            return resultPort;
        }
        private IEnumerator<ITask> GetAudioDecoderConfigurationOptionsCcrInternal(GetAudioDecoderConfigurationOptionsRequest request, PortSet<AudioEncoder2ConfigurationOptions[], Exception> resultPort)
        {
            // A fresh channel per attempt.
            var serviceChannel = Media2ChannelFactory.CreateChannel();
            bool failed = false;
            // The GetAudioDecoderConfigurationOptionsResponse1 member of the wrapper is posted as
            // that array, or null when the wrapper is null.
            yield return new IterativeExecuteTask<GetAudioDecoderConfigurationOptionsRequest, GetAudioDecoderConfigurationOptionsResponse>(
                request,
                callback => ((OnvifServicesLatest.Media2.Media2)serviceChannel).BeginGetAudioDecoderConfigurationOptions(request, callback, null),
                result =>  { resultPort.Post( result != null ? result.GetAudioDecoderConfigurationOptionsResponse1 : null); },
                failureException => { resultPort.Post(failureException); failed = true; }
            );

            // Close on success.
            if (!failed)
            {
                serviceChannel.Close();
            }
            else
            {
                // Abort on failure.
                serviceChannel.Abort();
            }
        }

        /// <summary>
        /// Returns the video encoder instance information of a video source configuration.
        /// </summary>
        /// <param name="request"><see cref="Media2.GetVideoEncoderInstances"/>The request message</param>
        /// <returns><see cref="GetVideoEncoderInstancesResponse"/>Video encoder instances</returns>
        public PortSet<GetVideoEncoderInstancesResponse, Exception> GetVideoEncoderInstancesCcr(GetVideoEncoderInstances request)
        {
            // The port carries the GetVideoEncoderInstancesResponse body.
            PortSet<GetVideoEncoderInstancesResponse, Exception> resultPort = new PortSet<GetVideoEncoderInstancesResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // GetVideoEncoderInstances is wrapped in GetVideoEncoderInstancesRequest for
                // BeginGetVideoEncoderInstances.
                return CcrHelpers.InvokeWithRetry(
                    new GetVideoEncoderInstancesRequest(request),
                    resultPort,
                    GetVideoEncoderInstancesCcrInternal,
                    DispatcherQueue
                );
            }));

            // Returned at once; the instance information arrives later.
            return resultPort;
        }
        private IEnumerator<ITask> GetVideoEncoderInstancesCcrInternal(GetVideoEncoderInstancesRequest request, PortSet<GetVideoEncoderInstancesResponse, Exception> resultPort)
        {
            // The channel is created and released within this attempt.
            var serviceChannel = Media2ChannelFactory.CreateChannel();
            bool failed = false;
            // The GetVideoEncoderInstancesResponse1 wrapper is unwrapped to its
            // GetVideoEncoderInstancesResponse member, or null is posted.
            yield return new IterativeExecuteTask<GetVideoEncoderInstancesRequest, GetVideoEncoderInstancesResponse1>(
                request,
                callback => ((OnvifServicesLatest.Media2.Media2)serviceChannel).BeginGetVideoEncoderInstances(request, callback, null),
                result =>  { resultPort.Post( result != null ? result.GetVideoEncoderInstancesResponse : null); },
                failureException => { resultPort.Post(failureException); failed = true; }
            );

            // Close on success.
            if (!failed)
            {
                serviceChannel.Close();
            }
            else
            {
                // Abort on failure.
                serviceChannel.Abort();
            }
        }

        /// <summary>
        /// Returns a URI that can be used to initiate a live media stream using RTSP
        /// </summary>
        /// <param name="request"><see cref="Media2.GetStreamUri"/>The request message</param>
        /// <returns><see cref="GetStreamUriResponse"/>Stream uri</returns>
        public PortSet<GetStreamUriResponse, Exception> GetStreamUriCcr(GetStreamUri request)
        {
            // The port carries the GetStreamUriResponse body, from which callers read the stream
            // address.
            PortSet<GetStreamUriResponse, Exception> resultPort = new PortSet<GetStreamUriResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // GetStreamUri is wrapped in GetStreamUriRequest, the message BeginGetStreamUri
                // takes.
                return CcrHelpers.InvokeWithRetry(
                    new GetStreamUriRequest(request),
                    resultPort,
                    GetStreamUriCcrInternal,
                    DispatcherQueue
                );
            }));

            // Returned before the URI has been requested, so callers must wait on the port before
            // opening any stream.
            return resultPort;
        }
        private IEnumerator<ITask> GetStreamUriCcrInternal(GetStreamUriRequest request, PortSet<GetStreamUriResponse, Exception> resultPort)
        {
            // Each attempt gets its own channel.
            var serviceChannel = Media2ChannelFactory.CreateChannel();
            bool failed = false;
            // The GetStreamUriResponse1 wrapper is unwrapped to its GetStreamUriResponse member. A
            // null wrapper posts null, so receivers should check for it before reading a URI.
            yield return new IterativeExecuteTask<GetStreamUriRequest, GetStreamUriResponse1>(
                request,
                callback => ((OnvifServicesLatest.Media2.Media2)serviceChannel).BeginGetStreamUri(request, callback, null),
                result =>  { resultPort.Post( result != null ? result.GetStreamUriResponse : null); },
                failureException => { resultPort.Post(failureException); failed = true; }
            );

            // Close on success.
            if (!failed)
            {
                serviceChannel.Close();
            }
            else
            {
                // Abort on failure.
                serviceChannel.Abort();
            }
        }

        /// <summary>
        /// Starts a multicast streaming
        /// </summary>
        /// <param name="request"><see cref="Media2.StartStopMulticastStreaming"/>The request message</param>
        /// <returns><see cref="StartStopMulticastStreamingResponse"/>The result message</returns>
        public PortSet<StartStopMulticastStreamingResponse, Exception> StartMulticastStreamingCcr(StartStopMulticastStreaming request)
        {
            // Start and stop share this port type, StartStopMulticastStreamingResponse.
            PortSet<StartStopMulticastStreamingResponse, Exception> resultPort = new PortSet<StartStopMulticastStreamingResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // The StartStopMulticastStreaming body is wrapped in
                // StartMulticastStreamingRequest. That message type, not the body, makes this a
                // start rather than a stop.
                return CcrHelpers.InvokeWithRetry(
                    new StartMulticastStreamingRequest(request),
                    resultPort,
                    StartMulticastStreamingCcrInternal,
                    DispatcherQueue
                );
            }));

            // Returned immediately; streaming has not started yet.
            return resultPort;
        }
        private IEnumerator<ITask> StartMulticastStreamingCcrInternal(StartMulticastStreamingRequest request, PortSet<StartStopMulticastStreamingResponse, Exception> resultPort)
        {
            // A fresh channel for this attempt.
            var serviceChannel = Media2ChannelFactory.CreateChannel();
            bool failed = false;
            // The StartMulticastStreamingResponse wrapper's StartStopMulticastStreamingResponse
            // member is posted, or null if no wrapper came back.
            yield return new IterativeExecuteTask<StartMulticastStreamingRequest, StartMulticastStreamingResponse>(
                request,
                callback => ((OnvifServicesLatest.Media2.Media2)serviceChannel).BeginStartMulticastStreaming(request, callback, null),
                result =>  { resultPort.Post( result != null ? result.StartStopMulticastStreamingResponse : null); },
                failureException => { resultPort.Post(failureException); failed = true; }
            );

            // Close on success.
            if (!failed)
            {
                serviceChannel.Close();
            }
            else
            {
                // Abort on failure.
                serviceChannel.Abort();
            }
        }

        /// <summary>
        /// Stops a multicast streaming
        /// </summary>
        /// <param name="request"><see cref="Media2.StartStopMulticastStreaming"/>The request message</param>
        /// <returns><see cref="StartStopMulticastStreamingResponse"/>The result message</returns>
        public PortSet<StartStopMulticastStreamingResponse, Exception> StopMulticastStreamingCcr(StartStopMulticastStreaming request)
        {
            // The port type matches StartMulticastStreamingCcr, so a receiver knows start from
            // stop only by the port it waits on.
            PortSet<StartStopMulticastStreamingResponse, Exception> resultPort = new PortSet<StartStopMulticastStreamingResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // The same StartStopMulticastStreaming body type is wrapped in
                // StopMulticastStreamingRequest, which routes it to BeginStopMulticastStreaming.
                return CcrHelpers.InvokeWithRetry(
                    new StopMulticastStreamingRequest(request),
                    resultPort,
                    StopMulticastStreamingCcrInternal,
                    DispatcherQueue
                );
            }));

            // Returned before the stop request is sent.
            return resultPort;
        }
        private IEnumerator<ITask> StopMulticastStreamingCcrInternal(StopMulticastStreamingRequest request, PortSet<StartStopMulticastStreamingResponse, Exception> resultPort)
        {
            // A separate channel, so a stop issued while a start is still in flight does not share
            // the start's channel.
            var serviceChannel = Media2ChannelFactory.CreateChannel();
            bool failed = false;
            // The stop call is typed with the StartMulticastStreamingResponse wrapper, and its
            // StartStopMulticastStreamingResponse member is posted, or null.
            yield return new IterativeExecuteTask<StopMulticastStreamingRequest, StartMulticastStreamingResponse>(
                request,
                callback => ((OnvifServicesLatest.Media2.Media2)serviceChannel).BeginStopMulticastStreaming(request, callback, null),
                result =>  { resultPort.Post( result != null ? result.StartStopMulticastStreamingResponse : null); },
                failureException => { resultPort.Post(failureException); failed = true; }
            );

            // Close on success.
            if (!failed)
            {
                serviceChannel.Close();
            }
            else
            {
                // Abort on failure.
                serviceChannel.Abort();
            }
        }

        /// <summary>
        /// This operation allows the client to request the server to send a synchronization 
        /// point and reset the error counters. This might be useful during maintenance or debugging sessions. 
        /// </summary>
        /// <param name="request"><see cref="Media2.SetSynchronizationPoint"/>The request message</param>
        /// <returns><see cref="SetSynchronizationPointResponse"/>A response message.</returns>
        public PortSet<SetSynchronizationPointResponse, Exception> SetSynchronizationPointCcr(SetSynchronizationPoint request)
        {
            // The port carries the SetSynchronizationPointResponse body.
            PortSet<SetSynchronizationPointResponse, Exception> resultPort = new PortSet<SetSynchronizationPointResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // SetSynchronizationPoint is wrapped in SetSynchronizationPointRequest for
                // BeginSetSynchronizationPoint.
                return CcrHelpers.InvokeWithRetry(
                    new SetSynchronizationPointRequest(request),
                    resultPort,
                    SetSynchronizationPointCcrInternal,
                    DispatcherQueue
                );
            }));

            // Returned at once, before the request reaches the device.
            return resultPort;
        }
        private IEnumerator<ITask> SetSynchronizationPointCcrInternal(SetSynchronizationPointRequest request, PortSet<SetSynchronizationPointResponse, Exception> resultPort)
        {
            // A channel per attempt.
            var serviceChannel = Media2ChannelFactory.CreateChannel();
            bool failed = false;
            // The SetSynchronizationPointResponse1 wrapper is unwrapped to its
            // SetSynchronizationPointResponse member, or null is posted.
            yield return new IterativeExecuteTask<SetSynchronizationPointRequest, SetSynchronizationPointResponse1>(
                request,
                callback => ((OnvifServicesLatest.Media2.Media2)serviceChannel).BeginSetSynchronizationPoint(request, callback, null),
                result =>  { resultPort.Post( result != null ? result.SetSynchronizationPointResponse : null); },
                failureException => { resultPort.Post(failureException); failed = true; }
            );

            // Close on success.
            if (!failed)
            {
                serviceChannel.Close();
            }
            else
            {
                // Abort on failure.
                serviceChannel.Abort();
            }
        }

        /// <summary>
        /// Returns a URI that points to a JPEG snapshot image.
        /// </summary>
        /// <param name="request"><see cref="Media2.GetSnapshotUri"/>The request message</param>
        /// <returns><see cref="GetSnapshotUriResponse"/>Response message</returns>
        public PortSet<GetSnapshotUriResponse, Exception> GetSnapshotUriCcr(GetSnapshotUri request)
        {
            // The port carries the GetSnapshotUriResponse body.
            PortSet<GetSnapshotUriResponse, Exception> resultPort = new PortSet<GetSnapshotUriResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // GetSnapshotUri is wrapped in GetSnapshotUriRequest, the message
                // BeginGetSnapshotUri takes.
                return CcrHelpers.InvokeWithRetry(
                    new GetSnapshotUriRequest(request),
                    resultPort,
                    GetSnapshotUriCcrInternal,
                    DispatcherQueue
                );
            }));

            // Returned immediately; the URI arrives later on the success side.
            return resultPort;
        }
        private IEnumerator<ITask> GetSnapshotUriCcrInternal(GetSnapshotUriRequest request, PortSet<GetSnapshotUriResponse, Exception> resultPort)
        {
            // A fresh channel for this attempt.
            var serviceChannel = Media2ChannelFactory.CreateChannel();
            bool failed = false;
            // The GetSnapshotUriResponse1 wrapper is unwrapped to its GetSnapshotUriResponse
            // member, or null when there is no wrapper.
            yield return new IterativeExecuteTask<GetSnapshotUriRequest, GetSnapshotUriResponse1>(
                request,
                callback => ((OnvifServicesLatest.Media2.Media2)serviceChannel).BeginGetSnapshotUri(request, callback, null),
                result =>  { resultPort.Post( result != null ? result.GetSnapshotUriResponse : null); },
                failureException => { resultPort.Post(failureException); failed = true; }
            );

            // Close on success.
            if (!failed)
            {
                serviceChannel.Close();
            }
            else
            {
                // Abort on failure.
                serviceChannel.Abort();
            }
        }

        /// <summary>
        /// This operation lists supported video source modes.
        /// </summary>
        /// <param name="request"><see cref="Media2.GetVideoSourceModes"/>The request message</param>
        /// <returns><see cref="VideoSourceMode"/>Video source modes</returns>
        public PortSet<VideoSourceMode[], Exception> GetVideoSourceModesCcr(GetVideoSourceModes request)
        {
            // The port carries the VideoSourceMode array directly rather than a wrapper.
            PortSet<VideoSourceMode[], Exception> resultPort = new PortSet<VideoSourceMode[], Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // GetVideoSourceModes is wrapped in GetVideoSourceModesRequest for
                // BeginGetVideoSourceModes.
                return CcrHelpers.InvokeWithRetry(
                    new GetVideoSourceModesRequest(request),
                    resultPort,
                    GetVideoSourceModesCcrInternal,
                    DispatcherQueue
                );
            }));

            // Returned before the modes are fetched.
            return resultPort;
        }
        private IEnumerator<ITask> GetVideoSourceModesCcrInternal(GetVideoSourceModesRequest request, PortSet<VideoSourceMode[], Exception> resultPort)
        {
            // Each attempt opens its own channel.
            var serviceChannel = Media2ChannelFactory.CreateChannel();
            bool failed = false;
            // GetVideoSourceModesResponse1 is read from the wrapper. Example: a wrapper listing
            // two modes posts a two-element array, and a null wrapper posts null.
            yield return new IterativeExecuteTask<GetVideoSourceModesRequest, GetVideoSourceModesResponse>(
                request,
                callback => ((OnvifServicesLatest.Media2.Media2)serviceChannel).BeginGetVideoSourceModes(request, callback, null),
                result =>  { resultPort.Post( result != null ? result.GetVideoSourceModesResponse1 : null); },
                failureException => { resultPort.Post(failureException); failed = true; }
            );

            // Close on success.
            if (!failed)
            {
                serviceChannel.Close();
            }
            else
            {
                // Abort on failure.
                serviceChannel.Abort();
            }
        }

        /// <summary>
        /// This operation sets supported video source mode.
        /// </summary>
        /// <param name="request"><see cref="Media2.SetVideoSourceMode"/>The request message</param>
        /// <returns><see cref="SetVideoSourceModeResponse"/>Response message</returns>
        public PortSet<SetVideoSourceModeResponse, Exception> SetVideoSourceModeCcr(SetVideoSourceMode request)
        {
            // The port carries the SetVideoSourceModeResponse body.
            PortSet<SetVideoSourceModeResponse, Exception> resultPort = new PortSet<SetVideoSourceModeResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // SetVideoSourceMode is wrapped in SetVideoSourceModeRequest, the message
                // BeginSetVideoSourceMode takes.
                return CcrHelpers.InvokeWithRetry(
                    new SetVideoSourceModeRequest(request),
                    resultPort,
                    SetVideoSourceModeCcrInternal,
                    DispatcherQueue
                );
            }));

            // Returned immediately; the mode change is not yet confirmed.
            return resultPort;
        }
        private IEnumerator<ITask> SetVideoSourceModeCcrInternal(SetVideoSourceModeRequest request, PortSet<SetVideoSourceModeResponse, Exception> resultPort)
        {
            // A fresh channel per attempt.
            var serviceChannel = Media2ChannelFactory.CreateChannel();
            bool failed = false;
            // The SetVideoSourceModeResponse1 wrapper is unwrapped to its
            // SetVideoSourceModeResponse member, or null is posted.
            yield return new IterativeExecuteTask<SetVideoSourceModeRequest, SetVideoSourceModeResponse1>(
                request,
                callback => ((OnvifServicesLatest.Media2.Media2)serviceChannel).BeginSetVideoSourceMode(request, callback, null),
                result =>  { resultPort.Post( result != null ? result.SetVideoSourceModeResponse : null); },
                failureException => { resultPort.Post(failureException); failed = true; }
            );

            // Close on success.
            if (!failed)
            {
                serviceChannel.Close();
            }
            else
            {
                // Abort on failure.
                serviceChannel.Abort();
            }
        }

        /// <summary>
        /// Returns general OSD info.
        /// </summary>
        /// <param name="request"><see cref="Media2.GetOSDs"/>The request message</param>
        /// <returns><see cref="GetOSDsResponse"/>Response message</returns>
        public PortSet<GetOSDsResponse, Exception> GetOSDsCcr(GetOSDs request)
        {
            // The port type is GetOSDsResponse, the same type the task receives from the device.
            PortSet<GetOSDsResponse, Exception> resultPort = new PortSet<GetOSDsResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // GetOSDs is wrapped in GetOSDsRequest for BeginGetOSDs.
                return CcrHelpers.InvokeWithRetry(
                    new GetOSDsRequest(request),
                    resultPort,
                    GetOSDsCcrInternal,
                    DispatcherQueue
                );
            }));

            // Returned before the OSD query runs.
            return resultPort;
        }
        private IEnumerator<ITask> GetOSDsCcrInternal(GetOSDsRequest request, PortSet<GetOSDsResponse, Exception> resultPort)
        {
            // A channel per attempt.
            var serviceChannel = Media2ChannelFactory.CreateChannel();
            bool failed = false;
            // Unlike the other operations, nothing is unwrapped here: the GetOSDsResponse received
            // is posted as it is, so a null response posts null.
            yield return new IterativeExecuteTask<GetOSDsRequest, GetOSDsResponse>(
                request,
                callback => ((OnvifServicesLatest.Media2.Media2)serviceChannel).BeginGetOSDs(request, callback, null),
                result =>  { resultPort.Post( result != null ? result : null); },
                failureException => { resultPort.Post(failureException); failed = true; }
            );

            // Close on success.
            if (!failed)
            {
                serviceChannel.Close();
            }
            else
            {
                // Abort on failure.
                serviceChannel.Abort();
            }
        }

        /// <summary>
        /// Returns options for OSD configuration.
        /// </summary>
        /// <param name="request"><see cref="Media2.GetOSDOptions"/>The request message</param>
        /// <returns><see cref="GetOSDOptionsResponse"/>Response message</returns>
        public PortSet<GetOSDOptionsResponse, Exception> GetOSDOptionsCcr(GetOSDOptions request)
        {
            // The port carries the GetOSDOptionsResponse body.
            PortSet<GetOSDOptionsResponse, Exception> resultPort = new PortSet<GetOSDOptionsResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // GetOSDOptions is wrapped in GetOSDOptionsRequest, the message BeginGetOSDOptions
                // takes.
                return CcrHelpers.InvokeWithRetry(
                    new GetOSDOptionsRequest(request),
                    resultPort,
                    GetOSDOptionsCcrInternal,
                    DispatcherQueue
                );
            }));

            // Returned immediately.
            return resultPort;
        }
        private IEnumerator<ITask> GetOSDOptionsCcrInternal(GetOSDOptionsRequest request, PortSet<GetOSDOptionsResponse, Exception> resultPort)
        {
            // A fresh channel for this attempt.
            var serviceChannel = Media2ChannelFactory.CreateChannel();
            bool failed = false;
            // The GetOSDOptionsResponse1 wrapper is unwrapped to its GetOSDOptionsResponse member,
            // or null is posted.
            yield return new IterativeExecuteTask<GetOSDOptionsRequest, GetOSDOptionsResponse1>(
                request,
                callback => ((OnvifServicesLatest.Media2.Media2)serviceChannel).BeginGetOSDOptions(request, callback, null),
                result =>  { resultPort.Post( result != null ? result.GetOSDOptionsResponse : null); },
                failureException => { resultPort.Post(failureException); failed = true; }
            );

            // Close on success.
            if (!failed)
            {
                serviceChannel.Close();
            }
            else
            {
                // Abort on failure.
                serviceChannel.Abort();
            }
        }

        /// <summary>
        /// This operation modifies an existing OSD configuration.
        /// </summary>
        /// <param name="request"><see cref="Media2.SetOSD"/>The request message</param>
        /// <returns><see cref="SetConfigurationResponse"/>The result message</returns>
        public PortSet<SetConfigurationResponse, Exception> SetOSDCcr(SetOSD request)
        {
            // SetOSD reports through the same SetConfigurationResponse type as the configuration
            // setters.
            PortSet<SetConfigurationResponse, Exception> resultPort = new PortSet<SetConfigurationResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // SetOSD is wrapped in SetOSDRequest for BeginSetOSD.
                return CcrHelpers.InvokeWithRetry(
                    new SetOSDRequest(request),
                    resultPort,
                    SetOSDCcrInternal,
                    DispatcherQueue
                );
            }));

            // Returned before the OSD change is sent.
            return resultPort;
        }
        private IEnumerator<ITask> SetOSDCcrInternal(SetOSDRequest request, PortSet<SetConfigurationResponse, Exception> resultPort)
        {
            // Each attempt creates its own channel.
            var serviceChannel = Media2ChannelFactory.CreateChannel();
            bool failed = false;
            // The task is typed with the SetVideoSourceConfigurationResponse wrapper, and its
            // SetConfigurationResponse member is posted, or null.
            yield return new IterativeExecuteTask<SetOSDRequest, SetVideoSourceConfigurationResponse>(
                request,
                callback => ((OnvifServicesLatest.Media2.Media2)serviceChannel).BeginSetOSD(request, callback, null),
                result =>  { resultPort.Post(result != null ? result.SetConfigurationResponse : null); },
                failureException => { resultPort.Post(failureException); failed = true; }
            );

            // Close on success.
            if (!failed)
            {
                serviceChannel.Close();
            }
            else
            {
                // Abort on failure.
                serviceChannel.Abort();
            }
        }

        /// <summary>
        /// Create a new OSD configuration. As an optional feature, it is also possible to 
        /// create a new OSD configuration with the identical parameters of an existing one by duplicating.
        /// </summary>
        /// <param name="request"><see cref="Media2.CreateOSD"/>The request message</param>
        /// <returns>The token of the created OSD.</returns>
        public PortSet<CreateOSDResponse, Exception> CreateOSDCcr(CreateOSD request)
        {
            // The port carries the CreateOSDResponse body, which the caller reads the new OSD's
            // token from.
            PortSet<CreateOSDResponse, Exception> resultPort = new PortSet<CreateOSDResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // CreateOSD is wrapped in CreateOSDRequest, the message BeginCreateOSD takes.
                return CcrHelpers.InvokeWithRetry(
                    new CreateOSDRequest(request),
                    resultPort,
                    CreateOSDCcrInternal,
                    DispatcherQueue
                );
            }));

            // Returned immediately; the token exists only once success is posted.
            return resultPort;
        }
        private IEnumerator<ITask> CreateOSDCcrInternal(CreateOSDRequest request, PortSet<CreateOSDResponse, Exception> resultPort)
        {
            // A fresh channel per attempt.
            var serviceChannel = Media2ChannelFactory.CreateChannel();
            bool failed = false;
            // The CreateOSDResponse1 wrapper is unwrapped to its CreateOSDResponse member. A null
            // wrapper posts null, leaving the caller without a token.
            yield return new IterativeExecuteTask<CreateOSDRequest, CreateOSDResponse1>(
                request,
                callback => ((OnvifServicesLatest.Media2.Media2)serviceChannel).BeginCreateOSD(request, callback, null),
                result =>  { resultPort.Post( result != null ? result.CreateOSDResponse : null); },
                failureException => { resultPort.Post(failureException); failed = true; }
            );

            // Close on success.
            if (!failed)
            {
                serviceChannel.Close();
            }
            else
            {
                // Abort on failure.
                serviceChannel.Abort();
            }
        }

        /// <summary>
        /// This operation deletes an existing OSD configuration and all its included elements.
        /// </summary>
        /// <param name="request"><see cref="Media2.DeleteOSD"/>The request message</param>
        /// <returns><see cref="SetConfigurationResponse"/>The result message</returns>
        public PortSet<SetConfigurationResponse, Exception> DeleteOSDCcr(DeleteOSD request)
        {
            // DeleteOSD also reports through SetConfigurationResponse, the same type as SetOSDCcr
            // and the setters.
            PortSet<SetConfigurationResponse, Exception> resultPort = new PortSet<SetConfigurationResponse, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // DeleteOSD is wrapped in DeleteOSDRequest for BeginDeleteOSD.
                return CcrHelpers.InvokeWithRetry(
                    new DeleteOSDRequest(request),
                    resultPort,
                    DeleteOSDCcrInternal,
                    DispatcherQueue
                );
            }));

            // Returned before the deletion is sent; the OSD is not confirmed as deleted until
            // success is posted.
            return resultPort;
        }
        private IEnumerator<ITask> DeleteOSDCcrInternal(DeleteOSDRequest request, PortSet<SetConfigurationResponse, Exception> resultPort)
        {
            // A separate channel for this attempt, created from the factory that must still be
            // open.
            var serviceChannel = Media2ChannelFactory.CreateChannel();
            bool failed = false;
            // The SetVideoSourceConfigurationResponse wrapper is used here as well, and its
            // SetConfigurationResponse member is posted, or null when the wrapper is null.
            yield return new IterativeExecuteTask<DeleteOSDRequest, SetVideoSourceConfigurationResponse>(
                request,
                callback => ((OnvifServicesLatest.Media2.Media2)serviceChannel).BeginDeleteOSD(request, callback, null),
                result =>  { resultPort.Post( result != null ? result.SetConfigurationResponse : null); },
                failureException => { resultPort.Post(failureException); failed = true; }
            );

            // Close on success.
            if (!failed)
            {
                serviceChannel.Close();
            }
            else
            {
                // Abort on failure, the same release rule that closes out every operation in this
                // class.
                serviceChannel.Abort();
            }
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Get or set connect params property
        /// </summary>
        public OnvifConnectParams ConnectParams { get; set; }
        /// <summary>
        /// Get or set service address on the camera 
        /// </summary>
        public string ServiceAddress { get; set; }
        #endregion

        #region Private Members
        /// <summary>
        /// Get or set dispatcher queue
        /// </summary>
        private DispatcherQueue DispatcherQueue { get; set; }
        /// <summary>
        /// Indicated if the dispose method has been already called.
        /// </summary>
        private bool m_disposed = false;
        /// <summary>
        /// Get or set internal channel factory
        /// </summary>
        private ChannelFactory<Media2Channel> Media2ChannelFactory { get; set; }
        #endregion
    }
}
