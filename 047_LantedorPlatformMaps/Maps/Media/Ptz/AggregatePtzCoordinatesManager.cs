// Stand-in for the platform's PTZ coordinates service (the media router's PTZ streams of the cameras
// are not here): keeps the cameras the map follows, and reports each position set for one of them
// back as received, as the service echoes a position to every viewer of the camera.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lantedor.Media.Events;
using Lantedor.StreamManagement;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Media.Ptz
{
    public class AggregatePtzCoordinatesManager : IDisposable
    {
        private readonly Dictionary<CameraIdentity, string> m_cameras = new Dictionary<CameraIdentity, string>();
        private readonly Guid m_userGuid;

        public AggregatePtzCoordinatesManager(IDatastoreProxy proxy, Guid networkId, Guid userGuid)
        {
            NetworkId = networkId;
            m_userGuid = userGuid;
        }

        public event EventHandler<PtzCoordinatesEventArgs> CoordinatesReceived;

        public Guid NetworkId { get; }

        public bool IsDisposed { get; private set; }

        /// <summary>Follows the cameras' PTZ streams; false once disposed or without a stream address.</summary>
        public Task<bool> AddCameraAsync(IList<PtzUriInfo> cameras, string label)
        {
            if (IsDisposed || cameras.Any(c => string.IsNullOrEmpty(c.StreamUri)))
            {
                return Task.FromResult(false);
            }
            lock (m_cameras)
            {
                foreach (PtzUriInfo camera in cameras)
                {
                    m_cameras[camera.Camera] = camera.StreamUri;
                }
            }
            return Task.FromResult(true);
        }

        public void RemoveCamera(IList<CameraIdentity> cameras)
        {
            lock (m_cameras)
            {
                foreach (CameraIdentity camera in cameras)
                {
                    m_cameras.Remove(camera);
                }
            }
        }

        /// <summary>Sends a camera's new position; it comes back through CoordinatesReceived.</summary>
        public void SetCoordinates(CameraIdentity camera, Lantedor.Sentinel.Common.Config.Enumerations.PtzCoordinatesType type, double pan, double tilt, double zoom)
        {
            bool followed;
            lock (m_cameras)
            {
                followed = m_cameras.ContainsKey(camera);
            }
            if (!IsDisposed && followed)
            {
                var coordinates = new PtzCoordinates((PtzCoordinates.PtzCoordinatesType)(int)type, pan, tilt, zoom, m_userGuid, Guid.Empty, null, camera.VideoEncoderId);
                CoordinatesReceived?.Invoke(this, new PtzCoordinatesEventArgs(camera.CameraId, coordinates));
            }
        }

        public void Dispose()
        {
            IsDisposed = true;
            lock (m_cameras)
            {
                m_cameras.Clear();
            }
        }
    }
}
