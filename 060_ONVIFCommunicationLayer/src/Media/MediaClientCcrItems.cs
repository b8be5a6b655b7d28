/*
 * Builds media configuration requests from raw constructor arguments and runs each call on a
 * channel made just for it. Each GetXxx names the request, End and result types and passes three
 * lambdas to CallWithOutcome. The lambdas are Begin with the CCR-supplied callback, the matching
 * End, and a selector that pulls the wanted value out of the response. CallWithOutcome creates the
 * request and the channel and wraps the Begin/End pair with Arbiter.FromIAsyncResult. It returns
 * an OutcomeSteps over that outcome, together with two closures that hand the same channel to
 * CleanUpChannel or to AbortChannel.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Microsoft.Ccr.Core;
using OnvifServicesLatest.Media;

namespace ONVIFCommunicationLayer.Media
{
    /// <summary>
    /// What the MediaClientCcr.ConfigurationQueryInternals operations run through a ClientOperation: from a request's body
    /// parts (its Items), steps that make the call on a channel of their own and keep its outcome
    /// (the answer, or the exception) for RunToCompletion to post.
    /// </summary>
    public partial class MediaClientCcr
    {
        /// <summary>
        /// Plural queries return the generated array property directly. The r?. turns a null
        /// response into a null array rather than a NullReferenceException.
        /// </summary>
        private IEnumerator<ITask> GetVideoAnalyticsConfigurations(object[] items) { return CallWithOutcome<GetVideoAnalyticsConfigurationsRequest, GetVideoAnalyticsConfigurationsResponse, OnvifServicesLatest.VideoAnalyticsConfiguration[]>(items, (channel, request, callback) => channel.BeginGetVideoAnalyticsConfigurations(request, callback, null), (channel, ar) => channel.EndGetVideoAnalyticsConfigurations(ar), r => r?.GetVideoAnalyticsConfigurationsResponse1); }
        private IEnumerator<ITask> GetMetadataConfigurations(object[] items) { return CallWithOutcome<GetMetadataConfigurationsRequest, GetMetadataConfigurationsResponse, OnvifServicesLatest.MetadataConfiguration[]>(items, (channel, request, callback) => channel.BeginGetMetadataConfigurations(request, callback, null), (channel, ar) => channel.EndGetMetadataConfigurations(ar), r => r?.GetMetadataConfigurationsResponse1); }
        private IEnumerator<ITask> GetAudioOutputConfigurations(object[] items) { return CallWithOutcome<GetAudioOutputConfigurationsRequest, GetAudioOutputConfigurationsResponse, OnvifServicesLatest.AudioOutputConfiguration[]>(items, (channel, request, callback) => channel.BeginGetAudioOutputConfigurations(request, callback, null), (channel, ar) => channel.EndGetAudioOutputConfigurations(ar), r => r?.GetAudioOutputConfigurationsResponse1); }
        private IEnumerator<ITask> GetAudioDecoderConfigurations(object[] items) { return CallWithOutcome<GetAudioDecoderConfigurationsRequest, GetAudioDecoderConfigurationsResponse, OnvifServicesLatest.AudioDecoderConfiguration[]>(items, (channel, request, callback) => channel.BeginGetAudioDecoderConfigurations(request, callback, null), (channel, ar) => channel.EndGetAudioDecoderConfigurations(ar), r => r?.GetAudioDecoderConfigurationsResponse1); }
        /// <summary>
        /// Single-configuration queries unwrap two levels, GetVideoSourceConfigurationResponse and
        /// then Configuration, and a null at either level gives a null result. The End type here is
        /// the Response1 wrapper, not the inner response.
        /// </summary>
        private IEnumerator<ITask> GetVideoSourceConfiguration(object[] items) { return CallWithOutcome<GetVideoSourceConfigurationRequest, GetVideoSourceConfigurationResponse1, OnvifServicesLatest.VideoSourceConfiguration>(items, (channel, request, callback) => channel.BeginGetVideoSourceConfiguration(request, callback, null), (channel, ar) => channel.EndGetVideoSourceConfiguration(ar), r => r?.GetVideoSourceConfigurationResponse?.Configuration); }
        private IEnumerator<ITask> GetVideoEncoderConfiguration(object[] items) { return CallWithOutcome<GetVideoEncoderConfigurationRequest, GetVideoEncoderConfigurationResponse1, OnvifServicesLatest.VideoEncoderConfiguration>(items, (channel, request, callback) => channel.BeginGetVideoEncoderConfiguration(request, callback, null), (channel, ar) => channel.EndGetVideoEncoderConfiguration(ar), r => r?.GetVideoEncoderConfigurationResponse?.Configuration); }
        private IEnumerator<ITask> GetAudioSourceConfiguration(object[] items) { return CallWithOutcome<GetAudioSourceConfigurationRequest, GetAudioSourceConfigurationResponse1, OnvifServicesLatest.AudioSourceConfiguration>(items, (channel, request, callback) => channel.BeginGetAudioSourceConfiguration(request, callback, null), (channel, ar) => channel.EndGetAudioSourceConfiguration(ar), r => r?.GetAudioSourceConfigurationResponse?.Configuration); }
        private IEnumerator<ITask> GetAudioEncoderConfiguration(object[] items) { return CallWithOutcome<GetAudioEncoderConfigurationRequest, GetAudioEncoderConfigurationResponse1, OnvifServicesLatest.AudioEncoderConfiguration>(items, (channel, request, callback) => channel.BeginGetAudioEncoderConfiguration(request, callback, null), (channel, ar) => channel.EndGetAudioEncoderConfiguration(ar), r => r?.GetAudioEncoderConfigurationResponse?.Configuration); }
        private IEnumerator<ITask> GetVideoAnalyticsConfiguration(object[] items) { return CallWithOutcome<GetVideoAnalyticsConfigurationRequest, GetVideoAnalyticsConfigurationResponse1, OnvifServicesLatest.VideoAnalyticsConfiguration>(items, (channel, request, callback) => channel.BeginGetVideoAnalyticsConfiguration(request, callback, null), (channel, ar) => channel.EndGetVideoAnalyticsConfiguration(ar), r => r?.GetVideoAnalyticsConfigurationResponse?.Configuration); }
        private IEnumerator<ITask> GetMetadataConfiguration(object[] items) { return CallWithOutcome<GetMetadataConfigurationRequest, GetMetadataConfigurationResponse1, OnvifServicesLatest.MetadataConfiguration>(items, (channel, request, callback) => channel.BeginGetMetadataConfiguration(request, callback, null), (channel, ar) => channel.EndGetMetadataConfiguration(ar), r => r?.GetMetadataConfigurationResponse?.Configuration); }
        private IEnumerator<ITask> GetAudioOutputConfiguration(object[] items) { return CallWithOutcome<GetAudioOutputConfigurationRequest, GetAudioOutputConfigurationResponse1, OnvifServicesLatest.AudioOutputConfiguration>(items, (channel, request, callback) => channel.BeginGetAudioOutputConfiguration(request, callback, null), (channel, ar) => channel.EndGetAudioOutputConfiguration(ar), r => r?.GetAudioOutputConfigurationResponse?.Configuration); }
        private IEnumerator<ITask> GetAudioDecoderConfiguration(object[] items) { return CallWithOutcome<GetAudioDecoderConfigurationRequest, GetAudioDecoderConfigurationResponse1, OnvifServicesLatest.AudioDecoderConfiguration>(items, (channel, request, callback) => channel.BeginGetAudioDecoderConfiguration(request, callback, null), (channel, ar) => channel.EndGetAudioDecoderConfiguration(ar), r => r?.GetAudioDecoderConfigurationResponse?.Configuration); }
        /// <summary>
        /// The Compatible queries follow the plural shape: the result is the array on the Response1
        /// property, or null if the response is null.
        /// </summary>
        private IEnumerator<ITask> GetCompatibleVideoEncoderConfigurations(object[] items) { return CallWithOutcome<GetCompatibleVideoEncoderConfigurationsRequest, GetCompatibleVideoEncoderConfigurationsResponse, OnvifServicesLatest.VideoEncoderConfiguration[]>(items, (channel, request, callback) => channel.BeginGetCompatibleVideoEncoderConfigurations(request, callback, null), (channel, ar) => channel.EndGetCompatibleVideoEncoderConfigurations(ar), r => r?.GetCompatibleVideoEncoderConfigurationsResponse1); }
        private IEnumerator<ITask> GetCompatibleVideoSourceConfigurations(object[] items) { return CallWithOutcome<GetCompatibleVideoSourceConfigurationsRequest, GetCompatibleVideoSourceConfigurationsResponse, OnvifServicesLatest.VideoSourceConfiguration[]>(items, (channel, request, callback) => channel.BeginGetCompatibleVideoSourceConfigurations(request, callback, null), (channel, ar) => channel.EndGetCompatibleVideoSourceConfigurations(ar), r => r?.GetCompatibleVideoSourceConfigurationsResponse1); }
        /// <summary>
        /// The type arguments are written out because items is object[]. The lambdas' parameters
        /// are implicitly typed, so TRequest, TEnd and TResult cannot be inferred from them.
        /// </summary>
        private IEnumerator<ITask> GetCompatibleAudioEncoderConfigurations(object[] items) { return CallWithOutcome<GetCompatibleAudioEncoderConfigurationsRequest, GetCompatibleAudioEncoderConfigurationsResponse, OnvifServicesLatest.AudioEncoderConfiguration[]>(items, (channel, request, callback) => channel.BeginGetCompatibleAudioEncoderConfigurations(request, callback, null), (channel, ar) => channel.EndGetCompatibleAudioEncoderConfigurations(ar), r => r?.GetCompatibleAudioEncoderConfigurationsResponse1); }

        /// <summary>
        /// Has no yield, so it is not an iterator. The request, the channel and the
        /// FromIAsyncResult wrapper are all made as soon as a GetXxx is called, before anything
        /// enumerates the returned steps.
        /// </summary>
        private IEnumerator<ITask> CallWithOutcome<TRequest, TEnd, TResult>(object[] items,
            Func<MediaChannel, TRequest, AsyncCallback, IAsyncResult> begin, Func<MediaChannel, IAsyncResult, TEnd> end, Func<TEnd, TResult> result)
            where TRequest : class
        {
            // Picks the TRequest constructor that matches items by count and type. For example,
            // items { "token" } needs a constructor taking one string. A null items array selects
            // the parameterless constructor, and no match throws MissingMethodException. This step
            // runs before the channel is created, so a bad items array leaves no channel behind.
            var request = (TRequest)Activator.CreateInstance(typeof(TRequest), items);
            // The channel comes fresh from MediaChannelFactory for each call, not from a pool.
            // After this method returns, only the lambdas and the two closures below still refer
            // to it.
            var channel = MediaChannelFactory.CreateChannel();
            // The End lambda runs End first and the selector second, so a fault from End surfaces
            // there before any result is selected. The selector sees the End return value and
            // never the request.
            var outcome = Arbiter.FromIAsyncResult(callback => begin(channel, request, callback), ar => result(end(channel, ar)));
            // Both closures capture the same channel, which is cast to IChannel for CleanUpChannel
            // and AbortChannel.
            return new OutcomeSteps<TResult>(outcome, () => CleanUpChannel((System.ServiceModel.Channels.IChannel)channel),
                () => AbortChannel((System.ServiceModel.Channels.IChannel)channel));
        }
    }
}
