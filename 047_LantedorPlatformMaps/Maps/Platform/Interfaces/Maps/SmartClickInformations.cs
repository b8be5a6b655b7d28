// Written from its callers (Camera.GetSmartClickInformations, SmartClickHandler): what a camera on a
// map tells the smart-click about itself.
namespace Lantedor.Platform.Interfaces.Maps
{
    public sealed class SmartClickInformations
    {
        public SmartClickInformations(double latitude, double longitude, double detectionRadius, bool canRotate, double angle, double hFov, bool isFieldOfViewAvailable)
        {
            Latitude = latitude;
            Longitude = longitude;
            DetectionRadius = detectionRadius;
            CanRotate = canRotate;
            Angle = angle;
            HFov = hFov;
            IsFieldOfViewAvailable = isFieldOfViewAvailable;
        }

        public double Latitude { get; private set; }

        public double Longitude { get; private set; }

        /// <summary>How far the camera sees, in meters.</summary>
        public double DetectionRadius { get; private set; }

        /// <summary>Whether the camera can be aimed (a PTZ).</summary>
        public bool CanRotate { get; private set; }

        /// <summary>The direction the camera looks, in degrees clockwise from north.</summary>
        public double Angle { get; private set; }

        /// <summary>The horizontal field of view, in degrees.</summary>
        public double HFov { get; private set; }

        public bool IsFieldOfViewAvailable { get; private set; }
    }
}
