/*
 * Runs each media operation as a CCR iterator over a channel borrowed from serviceChannelPool. An
 * iterator takes a channel and yields one Arbiter.FromAsyncEndMethod step built from
 * HandleOperationTimeout, the Begin call, and two handlers. The success handler posts the
 * response, or the array it carries. The failure handler posts the exception and raises a local
 * flag. After the step, the flag decides how the channel goes back: RelinquishFailedServiceChannel
 * after a failure, RelinquishServiceChannel otherwise. Unlike CallWithOutcome, nothing here runs
 * until the iterator is first stepped.
 */
using System;
using System.Collections.Generic;
using Microsoft.Ccr.Core;
using OnvifServicesLatest;
using OnvifServicesLatest.Media;

namespace ONVIFCommunicationLayer.Media
{
    /// <summary>
    /// The attempts of the MediaClientCcr operations whose wrappers (MediaClientCcr.cs) had no
    /// body in any piece, written as the AddRemoveConfigurationIterators siblings are: a pooled channel, the Begin/End pair,
    /// the response (or the array it carries) or the exception posted once.
    /// </summary>
    public partial class MediaClientCcr
    {
        /// <summary>
        /// The caller receives the whole GetServiceCapabilitiesResponse, and resultPort gets
        /// exactly one post: either that response or the exception.
        /// </summary>
        private IEnumerator<ITask> GetServiceCapabilitiesCcrInternal(GetServiceCapabilitiesRequest request, PortSet<GetServiceCapabilitiesResponse, Exception> resultPort)
        {
            // The channel is borrowed before the yield and returned to the pool on both paths
            // below. The post to resultPort happens before the channel goes back, so a caller may
            // see the result while the channel is still held.
            var serviceChannel = this.serviceChannelPool.AcquireServiceChannel();
            // Captured by the failure handler's closure, this flag is local to one run of the
            // iterator, so concurrent runs each keep their own.
            bool failed = false;
            // The success handler posts result unchanged; only the failure handler touches failed.
            yield return Arbiter.FromAsyncEndMethod(HandleOperationTimeout, (AsyncCallback callback) => serviceChannel.BeginGetServiceCapabilities(request, callback, null), (GetServiceCapabilitiesResponse result) => resultPort.Post(result), (Exception failureException) =>
            {
                resultPort.Post(failureException);
                failed = true;
            });
            // The check relies on the yielded step having run one of the two handlers before the
            // iterator resumes.
            if (failed == true)
            {
                this.serviceChannelPool.RelinquishFailedServiceChannel(serviceChannel);
                // The yield break skips the normal relinquish below. Without it, a failed channel
                // would be relinquished a second time.
                yield break;
            }

            // Reached only when the success handler ran and failed stayed false.
            this.serviceChannelPool.RelinquishServiceChannel(serviceChannel);
        }

        /// <summary>
        /// Posts result?.GetVideoSourcesResponse1, the VideoSource array, not the response. A null
        /// response posts null rather than throwing.
        /// </summary>
        private IEnumerator<ITask> GetVideoSourcesCcrInternal(GetVideoSourcesRequest request, PortSet<VideoSource[], Exception> resultPort)
        {
            var serviceChannel = this.serviceChannelPool.AcquireServiceChannel();
            bool failed = false;
            yield return Arbiter.FromAsyncEndMethod(HandleOperationTimeout, (AsyncCallback callback) => serviceChannel.BeginGetVideoSources(request, callback, null), (GetVideoSourcesResponse result) => resultPort.Post(result?.GetVideoSourcesResponse1), (Exception failureException) =>
            {
                resultPort.Post(failureException);
                failed = true;
            });
            if (failed == true)
            {
                this.serviceChannelPool.RelinquishFailedServiceChannel(serviceChannel);
                yield break;
            }

            this.serviceChannelPool.RelinquishServiceChannel(serviceChannel);
        }

        /// <summary>
        /// Same unwrapping as GetVideoSourcesCcrInternal, here down to the AudioSource array.
        /// </summary>
        private IEnumerator<ITask> GetAudioSourcesCcrInternal(GetAudioSourcesRequest request, PortSet<AudioSource[], Exception> resultPort)
        {
            var serviceChannel = this.serviceChannelPool.AcquireServiceChannel();
            bool failed = false;
            yield return Arbiter.FromAsyncEndMethod(HandleOperationTimeout, (AsyncCallback callback) => serviceChannel.BeginGetAudioSources(request, callback, null), (GetAudioSourcesResponse result) => resultPort.Post(result?.GetAudioSourcesResponse1), (Exception failureException) =>
            {
                resultPort.Post(failureException);
                failed = true;
            });
            if (failed == true)
            {
                this.serviceChannelPool.RelinquishFailedServiceChannel(serviceChannel);
                yield break;
            }

            this.serviceChannelPool.RelinquishServiceChannel(serviceChannel);
        }

