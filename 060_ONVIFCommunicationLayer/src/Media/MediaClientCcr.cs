/*
 * Wraps an ONVIF media service endpoint so that each operation returns a CCR PortSet instead of
 * blocking the caller. The constructor builds one WCF channel factory from the connection
 * parameters and service address. Each public ...Ccr method creates a result port, schedules a
 * SafeIterativeTask on the shared dispatcher queue, and passes a wrapped request, that port and a
 * per-operation handler to CcrHelpers.InvokeWithRetry. The caller gets the port at once, and the
 * response or an Exception is posted to it later. Dispose closes the channel factory; the
 * finalizer path does not.
 */
using System;
using System.ServiceModel;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using OnvifServicesLatest.Media;
using ONVIFCommunicationLayer.ServiceWrappers;
using OnvifServicesLatest;

namespace ONVIFCommunicationLayer.Media
{
    public partial class MediaClientCcr : IDisposable
    {
        /// <summary>
        /// Only read by the constructor to build MediaChannelFactory, so reassigning it afterwards
        /// does not rebuild the factory already held.
        /// </summary>
        public OnvifConnectParams ConnectParams { get; set; }
        /// <summary>
        /// Also only read at construction; setting a new address later leaves the existing factory
        /// pointed at the old one.
        /// </summary>
        public string ServiceAddress { get; set; }
        /// <summary>
        /// The one queue that every operation schedules its task on, and that is also handed to
        /// InvokeWithRetry for the retry steps.
        /// </summary>
        private DispatcherQueue DispatcherQueue { get; set; }
        /// <summary>
        /// Created once in the constructor and shared by all operations; closed only by an explicit
        /// Dispose.
        /// </summary>
        private ChannelFactory<MediaChannel> MediaChannelFactory { get; set; }

        /// <summary>
        /// useWSAddressing defaults to false and is passed straight to the channel factory builder.
        /// </summary>
        public MediaClientCcr(DispatcherQueue dispatcherQueue, OnvifConnectParams connectParams, string serviceAddress, bool useWSAddressing = false)
        {
            DispatcherQueue = dispatcherQueue;
            ConnectParams = connectParams;
            ServiceAddress = serviceAddress;
            // Must stay after the two assignments above, because the builder is given the
            // ConnectParams and ServiceAddress properties and they would still be null before
            // them.
            MediaChannelFactory = ClientBuilder.BuildChannelFactory<MediaChannel>(ConnectParams, ServiceAddress, useWSAddressing);
        }

        #region IDisposable Implement

        /// <summary>
        /// Guards against a second Dispose closing the factory again.
        /// </summary>
        private bool m_disposed;
        public void Dispose()
        {
            Dispose(true);
            // Stops the finalizer from running Dispose(false) once resources have been released
            // explicitly.
            GC.SuppressFinalize(this);
        }
        private void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                // Only an explicit Dispose closes the factory; on the finalizer path other managed
                // objects may already have been finalized, so they are not touched.
                if (disposing)
                {
                    if (MediaChannelFactory != null)
                    {
                        MediaChannelFactory.Close();
                    }
                }
            }

