// Written from its handler (MapFieldOfViewsMonitoring): a PTZ position received for a camera.
using System;
using Lantedor.StreamManagement;

namespace Lantedor.Media.Events
{
    public class PtzCoordinatesEventArgs : EventArgs
    {
        public PtzCoordinatesEventArgs(Guid cameraGuid, PtzCoordinates coordinates)
        {
            CameraGuid = cameraGuid;
            Coordinates = coordinates;
        }

        public Guid CameraGuid { get; }

        public PtzCoordinates Coordinates { get; }
    }
}
