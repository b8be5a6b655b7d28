using System;
using System.Collections.Generic;
using Microsoft.Ccr.Core;
using ONVIFCommunicationLayer;
using ONVIFCommunicationLayer.Media;
using ONVIFCommunicationLayer.ServiceWrappers;
using UnitDriverBase;

namespace OnvifServicesLatest.Media
{
    /// <summary>
    /// The Media1 calls in the form SamsungMedia1Client makes them (written from its calls), run
    /// through the media client's own 060 MediaClientCcr; disposing it leaves that client open.
    /// </summary>
    internal sealed class OnvifMediaServices : IDisposable
    {
        private readonly MediaClientCcr m_client;
        private string m_currentProfileToken;

        public OnvifMediaServices(MediaClientCcr client)
        {
            m_client = client;
        }

        public OnvifConnectParams InitializationParams
        {
            get { return m_client.ConnectParams; }
            set { m_client.ConnectParams = value; }
        }

        /// <summary>The time allowed for one call (the connect parameters' ConnectTimeout).</summary>
        public TimeSpan Timeout
        {
            get { return InitializationParams.ConnectTimeout; }
            set { InitializationParams.ConnectTimeout = value; }
        }

        public IEnumerator<ITask> GetProfiles(Action<Profile[]> onResult, Handler<Exception> onException)
        {
            yield return m_client.GetProfilesCcr(new GetProfiles()).Choice(profiles => onResult(profiles), onException);
        }

        /// <summary>A failed query is traced and gives no result.</summary>
        public IEnumerator<ITask> GetVideoEncoderConfigurationOptions(string configurationToken, string profileToken,
            Action<GetVideoEncoderConfigurationOptionsResponse> onResult)
        {
            var request = new GetVideoEncoderConfigurationOptions { ConfigurationToken = configurationToken, ProfileToken = profileToken };
            yield return m_client.GetVideoEncoderConfigurationOptionsCcr(request).Choice(response => onResult(response),
                exception => DebugTrace.Warning("ONVIF", Guid.Empty, "GetVideoEncoderConfigurationOptions: " + exception.Message));
        }

        /// <summary>The profile last set through this object (null before the first).</summary>
        public string GetCurrentProfileToken()
        {
            return m_currentProfileToken;
        }

        /// <summary>
        /// Puts the profile's video encoder configuration into the profile on the device (Media1
        /// has no SetProfile) and calls onSet when the device took it; a failure is traced.
        /// </summary>
        public IEnumerator<ITask> SetProfile(Profile profile, Action onSet)
        {
            var request = new AddVideoEncoderConfiguration { ProfileToken = profile.token, ConfigurationToken = profile.VideoEncoderConfiguration.token };
            yield return m_client.AddVideoEncoderConfigurationCcr(request).Choice(
                response => { m_currentProfileToken = profile.token; onSet(); },
                exception => DebugTrace.Warning("ONVIF", Guid.Empty, "SetProfile " + profile.token + ": " + exception.Message));
        }

        public void Dispose()
        {
        }
    }
}

namespace SamsungUnitDriver.MediaClient
{
    /// <summary>
    /// Where SamsungMedia1Client tells of a Media1 profile it changed on the device behind the
    /// base media client (written from its one call): the change is traced.
    /// </summary>
    internal static class MediaNotificationsContainer
    {
        public static void AddMedia1ProfileEntityNotification(OnvifServicesLatest.Profile profile)
        {
            UnitDriverBase.DebugTrace.Info("Hanwha/Samsung", Guid.Empty, "Media1 profile " + profile.token + " now uses video encoder configuration " + profile.VideoEncoderConfiguration?.token);
        }
    }
}
