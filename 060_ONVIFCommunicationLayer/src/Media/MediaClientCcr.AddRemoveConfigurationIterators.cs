namespace ONVIFCommunicationLayer.Media
{
    using Microsoft.Ccr.Core; 
    using OnvifServicesLatest.Media;
    using System;
    using System.Collections.Generic; 

    /// <summary>
    /// CCR client for the Media service. 
    /// </summary>
    public partial class MediaClientCcr : IDisposable
    {
        /// <summary>
        /// Add an AudioEncoderConfiguration to an existing profile. If a configuration exists that operates on the same ‘kind of essence’ (in this case 'audio') it will be replaced by the new configuration.
        /// </summary>
        /// <param name="request">Request</param>
        /// <returns>OnvifServicesLatest.Media.AddAudioEncoderConfigurationResponse - returned message</returns>

        public PortSet<AddAudioEncoderConfigurationResponse, Exception> AddAudioEncoderConfiguration(AddAudioEncoderConfigurationRequest request)
        {
            // The port carries either the response or an Exception; callers must receive on both
            // types, since a failure is posted rather than thrown.
            PortSet<AddAudioEncoderConfigurationResponse, Exception> resultPort = new PortSet<AddAudioEncoderConfigurationResponse, Exception>();
            // Activate only schedules the iterator, so this method returns before the camera has
            // answered and the caller waits on the returned port.
            Activate(Arbiter.FromIteratorHandler(() => AddAudioEncoderConfigurationIterator(request, resultPort)));
            // Returned as the PortSet, so the caller can receive the exception as well as the
            // response.
            return resultPort;
        }

        /// <summary>
        /// Runs as a CCR iterator: the method pauses at the yield until the asynchronous call has
        /// either completed or failed, so the code after the yield sees the final value of failed.
        /// Exactly one message reaches resultPort per call, either the response or the exception,
        /// never both.
        /// </summary>
        private IEnumerator<ITask> AddAudioEncoderConfigurationIterator(AddAudioEncoderConfigurationRequest request, PortSet<AddAudioEncoderConfigurationResponse, Exception> resultPort)
        {
            // Acquired before the request so every path below must give the channel back to the
            // pool exactly once, either as healthy or as failed.
            var serviceChannel = this.serviceChannelPool.AcquireServiceChannel();
            bool failed = false;
            // The lambdas handed to FromAsyncEndMethod run before the iterator resumes, which is
            // why setting failed inside the failure handler takes effect for the check below. A
            // null result object posts null to the caller as the response rather than an
            // exception, because of the null-conditional access.
            yield return Arbiter.FromAsyncEndMethod(HandleOperationTimeout, (AsyncCallback callback) => serviceChannel.BeginAddAudioEncoderConfiguration(request, callback, null), (AddAudioEncoderConfigurationResponse1 result) => resultPort.Post(result?.AddAudioEncoderConfigurationResponse), (Exception failureException) =>
            {
                resultPort.Post(failureException);
                failed = true;
            });
            // A channel that raised a failure goes back through the failed-channel path so the
            // pool can treat it differently from a healthy one; handing it to
            // RelinquishServiceChannel instead would return it to the pool as usable.
            if (failed == true)
            {
                this.serviceChannelPool.RelinquishFailedServiceChannel(serviceChannel);
                // Stops here so the channel is relinquished only once; falling through would also
                // hand the failed channel back as a healthy one.
                yield break;
            }

            // Reached only when the call succeeded, including a success that posted a null
            // response.
            this.serviceChannelPool.RelinquishServiceChannel(serviceChannel);
        }

        /// <summary>
        /// Remove an AudioEncoderConfiguration from an existing profile. Each profile shall at least consist of a video source configuration, a video encoder configuration, a PTZ configuration and metadata configuration (before ONVIF 1.02 a video analytics configuration was required too). 
        /// </summary>
        /// <param name="request">Request</param>
        /// <returns>OnvifServicesLatest.Media.RemoveAudioEncoderConfigurationResponse - returned message</returns>

        public PortSet<RemoveAudioEncoderConfigurationResponse, Exception> RemoveAudioEncoderConfiguration(RemoveAudioEncoderConfigurationRequest request)
        {
            PortSet<RemoveAudioEncoderConfigurationResponse, Exception> resultPort = new PortSet<RemoveAudioEncoderConfigurationResponse, Exception>();
            Activate(Arbiter.FromIteratorHandler(() => RemoveAudioEncoderConfigurationIterator(request, resultPort)));
            return resultPort;
        }

        /// <summary>
        /// Same flow as the other iterators: one post to resultPort, then exactly one relinquish of
        /// the channel, chosen by whether the failure handler ran.
        /// </summary>
        private IEnumerator<ITask> RemoveAudioEncoderConfigurationIterator(RemoveAudioEncoderConfigurationRequest request, PortSet<RemoveAudioEncoderConfigurationResponse, Exception> resultPort)
        {
            var serviceChannel = this.serviceChannelPool.AcquireServiceChannel();
            bool failed = false;
            // failed is written by the failure handler and read only after the yield resumes, so
            // its value is settled by the time of the check.
            yield return Arbiter.FromAsyncEndMethod(HandleOperationTimeout, (AsyncCallback callback) => serviceChannel.BeginRemoveAudioEncoderConfiguration(request, callback, null), (RemoveAudioEncoderConfigurationResponse1 result) => resultPort.Post(result?.RemoveAudioEncoderConfigurationResponse), (Exception failureException) =>
            {
                resultPort.Post(failureException);
                failed = true;
            });
            // A failed channel must not reach RelinquishServiceChannel; the yield break below
            // guarantees only one of the two relinquish calls runs.
            if (failed == true)
            {
                this.serviceChannelPool.RelinquishFailedServiceChannel(serviceChannel);
                yield break;
            }

            this.serviceChannelPool.RelinquishServiceChannel(serviceChannel);
        }

        /// <summary>
        /// Adds an AudioSourceConfiguration to an existing media profile. If a configuration exists that operates on the same 'kind of essence' (in this case audio), it shall be replaced by the new configuration.
        /// </summary>
        /// <param name="request">Request</param>
        /// <returns>OnvifServicesLatest.Media.AddAudioSourceConfigurationResponse - returned message</returns>

        public PortSet<AddAudioSourceConfigurationResponse, Exception> AddAudioSourceConfiguration(AddAudioSourceConfigurationRequest request)
        {
            PortSet<AddAudioSourceConfigurationResponse, Exception> resultPort = new PortSet<AddAudioSourceConfigurationResponse, Exception>();
            Activate(Arbiter.FromIteratorHandler(() => AddAudioSourceConfigurationIterator(request, resultPort)));
            return resultPort;
        }

        /// <summary>
        /// Same acquire, call, relinquish order as the other iterators; the response is posted
        /// before the channel is returned, so a caller may see the answer while the channel is
        /// still held.
        /// </summary>
        private IEnumerator<ITask> AddAudioSourceConfigurationIterator(AddAudioSourceConfigurationRequest request, PortSet<AddAudioSourceConfigurationResponse, Exception> resultPort)
        {
            var serviceChannel = this.serviceChannelPool.AcquireServiceChannel();
            bool failed = false;
            // A null result yields a null response on the port, not an exception.
            yield return Arbiter.FromAsyncEndMethod(HandleOperationTimeout, (AsyncCallback callback) => serviceChannel.BeginAddAudioSourceConfiguration(request, callback, null), (AddAudioSourceConfigurationResponse1 result) => resultPort.Post(result?.AddAudioSourceConfigurationResponse), (Exception failureException) =>
            {
                resultPort.Post(failureException);
                failed = true;
            });
            // Failure path: the channel is flagged as failed and the success release below is
            // skipped.
            if (failed == true)
            {
                this.serviceChannelPool.RelinquishFailedServiceChannel(serviceChannel);
                yield break;
            }

            this.serviceChannelPool.RelinquishServiceChannel(serviceChannel);
        }

        /// <summary>
        /// Remove an AudioSourceConfiguration from an existing profile. Each profile shall at least consist of a video source configuration, a video encoder configuration, a PTZ configuration and metadata configuration (before ONVIF 1.02 a video analytics configuration was required too). 
        /// </summary>
        /// <param name="request">Request</param>
        /// <returns>OnvifServicesLatest.Media.RemoveAudioSourceConfigurationResponse - returned message</returns>

        public PortSet<RemoveAudioSourceConfigurationResponse, Exception> RemoveAudioSourceConfiguration(RemoveAudioSourceConfigurationRequest request)
        {
            PortSet<RemoveAudioSourceConfigurationResponse, Exception> resultPort = new PortSet<RemoveAudioSourceConfigurationResponse, Exception>();
            Activate(Arbiter.FromIteratorHandler(() => RemoveAudioSourceConfigurationIterator(request, resultPort)));
            return resultPort;
        }

        /// <summary>
        /// One message on resultPort and one relinquish of the channel per call, whatever the
        /// outcome.
        /// </summary>
        private IEnumerator<ITask> RemoveAudioSourceConfigurationIterator(RemoveAudioSourceConfigurationRequest request, PortSet<RemoveAudioSourceConfigurationResponse, Exception> resultPort)
        {
            var serviceChannel = this.serviceChannelPool.AcquireServiceChannel();
            bool failed = false;
            yield return Arbiter.FromAsyncEndMethod(HandleOperationTimeout, (AsyncCallback callback) => serviceChannel.BeginRemoveAudioSourceConfiguration(request, callback, null), (RemoveAudioSourceConfigurationResponse1 result) => resultPort.Post(result?.RemoveAudioSourceConfigurationResponse), (Exception failureException) =>
            {
                resultPort.Post(failureException);
                failed = true;
            });
            // The failed-channel release and the early exit keep a broken channel out of the
            // healthy pool.
            if (failed == true)
            {
                this.serviceChannelPool.RelinquishFailedServiceChannel(serviceChannel);
                yield break;
            }

            this.serviceChannelPool.RelinquishServiceChannel(serviceChannel);
        }

        /// <summary>
        /// Add a PTZ configuration to an existing media profile. If a PTZ configuration exists in the profile, it shall be replaced.
        /// </summary>
        /// <param name="request">Request</param>
        /// <returns>OnvifServicesLatest.Media.AddPTZConfigurationResponse - returned message</returns>

        public PortSet<AddPTZConfigurationResponse, Exception> AddPTZConfiguration(AddPTZConfigurationRequest request)
        {
            PortSet<AddPTZConfigurationResponse, Exception> resultPort = new PortSet<AddPTZConfigurationResponse, Exception>();
            Activate(Arbiter.FromIteratorHandler(() => AddPTZConfigurationIterator(request, resultPort)));
            return resultPort;
        }

        /// <summary>
        /// Follows the common pattern; the failed flag is the only link between the failure handler
        /// and the release decision below.
        /// </summary>
        private IEnumerator<ITask> AddPTZConfigurationIterator(AddPTZConfigurationRequest request, PortSet<AddPTZConfigurationResponse, Exception> resultPort)
        {
            var serviceChannel = this.serviceChannelPool.AcquireServiceChannel();
            bool failed = false;
            yield return Arbiter.FromAsyncEndMethod(HandleOperationTimeout, (AsyncCallback callback) => serviceChannel.BeginAddPTZConfiguration(request, callback, null), (AddPTZConfigurationResponse1 result) => resultPort.Post(result?.AddPTZConfigurationResponse), (Exception failureException) =>
            {
                resultPort.Post(failureException);
                failed = true;
            });
            // A channel whose call failed goes back only through the failed path.
            if (failed == true)
            {
                this.serviceChannelPool.RelinquishFailedServiceChannel(serviceChannel);
                yield break;
            }

            this.serviceChannelPool.RelinquishServiceChannel(serviceChannel);
        }

        /// <summary>
        /// Remove PTZ configuration from an existing profile. Each profile shall at least consist of a video source configuration, a video encoder configuration, PTZ configuration and metadata configuration (before ONVIF 1.02 a video analytics configuration was required too).  
        /// </summary>
        /// <param name="request">Request</param>
        /// <returns>OnvifServicesLatest.Media.RemovePTZConfigurationResponse - returned message</returns>

        public PortSet<RemovePTZConfigurationResponse, Exception> RemovePTZConfiguration(RemovePTZConfigurationRequest request)
        {
            PortSet<RemovePTZConfigurationResponse, Exception> resultPort = new PortSet<RemovePTZConfigurationResponse, Exception>();
            Activate(Arbiter.FromIteratorHandler(() => RemovePTZConfigurationIterator(request, resultPort)));
            return resultPort;
        }

        /// <summary>
        /// One response or one exception is posted, and the channel is relinquished exactly once.
        /// </summary>
        private IEnumerator<ITask> RemovePTZConfigurationIterator(RemovePTZConfigurationRequest request, PortSet<RemovePTZConfigurationResponse, Exception> resultPort)
        {
            var serviceChannel = this.serviceChannelPool.AcquireServiceChannel();
            bool failed = false;
            yield return Arbiter.FromAsyncEndMethod(HandleOperationTimeout, (AsyncCallback callback) => serviceChannel.BeginRemovePTZConfiguration(request, callback, null), (RemovePTZConfigurationResponse1 result) => resultPort.Post(result?.RemovePTZConfigurationResponse), (Exception failureException) =>
            {
                resultPort.Post(failureException);
                failed = true;
            });
            // Without the early exit a failed channel would be relinquished twice, once as failed
            // and once as healthy.
            if (failed == true)
            {
                this.serviceChannelPool.RelinquishFailedServiceChannel(serviceChannel);
                yield break;
            }

            this.serviceChannelPool.RelinquishServiceChannel(serviceChannel);
        }

        /// <summary>
        /// Add a VideoAnalyticsConfiguration to an existing media profile.<br />If a VideoAnalyticsConfiguration exists in the profile it shall be replaced.
        /// </summary>
        /// <param name="request">Request</param>
        /// <returns>OnvifServicesLatest.Media.AddVideoAnalyticsConfigurationResponse - returned message</returns>

        public PortSet<AddVideoAnalyticsConfigurationResponse, Exception> AddVideoAnalyticsConfiguration(AddVideoAnalyticsConfigurationRequest request)
        {
            PortSet<AddVideoAnalyticsConfigurationResponse, Exception> resultPort = new PortSet<AddVideoAnalyticsConfigurationResponse, Exception>();
            Activate(Arbiter.FromIteratorHandler(() => AddVideoAnalyticsConfigurationIterator(request, resultPort)));
            return resultPort;
        }

        /// <summary>
        /// Same pattern: the outcome of the call decides which pool release is used.
        /// </summary>
        private IEnumerator<ITask> AddVideoAnalyticsConfigurationIterator(AddVideoAnalyticsConfigurationRequest request, PortSet<AddVideoAnalyticsConfigurationResponse, Exception> resultPort)
        {
            var serviceChannel = this.serviceChannelPool.AcquireServiceChannel();
            bool failed = false;
            yield return Arbiter.FromAsyncEndMethod(HandleOperationTimeout, (AsyncCallback callback) => serviceChannel.BeginAddVideoAnalyticsConfiguration(request, callback, null), (AddVideoAnalyticsConfigurationResponse1 result) => resultPort.Post(result?.AddVideoAnalyticsConfigurationResponse), (Exception failureException) =>
            {
                resultPort.Post(failureException);
                failed = true;
            });
            // Failure path releases the channel as failed and ends the iterator.
            if (failed == true)
            {
                this.serviceChannelPool.RelinquishFailedServiceChannel(serviceChannel);
                yield break;
            }

            this.serviceChannelPool.RelinquishServiceChannel(serviceChannel);
        }

        /// <summary>
        /// Remove the VideoAnalyticsConfiguration from an existing profile. Each profile shall at least consist of a video source configuration, a video encoder configuration, a PTZ configuration and a metadata configuration (before ONVIF 1.02 a video analytics configuration was required too).
        /// </summary>
        /// <param name="request">Request</param>
        /// <returns>OnvifServicesLatest.Media.RemoveVideoAnalyticsConfigurationResponse - returned message</returns>

        public PortSet<RemoveVideoAnalyticsConfigurationResponse, Exception> RemoveVideoAnalyticsConfiguration(RemoveVideoAnalyticsConfigurationRequest request)
        {
            PortSet<RemoveVideoAnalyticsConfigurationResponse, Exception> resultPort = new PortSet<RemoveVideoAnalyticsConfigurationResponse, Exception>();
            Activate(Arbiter.FromIteratorHandler(() => RemoveVideoAnalyticsConfigurationIterator(request, resultPort)));
            return resultPort;
        }

        /// <summary>
        /// One post to resultPort and one relinquish per call.
        /// </summary>
        private IEnumerator<ITask> RemoveVideoAnalyticsConfigurationIterator(RemoveVideoAnalyticsConfigurationRequest request, PortSet<RemoveVideoAnalyticsConfigurationResponse, Exception> resultPort)
        {
            var serviceChannel = this.serviceChannelPool.AcquireServiceChannel();
            bool failed = false;
            yield return Arbiter.FromAsyncEndMethod(HandleOperationTimeout, (AsyncCallback callback) => serviceChannel.BeginRemoveVideoAnalyticsConfiguration(request, callback, null), (RemoveVideoAnalyticsConfigurationResponse1 result) => resultPort.Post(result?.RemoveVideoAnalyticsConfigurationResponse), (Exception failureException) =>
            {
                resultPort.Post(failureException);
                failed = true;
            });
            // Keeps a failed channel from being returned as healthy.
            if (failed == true)
            {
                this.serviceChannelPool.RelinquishFailedServiceChannel(serviceChannel);
                yield break;
            }

            this.serviceChannelPool.RelinquishServiceChannel(serviceChannel);
        }

        /// <summary>
        /// Add a MetadataConfiguration to an existing media profile.<br />If a MetadataConfiguration exists in the media profile it shall be replaced.
        /// </summary>
        /// <param name="request">Request</param>
        /// <returns>OnvifServicesLatest.Media.AddMetadataConfigurationResponse - returned message</returns>

        public PortSet<AddMetadataConfigurationResponse, Exception> AddMetadataConfiguration(AddMetadataConfigurationRequest request)
        {
            PortSet<AddMetadataConfigurationResponse, Exception> resultPort = new PortSet<AddMetadataConfigurationResponse, Exception>();
            Activate(Arbiter.FromIteratorHandler(() => AddMetadataConfigurationIterator(request, resultPort)));
            return resultPort;
        }

        /// <summary>
        /// Same pattern as the other iterators; the channel is held for the whole round trip to the
        /// camera.
        /// </summary>
        private IEnumerator<ITask> AddMetadataConfigurationIterator(AddMetadataConfigurationRequest request, PortSet<AddMetadataConfigurationResponse, Exception> resultPort)
        {
            var serviceChannel = this.serviceChannelPool.AcquireServiceChannel();
            bool failed = false;
            yield return Arbiter.FromAsyncEndMethod(HandleOperationTimeout, (AsyncCallback callback) => serviceChannel.BeginAddMetadataConfiguration(request, callback, null), (AddMetadataConfigurationResponse1 result) => resultPort.Post(result?.AddMetadataConfigurationResponse), (Exception failureException) =>
            {
                resultPort.Post(failureException);
                failed = true;
            });
            // The failure handler has already posted the exception; only the channel release
            // remains here.
            if (failed == true)
            {
                this.serviceChannelPool.RelinquishFailedServiceChannel(serviceChannel);
                yield break;
            }

            this.serviceChannelPool.RelinquishServiceChannel(serviceChannel);
        }

        /// <summary>
        /// Remove the MetadataConfiguration from an existing profile. Each profile shall at least consist of a video source configuration, a video encoder configuration, a PTZ configuration and a metadata configuration (before ONVIF 1.02 a video analytics configuration was required too).
        /// </summary>
        /// <param name="request">Request</param>
        /// <returns>OnvifServicesLatest.Media.RemoveMetadataConfigurationResponse - returned message</returns>

        public PortSet<RemoveMetadataConfigurationResponse, Exception> RemoveMetadataConfiguration(RemoveMetadataConfigurationRequest request)
        {
            PortSet<RemoveMetadataConfigurationResponse, Exception> resultPort = new PortSet<RemoveMetadataConfigurationResponse, Exception>();
            Activate(Arbiter.FromIteratorHandler(() => RemoveMetadataConfigurationIterator(request, resultPort)));
            return resultPort;
        }

        /// <summary>
        /// One post to resultPort and one relinquish per call.
        /// </summary>
        private IEnumerator<ITask> RemoveMetadataConfigurationIterator(RemoveMetadataConfigurationRequest request, PortSet<RemoveMetadataConfigurationResponse, Exception> resultPort)
        {
            var serviceChannel = this.serviceChannelPool.AcquireServiceChannel();
            bool failed = false;
            yield return Arbiter.FromAsyncEndMethod(HandleOperationTimeout, (AsyncCallback callback) => serviceChannel.BeginRemoveMetadataConfiguration(request, callback, null), (RemoveMetadataConfigurationResponse1 result) => resultPort.Post(result?.RemoveMetadataConfigurationResponse), (Exception failureException) =>
            {
                resultPort.Post(failureException);
                failed = true;
            });
            // A failed channel is released as failed and the iterator stops.
            if (failed == true)
            {
                this.serviceChannelPool.RelinquishFailedServiceChannel(serviceChannel);
                yield break;
            }

            this.serviceChannelPool.RelinquishServiceChannel(serviceChannel);
        }

        /// <summary>
        /// Add an Audio output configuration to an existing media profile. If a configuration exists that operates on the same 'kind of essence' (in this case audio), it shall be replaced by the new configuration.
        /// </summary>
        /// <param name="request">Request</param>
        /// <returns>OnvifServicesLatest.Media.AddAudioOutputConfigurationResponse - returned message</returns>

        public PortSet<AddAudioOutputConfigurationResponse, Exception> AddAudioOutputConfiguration(AddAudioOutputConfigurationRequest request)
        {
            PortSet<AddAudioOutputConfigurationResponse, Exception> resultPort = new PortSet<AddAudioOutputConfigurationResponse, Exception>();
            Activate(Arbiter.FromIteratorHandler(() => AddAudioOutputConfigurationIterator(request, resultPort)));
            return resultPort;
        }

        /// <summary>
        /// Same acquire, call, relinquish order as the other iterators.
        /// </summary>
        private IEnumerator<ITask> AddAudioOutputConfigurationIterator(AddAudioOutputConfigurationRequest request, PortSet<AddAudioOutputConfigurationResponse, Exception> resultPort)
        {
            var serviceChannel = this.serviceChannelPool.AcquireServiceChannel();
            bool failed = false;
            yield return Arbiter.FromAsyncEndMethod(HandleOperationTimeout, (AsyncCallback callback) => serviceChannel.BeginAddAudioOutputConfiguration(request, callback, null), (AddAudioOutputConfigurationResponse1 result) => resultPort.Post(result?.AddAudioOutputConfigurationResponse), (Exception failureException) =>
            {
                resultPort.Post(failureException);
                failed = true;
            });
            // Failure path: release as failed and skip the healthy release.
            if (failed == true)
            {
                this.serviceChannelPool.RelinquishFailedServiceChannel(serviceChannel);
                yield break;
            }

            this.serviceChannelPool.RelinquishServiceChannel(serviceChannel);
        }

        /// <summary>
        /// Remove an AudioOutputConfiguration from an existing profile. Each profile shall at least consist of a video source configuration, a video encoder configuration, a PTZ configuration and metadata configuration (before ONVIF 1.02 a video analytics configuration was required too).
        /// </summary>
        /// <param name="request">Request</param>
        /// <returns>OnvifServicesLatest.Media.RemoveAudioOutputConfigurationResponse - returned message</returns>

        public PortSet<RemoveAudioOutputConfigurationResponse, Exception> RemoveAudioOutputConfiguration(RemoveAudioOutputConfigurationRequest request)
        {
            PortSet<RemoveAudioOutputConfigurationResponse, Exception> resultPort = new PortSet<RemoveAudioOutputConfigurationResponse, Exception>();
            Activate(Arbiter.FromIteratorHandler(() => RemoveAudioOutputConfigurationIterator(request, resultPort)));
            return resultPort;
        }

        /// <summary>
        /// One response or one exception is posted, and the channel is relinquished exactly once.
        /// </summary>
        private IEnumerator<ITask> RemoveAudioOutputConfigurationIterator(RemoveAudioOutputConfigurationRequest request, PortSet<RemoveAudioOutputConfigurationResponse, Exception> resultPort)
        {
            var serviceChannel = this.serviceChannelPool.AcquireServiceChannel();
            bool failed = false;
            yield return Arbiter.FromAsyncEndMethod(HandleOperationTimeout, (AsyncCallback callback) => serviceChannel.BeginRemoveAudioOutputConfiguration(request, callback, null), (RemoveAudioOutputConfigurationResponse1 result) => resultPort.Post(result?.RemoveAudioOutputConfigurationResponse), (Exception failureException) =>
            {
                resultPort.Post(failureException);
                failed = true;
            });
            // The early exit keeps the channel from being relinquished twice.
            if (failed == true)
            {
                this.serviceChannelPool.RelinquishFailedServiceChannel(serviceChannel);
                yield break;
            }

            this.serviceChannelPool.RelinquishServiceChannel(serviceChannel);
        }

        /// <summary>
        /// Add an AudioDecoderConfiguration to an existing media profile. If a configuration exists that operates on the same 'kind of essence' (in this case 'audio'), it shall be replaced by the new configuration.
        /// </summary>
        /// <param name="request">Request</param>
        /// <returns>OnvifServicesLatest.Media.AddAudioDecoderConfigurationResponse - returned message</returns>

        public PortSet<AddAudioDecoderConfigurationResponse, Exception> AddAudioDecoderConfiguration(AddAudioDecoderConfigurationRequest request)
        {
            PortSet<AddAudioDecoderConfigurationResponse, Exception> resultPort = new PortSet<AddAudioDecoderConfigurationResponse, Exception>();
            Activate(Arbiter.FromIteratorHandler(() => AddAudioDecoderConfigurationIterator(request, resultPort)));
            return resultPort;
        }

        /// <summary>
        /// Same pattern: the failed flag set during the call decides which release is used
        /// afterwards.
        /// </summary>
        private IEnumerator<ITask> AddAudioDecoderConfigurationIterator(AddAudioDecoderConfigurationRequest request, PortSet<AddAudioDecoderConfigurationResponse, Exception> resultPort)
        {
            var serviceChannel = this.serviceChannelPool.AcquireServiceChannel();
            bool failed = false;
            yield return Arbiter.FromAsyncEndMethod(HandleOperationTimeout, (AsyncCallback callback) => serviceChannel.BeginAddAudioDecoderConfiguration(request, callback, null), (AddAudioDecoderConfigurationResponse1 result) => resultPort.Post(result?.AddAudioDecoderConfigurationResponse), (Exception failureException) =>
            {
                resultPort.Post(failureException);
                failed = true;
            });
            // A channel whose call failed is released only through the failed path.
            if (failed == true)
            {
                this.serviceChannelPool.RelinquishFailedServiceChannel(serviceChannel);
                yield break;
            }

            this.serviceChannelPool.RelinquishServiceChannel(serviceChannel);
        }

        /// <summary>
        /// Remove an AudioDecoderConfiguration from an existing media profile
        /// </summary>
        /// <param name="request">Request</param>
        /// <returns>OnvifServicesLatest.Media.RemoveAudioDecoderConfigurationResponse - returned message</returns>

        public PortSet<RemoveAudioDecoderConfigurationResponse, Exception> RemoveAudioDecoderConfiguration(RemoveAudioDecoderConfigurationRequest request)
        {
            PortSet<RemoveAudioDecoderConfigurationResponse, Exception> resultPort = new PortSet<RemoveAudioDecoderConfigurationResponse, Exception>();
            Activate(Arbiter.FromIteratorHandler(() => RemoveAudioDecoderConfigurationIterator(request, resultPort)));
            return resultPort;
        }

        /// <summary>
        /// One post to resultPort and one relinquish per call, whatever the outcome.
        /// </summary>
        private IEnumerator<ITask> RemoveAudioDecoderConfigurationIterator(RemoveAudioDecoderConfigurationRequest request, PortSet<RemoveAudioDecoderConfigurationResponse, Exception> resultPort)
        {
            var serviceChannel = this.serviceChannelPool.AcquireServiceChannel();
            bool failed = false;
            yield return Arbiter.FromAsyncEndMethod(HandleOperationTimeout, (AsyncCallback callback) => serviceChannel.BeginRemoveAudioDecoderConfiguration(request, callback, null), (RemoveAudioDecoderConfigurationResponse1 result) => resultPort.Post(result?.RemoveAudioDecoderConfigurationResponse), (Exception failureException) =>
            {
                resultPort.Post(failureException);
                failed = true;
            });
            // Release as failed and stop, so the healthy release below is never reached after a
            // failure.
            if (failed == true)
            {
                this.serviceChannelPool.RelinquishFailedServiceChannel(serviceChannel);
                yield break;
            }

            this.serviceChannelPool.RelinquishServiceChannel(serviceChannel);
        }
    }
}
