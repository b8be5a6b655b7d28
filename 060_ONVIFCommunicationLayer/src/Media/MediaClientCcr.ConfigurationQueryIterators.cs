/*
 * Wraps ONVIF media-service calls as CCR iterator tasks that a dispatcher drives to completion.
 * Each method reads the service channel from the shared channelAndEndpoint tuple and turns its
 * Begin/End asynchronous pair into a port with Arbiter.FromAsyncAction. It then yields a choice
 * that routes the outcome to the caller's result port. On success the caller receives the
 * unwrapped payload, or null when the call returns no response object; on failure it receives the
 * exception on the Exception side of the same port. The list queries forward only the
 * configuration array, while the single-item queries and profile deletion forward the whole
 * response object.
 */
using System;
using System.Collections.Generic;
using Microsoft.Ccr.Core;
using OnvifServicesLatest.Media;
using OnvifServicesLatest;

namespace ONVIFCommunicationLayer.Media
{
    public partial class MediaClientCcr : IDisposable
    {
        #region Media Service

        /// <summary>
        /// Because this is an iterator, calling it only builds the enumerator; nothing is read or
        /// sent until a CCR dispatcher advances it. Callers should expect one message on
        /// resultPort: a VideoSourceConfiguration array, which may be null, or an Exception.
        /// </summary>
        public IEnumerator<ITask> GetVideoSourceConfigurations(
            GetVideoSourceConfigurationsRequest request,
            PortSet<VideoSourceConfiguration[], Exception> resultPort)
        {
            // The channel is read when the iterator first runs, not when the method is called, and
            // the lambdas below capture this local, so the Begin call uses whatever channel the
            // tuple holds at that moment.
            MediaChannel serviceChannel = channelAndEndpoint.Item1;

            bool failed = false;
            // FromAsyncAction starts BeginGetVideoSourceConfigurations with its own callback; when
            // that fires, it calls the End method and posts the return value or the thrown
            // exception to a port. Choice is given that port plus one handler per outcome, and
            // yielding the resulting task lets the dispatcher resume this iterator after a handler
            // has run.
            yield return this.Choice(
                Arbiter.FromAsyncAction(
                    callback => serviceChannel.BeginGetVideoSourceConfigurations(request, callback, null),
                    serviceChannel.EndGetVideoSourceConfigurations),
                result => resultPort.Post(result != null ? result.GetVideoSourceConfigurationsResponse1 : null),
                failureException =>
                {
                    // The exception goes to the same PortSet the success value would, so a
                    // caller's receiver must handle both message types; nothing is rethrown here,
                    // so the iterator itself ends normally after the yield.
                    resultPort.Post(failureException);
                    failed = true; 
                }
            );

        }
        /// <summary>
        /// This method has the same shape for video encoder configurations. The caller gets the
        /// VideoEncoderConfiguration array taken from GetVideoEncoderConfigurationsResponse1, or
        /// null when End returns no response object.
        /// </summary>
        public IEnumerator<ITask> GetVideoEncoderConfigurations(
            GetVideoEncoderConfigurationsRequest request,
            PortSet<VideoEncoderConfiguration[], Exception> resultPort)
        {
            MediaChannel serviceChannel = channelAndEndpoint.Item1;

            bool failed = false;
            // A null result from End is not treated as a failure: it is posted as a null array on
            // the success side, so consumers must null-check before iterating.
            yield return this.Choice(
                Arbiter.FromAsyncAction(
                    callback => serviceChannel.BeginGetVideoEncoderConfigurations(request, callback, null),
                    serviceChannel.EndGetVideoEncoderConfigurations),
                result => resultPort.Post(result != null ? result.GetVideoEncoderConfigurationsResponse1 : null),
                failureException =>
                {
                    // This handler runs when the asynchronous call fails, and it takes the place
                    // of the success handler for this request.
                    resultPort.Post(failureException);
                    failed = true;
                }
            );

        }
        /// <summary>
        /// This method lists audio source configurations, posting the array from
        /// GetAudioSourceConfigurationsResponse1, a null array, or the failure exception.
        /// </summary>
        public IEnumerator<ITask> GetAudioSourceConfigurations(
            GetAudioSourceConfigurationsRequest request,
            PortSet<AudioSourceConfiguration[], Exception> resultPort)
        {
            MediaChannel serviceChannel = channelAndEndpoint.Item1;

            bool failed = false;
            yield return this.Choice(
                Arbiter.FromAsyncAction(
                    callback => serviceChannel.BeginGetAudioSourceConfigurations(request, callback, null),
                    serviceChannel.EndGetAudioSourceConfigurations),
                result => resultPort.Post(result != null ? result.GetAudioSourceConfigurationsResponse1 : null),
                failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            );

        }
        /// <summary>
        /// This method lists audio encoder configurations. As with the other list queries, only the
        /// array inside the response wrapper reaches the caller.
        /// </summary>
        public IEnumerator<ITask> GetAudioEncoderConfigurations(
            GetAudioEncoderConfigurationsRequest request,
            PortSet<AudioEncoderConfiguration[], Exception> resultPort)
        {
            MediaChannel serviceChannel = channelAndEndpoint.Item1;

            bool failed = false;
            yield return this.Choice(
                Arbiter.FromAsyncAction(
                    callback => serviceChannel.BeginGetAudioEncoderConfigurations(request, callback, null),
                    serviceChannel.EndGetAudioEncoderConfigurations),
                result => resultPort.Post(result != null ? result.GetAudioEncoderConfigurationsResponse1 : null),
                failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            );

        }
        /// <summary>
        /// This method lists video analytics configurations, with the same null-on-missing-response
        /// and exception-on-failure handling as the other list queries.
        /// </summary>
        public IEnumerator<ITask> GetVideoAnalyticsConfigurations(
            GetVideoAnalyticsConfigurationsRequest request,
            PortSet<VideoAnalyticsConfiguration[], Exception> resultPort)
        {
            MediaChannel serviceChannel = channelAndEndpoint.Item1;

            bool failed = false;
            yield return this.Choice(
                Arbiter.FromAsyncAction(
                    callback => serviceChannel.BeginGetVideoAnalyticsConfigurations(request, callback, null),
                    serviceChannel.EndGetVideoAnalyticsConfigurations),
                result => resultPort.Post(result != null ? result.GetVideoAnalyticsConfigurationsResponse1 : null),
                failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            );

        }
        /// <summary>
        /// This method lists metadata configurations, posting the MetadataConfiguration array taken
        /// from GetMetadataConfigurationsResponse1.
        /// </summary>
        public IEnumerator<ITask> GetMetadataConfigurations(
            GetMetadataConfigurationsRequest request,
            PortSet<MetadataConfiguration[], Exception> resultPort)
        {
            MediaChannel serviceChannel = channelAndEndpoint.Item1;

            bool failed = false;
            yield return this.Choice(
                Arbiter.FromAsyncAction(
                    callback => serviceChannel.BeginGetMetadataConfigurations(request, callback, null),
                    serviceChannel.EndGetMetadataConfigurations),
                result => resultPort.Post(result != null ? result.GetMetadataConfigurationsResponse1 : null),
                failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            );

        }
        /// <summary>
        /// This method lists audio output configurations; the payload is the array from
        /// GetAudioOutputConfigurationsResponse1, or null.
        /// </summary>
        public IEnumerator<ITask> GetAudioOutputConfigurations(
            GetAudioOutputConfigurationsRequest request,
            PortSet<AudioOutputConfiguration[], Exception> resultPort)
        {
            MediaChannel serviceChannel = channelAndEndpoint.Item1;

            bool failed = false;
            yield return this.Choice(
                Arbiter.FromAsyncAction(
                    callback => serviceChannel.BeginGetAudioOutputConfigurations(request, callback, null),
                    serviceChannel.EndGetAudioOutputConfigurations),
                result => resultPort.Post(result != null ? result.GetAudioOutputConfigurationsResponse1 : null),
                failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            );

        }
        /// <summary>
        /// This method lists audio decoder configurations and is the last of the list queries that
        /// unwrap an array before posting.
        /// </summary>
        public IEnumerator<ITask> GetAudioDecoderConfigurations(
            GetAudioDecoderConfigurationsRequest request,
            PortSet<AudioDecoderConfiguration[], Exception> resultPort)
        {
            MediaChannel serviceChannel = channelAndEndpoint.Item1;

            bool failed = false;
            yield return this.Choice(
                Arbiter.FromAsyncAction(
                    callback => serviceChannel.BeginGetAudioDecoderConfigurations(request, callback, null),
                    serviceChannel.EndGetAudioDecoderConfigurations),
                result => resultPort.Post(result != null ? result.GetAudioDecoderConfigurationsResponse1 : null),
                failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            );

        }
        /// <summary>
        /// Unlike the list queries, this one posts the whole GetVideoSourceConfigurationResponse
        /// object rather than an inner field. The caller must read the configuration out of it and
        /// handle a null response.
        /// </summary>
        public IEnumerator<ITask> GetVideoSourceConfiguration(
            GetVideoSourceConfigurationRequest request,
            PortSet<GetVideoSourceConfigurationResponse, Exception> resultPort)
        {
            MediaChannel serviceChannel = channelAndEndpoint.Item1;

            bool failed = false;
            // The result type of the End call and its GetVideoSourceConfigurationResponse property
            // differ, so the ternary picks the property when End returned a non-null object.
            yield return this.Choice(
                Arbiter.FromAsyncAction(
                    callback => serviceChannel.BeginGetVideoSourceConfiguration(request, callback, null),
                    serviceChannel.EndGetVideoSourceConfiguration),
                result => resultPort.Post(result != null ? result.GetVideoSourceConfigurationResponse : null),
                failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            );

        }
        /// <summary>
        /// This method fetches a single video encoder configuration, posting the
        /// GetVideoEncoderConfigurationResponse object or null on success, or the exception on
        /// failure.
        /// </summary>
        public IEnumerator<ITask> GetVideoEncoderConfiguration(
            GetVideoEncoderConfigurationRequest request,
            PortSet<GetVideoEncoderConfigurationResponse, Exception> resultPort)
        {
            MediaChannel serviceChannel = channelAndEndpoint.Item1;

            bool failed = false;
            yield return this.Choice(
                Arbiter.FromAsyncAction(
                    callback => serviceChannel.BeginGetVideoEncoderConfiguration(request, callback, null),
                    serviceChannel.EndGetVideoEncoderConfiguration),
                result => resultPort.Post(result != null ? result.GetVideoEncoderConfigurationResponse : null),
                failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            );

        }
        /// <summary>
        /// This method fetches a single audio source configuration; the payload is the full
        /// GetAudioSourceConfigurationResponse object.
        /// </summary>
        public IEnumerator<ITask> GetAudioSourceConfiguration(
            GetAudioSourceConfigurationRequest request,
            PortSet<GetAudioSourceConfigurationResponse, Exception> resultPort)
        {
            MediaChannel serviceChannel = channelAndEndpoint.Item1;

            bool failed = false;
            yield return this.Choice(
                Arbiter.FromAsyncAction(
                    callback => serviceChannel.BeginGetAudioSourceConfiguration(request, callback, null),
                    serviceChannel.EndGetAudioSourceConfiguration),
                result => resultPort.Post(result != null ? result.GetAudioSourceConfigurationResponse : null),
                failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            );

        }
        /// <summary>
        /// This method fetches a single audio encoder configuration, posting the
        /// GetAudioEncoderConfigurationResponse object itself.
        /// </summary>
        public IEnumerator<ITask> GetAudioEncoderConfiguration(
            GetAudioEncoderConfigurationRequest request,
            PortSet<GetAudioEncoderConfigurationResponse, Exception> resultPort)
        {
            MediaChannel serviceChannel = channelAndEndpoint.Item1;

            bool failed = false;
            yield return this.Choice(
                Arbiter.FromAsyncAction(
                    callback => serviceChannel.BeginGetAudioEncoderConfiguration(request, callback, null),
                    serviceChannel.EndGetAudioEncoderConfiguration),
                result => resultPort.Post(result != null ? result.GetAudioEncoderConfigurationResponse : null),
                failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            );

        }
        /// <summary>
        /// This method fetches a single video analytics configuration, the last single-item query
        /// here; it follows the same whole-response posting rule.
        /// </summary>
        public IEnumerator<ITask> GetVideoAnalyticsConfiguration(
            GetVideoAnalyticsConfigurationRequest request,
            PortSet<GetVideoAnalyticsConfigurationResponse, Exception> resultPort)
        {
            MediaChannel serviceChannel = channelAndEndpoint.Item1;

            bool failed = false;
            yield return this.Choice(
                Arbiter.FromAsyncAction(
                    callback => serviceChannel.BeginGetVideoAnalyticsConfiguration(request, callback, null),
                    serviceChannel.EndGetVideoAnalyticsConfiguration),
                result => resultPort.Post(result != null ? result.GetVideoAnalyticsConfigurationResponse : null),
                failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            );

        }
        

        /// <summary>
        /// This method deletes a profile on the device. Success is signalled by posting
        /// DeleteProfileResponse on the success side; even a null posted there means no exception
        /// was reported, while any failure arrives as an Exception instead.
        /// </summary>
        public IEnumerator<ITask> DeleteProfile(
            DeleteProfileRequest request,
            PortSet<DeleteProfileResponse, Exception> resultPort)
        {
            MediaChannel serviceChannel = channelAndEndpoint.Item1;

            bool failed = false;
            // The choice task is yielded as the iterator's only step, so this iterator finishes
            // right after one of the two handlers has posted to resultPort.
            yield return this.Choice(
                Arbiter.FromAsyncAction(
                    callback => serviceChannel.BeginDeleteProfile(request, callback, null),
                    serviceChannel.EndDeleteProfile),
                result => resultPort.Post(result != null ? result.DeleteProfileResponse : null),
                failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            );

        }

        #endregion
    }
}