        /// <summary>
        /// A null response puts a null array on the port, so users of this AudioOutput[] port must
        /// expect null as well as an empty array.
        /// </summary>
        private IEnumerator<ITask> GetAudioOutputsCcrInternal(GetAudioOutputsRequest request, PortSet<AudioOutput[], Exception> resultPort)
        {
            var serviceChannel = this.serviceChannelPool.AcquireServiceChannel();
            bool failed = false;
            yield return Arbiter.FromAsyncEndMethod(HandleOperationTimeout, (AsyncCallback callback) => serviceChannel.BeginGetAudioOutputs(request, callback, null), (GetAudioOutputsResponse result) => resultPort.Post(result?.GetAudioOutputsResponse1), (Exception failureException) =>
            {
                resultPort.Post(failureException);
                failed = true;
            });
            if (failed == true)
            {
                this.serviceChannelPool.RelinquishFailedServiceChannel(serviceChannel);
                yield break;
            }

            this.serviceChannelPool.RelinquishServiceChannel(serviceChannel);
        }

        /// <summary>
        /// Posts the whole CreateProfileResponse without unwrapping it.
        /// </summary>
        private IEnumerator<ITask> CreateProfileCcrInternal(CreateProfileRequest request, PortSet<CreateProfileResponse, Exception> resultPort)
        {
            var serviceChannel = this.serviceChannelPool.AcquireServiceChannel();
            bool failed = false;
            yield return Arbiter.FromAsyncEndMethod(HandleOperationTimeout, (AsyncCallback callback) => serviceChannel.BeginCreateProfile(request, callback, null), (CreateProfileResponse result) => resultPort.Post(result), (Exception failureException) =>
            {
                resultPort.Post(failureException);
                failed = true;
            });
            if (failed == true)
            {
                this.serviceChannelPool.RelinquishFailedServiceChannel(serviceChannel);
                yield break;
            }

            this.serviceChannelPool.RelinquishServiceChannel(serviceChannel);
        }

        /// <summary>
        /// GetProfile keeps the response wrapper on the port, while GetProfiles below posts only
        /// its Profiles array.
        /// </summary>
        private IEnumerator<ITask> GetProfileCcrInternal(GetProfileRequest request, PortSet<GetProfileResponse, Exception> resultPort)
        {
            var serviceChannel = this.serviceChannelPool.AcquireServiceChannel();
            bool failed = false;
            yield return Arbiter.FromAsyncEndMethod(HandleOperationTimeout, (AsyncCallback callback) => serviceChannel.BeginGetProfile(request, callback, null), (GetProfileResponse result) => resultPort.Post(result), (Exception failureException) =>
            {
                resultPort.Post(failureException);
                failed = true;
            });
            if (failed == true)
            {
                this.serviceChannelPool.RelinquishFailedServiceChannel(serviceChannel);
                yield break;
            }

            this.serviceChannelPool.RelinquishServiceChannel(serviceChannel);
        }

        /// <summary>
        /// Posts result?.Profiles. Here the array property is named Profiles rather than the
        /// Response1 form, and a null response posts null.
        /// </summary>
        private IEnumerator<ITask> GetProfilesCcrInternal(GetProfilesRequest request, PortSet<Profile[], Exception> resultPort)
        {
            var serviceChannel = this.serviceChannelPool.AcquireServiceChannel();
            bool failed = false;
            yield return Arbiter.FromAsyncEndMethod(HandleOperationTimeout, (AsyncCallback callback) => serviceChannel.BeginGetProfiles(request, callback, null), (GetProfilesResponse result) => resultPort.Post(result?.Profiles), (Exception failureException) =>
            {
                resultPort.Post(failureException);
                failed = true;
            });
            if (failed == true)
            {
                this.serviceChannelPool.RelinquishFailedServiceChannel(serviceChannel);
                yield break;
            }

            this.serviceChannelPool.RelinquishServiceChannel(serviceChannel);
        }

