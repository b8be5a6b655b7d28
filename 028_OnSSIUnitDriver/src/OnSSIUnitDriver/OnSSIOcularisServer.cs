using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Channels;
using OnSSIUnitDriver.Communication;
using UnitDriverCommon;

namespace OnSSIUnitDriver
{
    /// <summary>
    /// Caches the camera list of one server and decides when it is stale.
    /// </summary>
    public class OnSSIOcularisServer
    {
        DateTime m_lastUpdateTime;

        /// <summary>
        /// The connection parameters of the OnSSI server.
        /// </summary>
        public ConnectParams ConnectParams { get; private set; }
        
        /// <summary>
        /// The binding associated with this server.
        /// </summary>
        public Binding ServiceBinding { get; set; }

        /// <summary>
        /// The client associated with this server.
        /// </summary>
        public OnSSIClientAsync Client { get; set; }

        /// <summary>
        /// The cameras currently online on this server.
        /// </summary>
        public List<OnSSICamera> OnlineCameras { get; private set; }

        public OnSSIOcularisServer(ConnectParams connectParams)
        {
            // MinValue makes the first NeedsRefresh call return true.
            m_lastUpdateTime = DateTime.MinValue;

            OnlineCameras = new List<OnSSICamera>();
            ConnectParams = connectParams;
        }

        public bool NeedsRefresh()
        {
            TimeSpan refreshSpan = new TimeSpan(0, 0, 10); // ten seconds
            // The list counts as stale 10 seconds after the last UpdateCameraList.
            return (DateTime.UtcNow - m_lastUpdateTime >= refreshSpan);
        }

        public void UpdateCameraList(List<OnSSICamera> cameraList)
        {
            // The whole list is replaced. Cameras missing from cameraList drop out.
            OnlineCameras.Clear();
            OnlineCameras.AddRange(cameraList);
            foreach (OnSSICamera cam in OnlineCameras)
            {
                cam.ServiceBinding = ServiceBinding;
                // Client must be set before this call. The token is copied now, so a later change
                // to Client.SessionToken is seen only after the next update.
                cam.SessionToken = this.Client.SessionToken;
            }
            m_lastUpdateTime = DateTime.UtcNow;
        }

        public OnSSICamera GetCamera(Guid unitGuid)
        {
            // Returns null when no online camera has that GUID.
            return OnlineCameras.FirstOrDefault(cam => unitGuid == cam.Guid);
        }
    }
}
