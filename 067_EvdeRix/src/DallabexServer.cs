/*
 * Caches the cameras found behind one ONVIF media service and answers ping requests from that
 * cache. Ping first runs Refresh, which refetches profiles only when at least 20 seconds have
 * passed since m_lastUpdateTime, then rebuilds one DallabexCamera per video source token. The
 * timestamp starts at DateTime.MinValue, so the first refresh always fetches, and it moves only
 * through UpdateCameraList or CameraListUpdated. Lookups by Guid read whichever list
 * m_onlineCameras holds at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Ccr.Core;
using OnvifServicesLatest;
using OnvifServicesLatest.Media;
using ONVIFCommunicationLayer.Media;
using ONVIFCommunicationLayer.ServiceWrappers;
using UnitDriverBase;
using UnitDriverCommon;
// The device service's Capabilities, not the media service's of the same name.
using Capabilities = OnvifServicesLatest.Capabilities;

namespace EvdeRix
{
    internal class DallabexServer : IDallabexPinger
    {
        private DateTime m_lastUpdateTime;
        private List<DallabexCamera> m_onlineCameras;

        private readonly ConnectParams m_connectParams;
        private readonly MediaClientCcr m_mediaService;
        private readonly Capabilities m_capabilities;
        private readonly uint m_driverGuidDisambiguator;

        /// <summary>
        /// Twenty seconds, compared inclusively, so a gap of exactly 20 s triggers a refetch.
        /// </summary>
        private static readonly TimeSpan s_refreshInterval = new TimeSpan(0, 0, 0, 20);

        public DallabexServer(ConnectParams connectParams, MediaClientCcr mediaService, Capabilities capabilities, uint disambiguator)
        {
            m_onlineCameras = new List<DallabexCamera>();
            m_lastUpdateTime = DateTime.MinValue;
            m_connectParams = connectParams;
            m_mediaService = mediaService;
            m_capabilities = capabilities;
            m_driverGuidDisambiguator = disambiguator;
        }

        private bool NeedsRefresh()
        {
            var currentTimespan = DateTime.UtcNow - m_lastUpdateTime;

            return currentTimespan >= s_refreshInterval;
        }

        public void UpdateCameraList(List<DallabexCamera> cameraList)
        {
            // Clears and refills the existing list in place, so any holder of the list sees the
            // new contents; RetrieveDallabexCameras instead swaps in a new list.
            m_onlineCameras.Clear();
            m_onlineCameras.AddRange(cameraList);

            CameraListUpdated();
        }

        public void CameraListUpdated()
        {
            m_lastUpdateTime = DateTime.UtcNow;
        }

        public DallabexCamera GetCamera(Guid unitGuid)
        {
            // Returns null when no cached camera has the Guid; if several share it, such as
            // several Guid.Empty entries, the first one wins.
            return m_onlineCameras.FirstOrDefault(cam => unitGuid == cam.Guid);
        }

        public IEnumerator<ITask> Ping(ResponseMsg responseMsg, Guid unitGuid, GetPingResponseDelegate returnDelegate)
        {
            // Refresh runs to completion first, so the lookup below sees any list it rebuilt.
            yield return new SafeIterativeTask(() => Refresh(responseMsg));

            var match = m_onlineCameras.Find(c => c.Guid == unitGuid);

            // An unknown Guid and a known camera whose last update is too old both report false.
            returnDelegate(match != null && match.IsOnline);
        }

        internal IEnumerator<ITask> Refresh(ResponseMsg responseMsg)
        {
            if (NeedsRefresh())
            {
                Profile[] profiles = null;
                // On a SOAP failure the fault is written into responseMsg and profiles stays null,
                // so the cached list is left as it was.
                yield return m_mediaService.GetProfilesCcr(new GetProfiles()).Choice(
                    result =>
                    {
                        profiles = result;
                    },
                    exception =>
                    {
                        SoapFaultHelper.HandleServiceException(responseMsg, exception);
                    });

                if (profiles != null)
                {
                    RetrieveDallabexCameras(profiles, m_connectParams);
                }
            }
        }

        private void RetrieveDallabexCameras(Profile[] profiles, ConnectParams connectParams)
        {
            // Builds one camera per video source token. Name comes from the first profile in that
            // token's group, and every camera shares this server's media service and streaming
            // capabilities.
            var profileDict = DallabexHelpers.UpdateProfileDict(profiles);

            var cameraDataList = new List<DallabexCamera>(profileDict.Keys.Count);

            foreach (var kvp in profileDict)
            {
                var token = kvp.Key;

                var guid = DallabexHelpers.GenerateGuidFromToken(token, m_driverGuidDisambiguator);

                var dallabexCamera = new DallabexCamera
                {
                    Name = kvp.Value.First().Name,
                    ConnectParams = connectParams,
                    Guid = guid,
                    Token = token,
                    Profiles = kvp.Value.ToArray(),
                    StreamingCapabilities = m_capabilities.Media.StreamingCapabilities,
                    MediaService = m_mediaService
                };

                cameraDataList.Add(dallabexCamera);
            }

            // m_lastUpdateTime is not changed here.
            m_onlineCameras = cameraDataList;
        }
    }
}