        /// <summary>
        /// The Add and Remove configuration operations all post the whole response and return the
        /// channel the same way as the queries above.
        /// </summary>
        private IEnumerator<ITask> AddVideoEncoderConfigurationCcrInternal(AddVideoEncoderConfigurationRequest request, PortSet<AddVideoEncoderConfigurationResponse, Exception> resultPort)
        {
            var serviceChannel = this.serviceChannelPool.AcquireServiceChannel();
            bool failed = false;
            yield return Arbiter.FromAsyncEndMethod(HandleOperationTimeout, (AsyncCallback callback) => serviceChannel.BeginAddVideoEncoderConfiguration(request, callback, null), (AddVideoEncoderConfigurationResponse result) => resultPort.Post(result), (Exception failureException) =>
            {
                resultPort.Post(failureException);
                failed = true;
            });
            if (failed == true)
            {
                this.serviceChannelPool.RelinquishFailedServiceChannel(serviceChannel);
                yield break;
            }

            this.serviceChannelPool.RelinquishServiceChannel(serviceChannel);
        }

        /// <summary>
        /// A failed removal posts only the exception; no response object reaches resultPort on that
        /// path.
        /// </summary>
        private IEnumerator<ITask> RemoveVideoEncoderConfigurationCcrInternal(RemoveVideoEncoderConfigurationRequest request, PortSet<RemoveVideoEncoderConfigurationResponse, Exception> resultPort)
        {
            var serviceChannel = this.serviceChannelPool.AcquireServiceChannel();
            bool failed = false;
            yield return Arbiter.FromAsyncEndMethod(HandleOperationTimeout, (AsyncCallback callback) => serviceChannel.BeginRemoveVideoEncoderConfiguration(request, callback, null), (RemoveVideoEncoderConfigurationResponse result) => resultPort.Post(result), (Exception failureException) =>
            {
                resultPort.Post(failureException);
                failed = true;
            });
            if (failed == true)
            {
                this.serviceChannelPool.RelinquishFailedServiceChannel(serviceChannel);
                yield break;
            }

            this.serviceChannelPool.RelinquishServiceChannel(serviceChannel);
        }

        /// <summary>
        /// Same acquire, single step and relinquish pattern, with the request passed to
        /// BeginAddVideoSourceConfiguration unchanged.
        /// </summary>
        private IEnumerator<ITask> AddVideoSourceConfigurationCcrInternal(AddVideoSourceConfigurationRequest request, PortSet<AddVideoSourceConfigurationResponse, Exception> resultPort)
        {
            var serviceChannel = this.serviceChannelPool.AcquireServiceChannel();
            bool failed = false;
            yield return Arbiter.FromAsyncEndMethod(HandleOperationTimeout, (AsyncCallback callback) => serviceChannel.BeginAddVideoSourceConfiguration(request, callback, null), (AddVideoSourceConfigurationResponse result) => resultPort.Post(result), (Exception failureException) =>
            {
                resultPort.Post(failureException);
                failed = true;
            });
            if (failed == true)
            {
                this.serviceChannelPool.RelinquishFailedServiceChannel(serviceChannel);
                yield break;
            }

            this.serviceChannelPool.RelinquishServiceChannel(serviceChannel);
        }

        /// <summary>
        /// A new operation added here must keep the order acquire, single yield, flag check,
        /// relinquish, so that every borrowed channel goes back exactly once.
        /// </summary>
        private IEnumerator<ITask> RemoveVideoSourceConfigurationCcrInternal(RemoveVideoSourceConfigurationRequest request, PortSet<RemoveVideoSourceConfigurationResponse, Exception> resultPort)
        {
            var serviceChannel = this.serviceChannelPool.AcquireServiceChannel();
            bool failed = false;
            yield return Arbiter.FromAsyncEndMethod(HandleOperationTimeout, (AsyncCallback callback) => serviceChannel.BeginRemoveVideoSourceConfiguration(request, callback, null), (RemoveVideoSourceConfigurationResponse result) => resultPort.Post(result), (Exception failureException) =>
            {
                resultPort.Post(failureException);
                failed = true;
            });
            if (failed == true)
            {
                this.serviceChannelPool.RelinquishFailedServiceChannel(serviceChannel);
                yield break;
            }

            // Final step of the successful path: the response is already posted, and the iterator
            // ends here.
            this.serviceChannelPool.RelinquishServiceChannel(serviceChannel);
        }

    }
}
