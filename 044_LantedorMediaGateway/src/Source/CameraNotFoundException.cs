using System;

namespace Lantedor.Media.Gateway.Source
{
    /// <summary>
    /// Thrown with the id of a camera that could not be found. Only the id is kept; the exception
    /// carries no message and no inner exception.
    /// </summary>
    internal class CameraNotFoundException : Exception
    {
        #region Properties

        /// <summary>
        /// Gets the id of the camera that was not found.
        /// </summary>
        public Guid CameraId { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CameraNotFoundException"/> class.
        /// </summary>
        /// <param name="cameraId">The id of the camera that was not found.</param>
        public CameraNotFoundException(Guid cameraId)
        {
            CameraId = cameraId;
        }

        #endregion
    }
}