            // Set outside the check, so every call, including one from the finalizer, leaves the
            // object marked disposed.
            m_disposed = true;
        }
        ~MediaClientCcr()
        {
            // With disposing false this only sets m_disposed; the channel factory is left alone.
            Dispose(false);
        }
        #endregion

        #region GetServiceCapabilities

        /// <summary>
        /// Returns the port before any work runs. A caller must receive on both branches: one call
        /// ends with either a GetServiceCapabilitiesResponse or an Exception posted to resultPort,
        /// depending on what InvokeWithRetry reports.
        /// </summary>
        public PortSet<GetServiceCapabilitiesResponse, Exception> GetServiceCapabilitiesCcr(GetServiceCapabilities request)
        {
            var resultPort = new PortSet<GetServiceCapabilitiesResponse, Exception>();
            // The lambda hands back the iterator produced by InvokeWithRetry, and
            // SafeIterativeTask runs it as an iterative task on DispatcherQueue, so nothing runs
            // on the calling thread.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // The raw request is wrapped in a GetServiceCapabilitiesRequest first; the handler
                // receives that wrapper, and resultPort is passed in so the helper can post the
                // final outcome.
                return UnitDriverBase.CcrHelpers.InvokeWithRetry(new GetServiceCapabilitiesRequest(request), resultPort, GetServiceCapabilitiesCcrInternal, DispatcherQueue);
            }));
            return resultPort;
        }

        #endregion

        #region GetVideoSources

        /// <summary>
        /// The port carries the VideoSource array itself rather than a response object, so the
        /// handler has to unwrap the response before posting.
        /// </summary>
        public PortSet<VideoSource[], Exception> GetVideoSourcesCcr(GetVideoSources request)
        {
            var resultPort = new PortSet<VideoSource[], Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                return UnitDriverBase.CcrHelpers.InvokeWithRetry(new GetVideoSourcesRequest(request), resultPort, GetVideoSourcesCcrInternal, DispatcherQueue);
            }));
            return resultPort;
        }

        #endregion

        #region GetAudioSources

        /// <summary>
        /// Like GetVideoSourcesCcr, the port yields the bare AudioSource array.
        /// </summary>
        public PortSet<AudioSource[], Exception> GetAudioSourcesCcr(GetAudioSources request)
        {
            var resultPort = new PortSet<AudioSource[], Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                return UnitDriverBase.CcrHelpers.InvokeWithRetry(new GetAudioSourcesRequest(request), resultPort, GetAudioSourcesCcrInternal, DispatcherQueue);
            }));
            return resultPort;
        }

        #endregion

        #region GetAudioOutputs

        /// <summary>
        /// The port yields the bare AudioOutput array rather than a response wrapper.
        /// </summary>
        public PortSet<AudioOutput[], Exception> GetAudioOutputsCcr(GetAudioOutputs request)
        {
            var resultPort = new PortSet<AudioOutput[], Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                return UnitDriverBase.CcrHelpers.InvokeWithRetry(new GetAudioOutputsRequest(request), resultPort, GetAudioOutputsCcrInternal, DispatcherQueue);
            }));
            return resultPort;
        }

        #endregion

        #region CreateProfile

        /// <summary>
        /// Unlike the list queries, the whole CreateProfileResponse is posted, not an unwrapped
        /// field.
        /// </summary>
        public PortSet<CreateProfileResponse, Exception> CreateProfileCcr(CreateProfile request)
        {
            var resultPort = new PortSet<CreateProfileResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                return UnitDriverBase.CcrHelpers.InvokeWithRetry(new CreateProfileRequest(request), resultPort, CreateProfileCcrInternal, DispatcherQueue);
            }));
            return resultPort;
        }

        #endregion

        #region GetProfile

        /// <summary>
        /// Posts the full GetProfileResponse; the caller reads the profile out of it.
        /// </summary>
        public PortSet<GetProfileResponse, Exception> GetProfileCcr(GetProfile request)
        {
            var resultPort = new PortSet<GetProfileResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                return UnitDriverBase.CcrHelpers.InvokeWithRetry(new GetProfileRequest(request), resultPort, GetProfileCcrInternal, DispatcherQueue);
            }));
            return resultPort;
        }

        #endregion

        #region GetProfiles

        /// <summary>
        /// Posts the bare Profile array, so an empty result arrives as an array, not as a response
        /// object.
        /// </summary>
        public PortSet<Profile[], Exception> GetProfilesCcr(GetProfiles request)
        {
            var resultPort = new PortSet<Profile[], Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                return UnitDriverBase.CcrHelpers.InvokeWithRetry(new GetProfilesRequest(request), resultPort, GetProfilesCcrInternal, DispatcherQueue);
            }));
            return resultPort;
        }

        #endregion

        #region AddVideoEncoderConfiguration

        /// <summary>
        /// Same scheduling pattern; success posts the AddVideoEncoderConfigurationResponse.
        /// </summary>
        public PortSet<AddVideoEncoderConfigurationResponse, Exception> AddVideoEncoderConfigurationCcr(AddVideoEncoderConfiguration request)
        {
            var resultPort = new PortSet<AddVideoEncoderConfigurationResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                return UnitDriverBase.CcrHelpers.InvokeWithRetry(new AddVideoEncoderConfigurationRequest(request), resultPort, AddVideoEncoderConfigurationCcrInternal, DispatcherQueue);
            }));
            return resultPort;
        }

        #endregion

        #region RemoveVideoEncoderConfiguration

        /// <summary>
        /// Same pattern as the add operation, with the response or Exception posted to the returned
        /// port.
        /// </summary>
        public PortSet<RemoveVideoEncoderConfigurationResponse, Exception> RemoveVideoEncoderConfigurationCcr(RemoveVideoEncoderConfiguration request)
        {
            var resultPort = new PortSet<RemoveVideoEncoderConfigurationResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                return UnitDriverBase.CcrHelpers.InvokeWithRetry(new RemoveVideoEncoderConfigurationRequest(request), resultPort, RemoveVideoEncoderConfigurationCcrInternal, DispatcherQueue);
            }));
            return resultPort;
        }

        #endregion

        #region AddVideoSourceConfiguration

        /// <summary>
        /// Same scheduling pattern; success posts the AddVideoSourceConfigurationResponse.
        /// </summary>
        public PortSet<AddVideoSourceConfigurationResponse, Exception> AddVideoSourceConfigurationCcr(AddVideoSourceConfiguration request)
        {
            var resultPort = new PortSet<AddVideoSourceConfigurationResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                return UnitDriverBase.CcrHelpers.InvokeWithRetry(new AddVideoSourceConfigurationRequest(request), resultPort, AddVideoSourceConfigurationCcrInternal, DispatcherQueue);
            }));
            return resultPort;
        }

        #endregion

        #region RemoveVideoSourceConfiguration

        /// <summary>
        /// Same pattern; success posts the RemoveVideoSourceConfigurationResponse.
        /// </summary>
        public PortSet<RemoveVideoSourceConfigurationResponse, Exception> RemoveVideoSourceConfigurationCcr(RemoveVideoSourceConfiguration request)
        {
            var resultPort = new PortSet<RemoveVideoSourceConfigurationResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                return UnitDriverBase.CcrHelpers.InvokeWithRetry(new RemoveVideoSourceConfigurationRequest(request), resultPort, RemoveVideoSourceConfigurationCcrInternal, DispatcherQueue);
            }));
            return resultPort;
        }

        #endregion

        #region AddAudioEncoderConfiguration

        public PortSet<AddAudioEncoderConfigurationResponse, Exception> AddAudioEncoderConfigurationCcr(AddAudioEncoderConfiguration request)
        {
            var resultPort = new PortSet<AddAudioEncoderConfigurationResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // The handler here is AddAudioEncoderConfigurationIterator rather than an
                // ...Internal one, but it is passed to InvokeWithRetry in exactly the same
                // position and shape.
                return UnitDriverBase.CcrHelpers.InvokeWithRetry(new AddAudioEncoderConfigurationRequest(request), resultPort, AddAudioEncoderConfigurationIterator, DispatcherQueue);
            }));
            return resultPort;
        }

        #endregion

        #region RemoveAudioEncoderConfiguration

        public PortSet<RemoveAudioEncoderConfigurationResponse, Exception> RemoveAudioEncoderConfigurationCcr(RemoveAudioEncoderConfiguration request)
        {
            var resultPort = new PortSet<RemoveAudioEncoderConfigurationResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // Also uses an ...Iterator handler, with the same request wrapping and port
                // passing as the other operations.
                return UnitDriverBase.CcrHelpers.InvokeWithRetry(new RemoveAudioEncoderConfigurationRequest(request), resultPort, RemoveAudioEncoderConfigurationIterator, DispatcherQueue);
            }));
            return resultPort;
        }

        #endregion

        #region AddAudioSourceConfiguration

        public PortSet<AddAudioSourceConfigurationResponse, Exception> AddAudioSourceConfigurationCcr(AddAudioSourceConfiguration request)
        {
            var resultPort = new PortSet<AddAudioSourceConfigurationResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // Uses the AddAudioSourceConfigurationIterator handler; the retry helper, queue
                // and port are wired as in the other operations.
                return UnitDriverBase.CcrHelpers.InvokeWithRetry(new AddAudioSourceConfigurationRequest(request), resultPort, AddAudioSourceConfigurationIterator, DispatcherQueue);
            }));
            return resultPort;
        }

        #endregion

        #region RemoveAudioSourceConfiguration

        public PortSet<RemoveAudioSourceConfigurationResponse, Exception> RemoveAudioSourceConfigurationCcr(RemoveAudioSourceConfiguration request)
        {
            var resultPort = new PortSet<RemoveAudioSourceConfigurationResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
            {
                // Uses the RemoveAudioSourceConfigurationIterator handler; the outcome reaches the
                // caller only through resultPort.
                return UnitDriverBase.CcrHelpers.InvokeWithRetry(new RemoveAudioSourceConfigurationRequest(request), resultPort, RemoveAudioSourceConfigurationIterator, DispatcherQueue);
            }));
            return resultPort;
        }

        #endregion
    }
}
