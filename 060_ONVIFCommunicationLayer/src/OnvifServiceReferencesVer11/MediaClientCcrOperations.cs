/*
 * Keeps one media channel for the Ver11 media client and makes it again when it has faulted or
 * closed, or when the credentials or address change. The MediaClient getter and UpdateCredentials
 * share a lock, so replacing the factory and creating a channel never interleave. Unlike the
 * device client, every media call shares this single cached channel. MediaPort turns Begin/End
 * pairs into callbacks that get either the response or the exception. MediaChannelExtensions adds
 * Begin overloads that supply a null state object.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using OnvifServicesVer11.OnvifServiceReferencesVer11;
using UnitDriverBase;

namespace ONVIFCommunicationLayer.OnvifServiceReferencesVer11
{
    /// <summary>
    /// What the pieces of the Ver11 media client call: the client's own channel (ConfigurationCalls' tasks,
    /// OptionsAndStreamingCalls' and SyncPointAndSnapshotCalls' Begin/End calls), made again after it faulted or closed and when the credentials or
    /// the address changed, and the callback form of the media operations (ProfileConfigurationCalls).
    /// </summary>
    public partial class MediaClientCcr : CcrHelpers.ICredentialsUpdate
    {
        /// <summary>
        /// Guards m_mediaClient and m_credentialsKey, and the replacement of MediaChannelFactory,
        /// both in the MediaClient getter and in UpdateCredentials.
        /// </summary>
        private readonly object m_mediaClientLock = new object();
        /// <summary>
        /// The cached channel that all media calls share. It is null until first used, and again
        /// after RebuildFactory.
        /// </summary>
        private MediaChannel m_mediaClient;
        /// <summary>
        /// Stays null until the first UpdateCredentials, so that first call only records the key
        /// and never rebuilds.
        /// </summary>
        private string m_credentialsKey;

        /// <summary>Outcomes of ConfigurationCalls' tasks are posted from the pool thread that made the call (no context).</summary>
        private SynchronizationContext _synchronizationContext;

        private MediaChannel MediaClient
        {
            get
            {
                lock (m_mediaClientLock)
                {
                    // A channel is made again only when it is missing, faulted or closed. Any
                    // other state, including Opening, returns the cached channel as it is.
                    if (m_mediaClient == null || ((IChannel)m_mediaClient).State == CommunicationState.Faulted ||
                        ((IChannel)m_mediaClient).State == CommunicationState.Closed)
                    {
                        // The old channel is aborted rather than closed, since a faulted channel
                        // cannot be closed gracefully.
                        if (m_mediaClient != null)
                            ((IChannel)m_mediaClient).Abort();
                        // Under Mono aborting a channel aborts its factory too: then the factory is made again.
                        if (!m_disposed && MediaChannelFactory.State != CommunicationState.Created && MediaChannelFactory.State != CommunicationState.Opened)
                            RebuildFactory(ServiceAddress);
                        // The factory is either the existing usable one or the one just rebuilt.
                        // Either way, the new channel is cached for later callers.
                        m_mediaClient = MediaChannelFactory.CreateChannel();
                    }
                    // The return is inside the lock, so a caller never gets a channel that another
                    // thread is halfway through replacing.
                    return m_mediaClient;
                }
            }
        }

        /// <summary>
        /// Reads of this alias go through MediaClient, so they get the same state check and the
        /// same shared channel.
        /// </summary>
        private MediaChannel _client
        {
            get { return MediaClient; }
        }

        /// <summary>
        /// This alias also routes through MediaClient, so there is only one channel however it is
        /// reached.
        /// </summary>
        private MediaChannel serviceChannel
        {
            get { return MediaClient; }
        }

        private string InternalServiceUri
        {
            // Both URI properties return ServiceAddress, so the internal and endpoint URIs are
            // always the same.
            get { return ServiceAddress; }
        }

        private string OnvifServiceEndpointUri
        {
            get { return ServiceAddress; }
        }

        /// <summary>Builds the factory again (and drops the channel) when the user, password, method or address differ from the last call's.</summary>
        void CcrHelpers.ICredentialsUpdate.UpdateCredentials(string serviceUri)
        {
            // The key joins user, password, authentication method and URI with newlines. Without
            // connect parameters it is just the URI. Example: the same user and URI with a new
            // password gives a different key, which triggers a rebuild.
            var key = ConnectParams == null ? serviceUri : string.Join("\n", ConnectParams.UserName, ConnectParams.Password, ConnectParams.AuthMethod, serviceUri);
            lock (m_mediaClientLock)
            {
                // Nothing is rebuilt on the first call (key was null) or when the key is
                // unchanged. Only a real change replaces the factory.
                if (m_credentialsKey != null && m_credentialsKey != key)
                {
                    // The old factory is aborted before it is replaced, which also ends any
                    // channels made from it.
                    MediaChannelFactory.Abort();
                    RebuildFactory(serviceUri);
                }
                // Stored on every call, so the next call compares against the latest parameters.
                m_credentialsKey = key;
            }
        }

        /// <summary>A new factory for the address, with the connect parameters and the addressing of the one before.</summary>
        private void RebuildFactory(string serviceUri)
        {
            // This reads the old factory's addressing before it is replaced, so the new factory
            // keeps WS-Addressing on or off just as before.
            var useWSAddressing = MediaChannelFactory.Endpoint.Binding.MessageVersion.Addressing != AddressingVersion.None;
            MediaChannelFactory = ServiceWrappers.ClientBuilder.BuildChannelFactory<MediaChannel>(ConnectParams, serviceUri, useWSAddressing);
            // Clearing the cached channel makes the next MediaClient read create one from the new
            // factory.
            m_mediaClient = null;
        }

        private MediaPort Media_Port
        {
            // A new wrapper is made on every read. It holds only the owner, so each call fetches
            // the current channel through MediaClient.
            get { return new MediaPort(this); }
        }

        /// <summary>The media operations with a callback that gets the response, or the exception.</summary>
        private class MediaPort
        {
            private readonly MediaClientCcr m_owner;

            public MediaPort(MediaClientCcr owner)
            {
                m_owner = owner;
            }

            private void Call<T>(Func<MediaChannel, AsyncCallback, IAsyncResult> begin, Func<MediaChannel, IAsyncResult, T> end, Action<T, Exception> callback)
            {
                // The channel is taken once, so End runs on the same channel that Begin was
                // started on, even if MediaClient replaces it in the meantime.
                var channel = m_owner.MediaClient;
                try
                {
                    begin(channel, asyncResult =>
                    {
                        T response;
                        try
                        {
                            // Faults thrown by End are caught and passed to the callback instead
                            // of escaping into the WCF completion thread.
                            response = end(channel, asyncResult);
                        }
                        catch (Exception e)
                        {
                            // On failure the callback gets default(T) and the exception. The
                            // return keeps it from being called a second time with a response.
                            callback(default(T), e);
                            return;
                        }
                        // On success the exception argument is null, so callers can tell the two
                        // outcomes apart by checking it.
                        callback(response, null);
                    });
                }
                catch (Exception e)
                {
                    // Synchronous failures from Begin reach the same callback, on the caller's
                    // thread. Unlike the device client's Call, the shared channel stays open in
                    // every case.
                    callback(default(T), e);
                }
            }

            /// <summary>
            /// Every MediaPort operation passes its request to the matching Begin/End pair, and the
            /// caller's callback, through Call.
            /// </summary>
            public void AddPTZConfiguration(AddPTZConfigurationRequest request, Action<AddPTZConfigurationResponse, Exception> callback)
                => Call((channel, done) => channel.BeginAddPTZConfiguration(request, done, null), (channel, asyncResult) => channel.EndAddPTZConfiguration(asyncResult), callback);

            public void RemovePTZConfiguration(RemovePTZConfigurationRequest request, Action<RemovePTZConfigurationResponse, Exception> callback)
                => Call((channel, done) => channel.BeginRemovePTZConfiguration(request, done, null), (channel, asyncResult) => channel.EndRemovePTZConfiguration(asyncResult), callback);

            public void AddVideoAnalyticsConfiguration(AddVideoAnalyticsConfigurationRequest request, Action<AddVideoAnalyticsConfigurationResponse, Exception> callback)
                => Call((channel, done) => channel.BeginAddVideoAnalyticsConfiguration(request, done, null), (channel, asyncResult) => channel.EndAddVideoAnalyticsConfiguration(asyncResult), callback);

            public void RemoveVideoAnalyticsConfiguration(RemoveVideoAnalyticsConfigurationRequest request, Action<RemoveVideoAnalyticsConfigurationResponse, Exception> callback)
                => Call((channel, done) => channel.BeginRemoveVideoAnalyticsConfiguration(request, done, null), (channel, asyncResult) => channel.EndRemoveVideoAnalyticsConfiguration(asyncResult), callback);

            public void AddMetadataConfiguration(AddMetadataConfigurationRequest request, Action<AddMetadataConfigurationResponse, Exception> callback)
                => Call((channel, done) => channel.BeginAddMetadataConfiguration(request, done, null), (channel, asyncResult) => channel.EndAddMetadataConfiguration(asyncResult), callback);

            public void RemoveMetadataConfiguration(RemoveMetadataConfigurationRequest request, Action<RemoveMetadataConfigurationResponse, Exception> callback)
                => Call((channel, done) => channel.BeginRemoveMetadataConfiguration(request, done, null), (channel, asyncResult) => channel.EndRemoveMetadataConfiguration(asyncResult), callback);

            /// <summary>
            /// Deleting a profile uses the same callback pattern and shares the cached channel with
            /// all the other media operations.
            /// </summary>
            public void DeleteProfile(DeleteProfileRequest request, Action<DeleteProfileResponse, Exception> callback)
                => Call((channel, done) => channel.BeginDeleteProfile(request, done, null), (channel, asyncResult) => channel.EndDeleteProfile(asyncResult), callback);

            /// <summary>
            /// The configuration list reads (video source and encoder, audio source and encoder,
            /// analytics, metadata) each send their request and return through the callback.
            /// </summary>
            public void GetVideoSourceConfigurations(GetVideoSourceConfigurationsRequest request, Action<GetVideoSourceConfigurationsResponse, Exception> callback)
                => Call((channel, done) => channel.BeginGetVideoSourceConfigurations(request, done, null), (channel, asyncResult) => channel.EndGetVideoSourceConfigurations(asyncResult), callback);

            public void GetVideoEncoderConfigurations(GetVideoEncoderConfigurationsRequest request, Action<GetVideoEncoderConfigurationsResponse, Exception> callback)
                => Call((channel, done) => channel.BeginGetVideoEncoderConfigurations(request, done, null), (channel, asyncResult) => channel.EndGetVideoEncoderConfigurations(asyncResult), callback);

            public void GetAudioSourceConfigurations(GetAudioSourceConfigurationsRequest request, Action<GetAudioSourceConfigurationsResponse, Exception> callback)
                => Call((channel, done) => channel.BeginGetAudioSourceConfigurations(request, done, null), (channel, asyncResult) => channel.EndGetAudioSourceConfigurations(asyncResult), callback);

            public void GetAudioEncoderConfigurations(GetAudioEncoderConfigurationsRequest request, Action<GetAudioEncoderConfigurationsResponse, Exception> callback)
                => Call((channel, done) => channel.BeginGetAudioEncoderConfigurations(request, done, null), (channel, asyncResult) => channel.EndGetAudioEncoderConfigurations(asyncResult), callback);

            public void GetVideoAnalyticsConfigurations(GetVideoAnalyticsConfigurationsRequest request, Action<GetVideoAnalyticsConfigurationsResponse, Exception> callback)
                => Call((channel, done) => channel.BeginGetVideoAnalyticsConfigurations(request, done, null), (channel, asyncResult) => channel.EndGetVideoAnalyticsConfigurations(asyncResult), callback);

            public void GetMetadataConfigurations(GetMetadataConfigurationsRequest request, Action<GetMetadataConfigurationsResponse, Exception> callback)
                => Call((channel, done) => channel.BeginGetMetadataConfigurations(request, done, null), (channel, asyncResult) => channel.EndGetMetadataConfigurations(asyncResult), callback);

        }
    }

    /// <summary>The media calls in the form OptionsAndStreamingCalls starts them: Begin with a callback and no state.</summary>
    internal static class MediaChannelExtensions
    {
        /// <summary>
        /// Each extension overload forwards to the generated Begin and passes null as the state
        /// object, so callers supply only the request and the callback.
        /// </summary>
        public static IAsyncResult BeginGetAudioEncoderConfigurationOptions(this MediaChannel channel, GetAudioEncoderConfigurationOptionsRequest request, AsyncCallback callback)
            => channel.BeginGetAudioEncoderConfigurationOptions(request, callback, null);

        public static IAsyncResult BeginGetAudioSourceConfigurationOptions(this MediaChannel channel, GetAudioSourceConfigurationOptionsRequest request, AsyncCallback callback)
            => channel.BeginGetAudioSourceConfigurationOptions(request, callback, null);

        public static IAsyncResult BeginGetGuaranteedNumberOfVideoEncoderInstances(this MediaChannel channel, GetGuaranteedNumberOfVideoEncoderInstancesRequest request, AsyncCallback callback)
            => channel.BeginGetGuaranteedNumberOfVideoEncoderInstances(request, callback, null);

        public static IAsyncResult BeginGetMetadataConfigurationOptions(this MediaChannel channel, GetMetadataConfigurationOptionsRequest request, AsyncCallback callback)
            => channel.BeginGetMetadataConfigurationOptions(request, callback, null);

        /// <summary>
        /// The stream URI request uses the same two-argument Begin form as the option reads.
        /// </summary>
        public static IAsyncResult BeginGetStreamUri(this MediaChannel channel, GetStreamUriRequest request, AsyncCallback callback)
            => channel.BeginGetStreamUri(request, callback, null);

        public static IAsyncResult BeginGetVideoEncoderConfigurationOptions(this MediaChannel channel, GetVideoEncoderConfigurationOptionsRequest request, AsyncCallback callback)
            => channel.BeginGetVideoEncoderConfigurationOptions(request, callback, null);

        public static IAsyncResult BeginGetVideoSourceConfigurationOptions(this MediaChannel channel, GetVideoSourceConfigurationOptionsRequest request, AsyncCallback callback)
            => channel.BeginGetVideoSourceConfigurationOptions(request, callback, null);

        /// <summary>
        /// The Set configuration calls have the same shape: the request and callback are passed
        /// through, and the state is always null.
        /// </summary>
        public static IAsyncResult BeginSetAudioEncoderConfiguration(this MediaChannel channel, SetAudioEncoderConfigurationRequest request, AsyncCallback callback)
            => channel.BeginSetAudioEncoderConfiguration(request, callback, null);

        public static IAsyncResult BeginSetAudioSourceConfiguration(this MediaChannel channel, SetAudioSourceConfigurationRequest request, AsyncCallback callback)
            => channel.BeginSetAudioSourceConfiguration(request, callback, null);

        public static IAsyncResult BeginSetMetadataConfiguration(this MediaChannel channel, SetMetadataConfigurationRequest request, AsyncCallback callback)
            => channel.BeginSetMetadataConfiguration(request, callback, null);

        public static IAsyncResult BeginSetVideoAnalyticsConfiguration(this MediaChannel channel, SetVideoAnalyticsConfigurationRequest request, AsyncCallback callback)
            => channel.BeginSetVideoAnalyticsConfiguration(request, callback, null);

        public static IAsyncResult BeginSetVideoEncoderConfiguration(this MediaChannel channel, SetVideoEncoderConfigurationRequest request, AsyncCallback callback)
            => channel.BeginSetVideoEncoderConfiguration(request, callback, null);

        /// <summary>
        /// Starting and stopping multicast streaming are forwarded the same way, as the last two
        /// overloads.
        /// </summary>
        public static IAsyncResult BeginStartMulticastStreaming(this MediaChannel channel, StartMulticastStreamingRequest request, AsyncCallback callback)
            => channel.BeginStartMulticastStreaming(request, callback, null);

        public static IAsyncResult BeginStopMulticastStreaming(this MediaChannel channel, StopMulticastStreamingRequest request, AsyncCallback callback)
            => channel.BeginStopMulticastStreaming(request, callback, null);
    }
}
