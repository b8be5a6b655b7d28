namespace Lantedor.VideoSurveillance.PtzManagement
{
    using Lantedor.ServiceModel.Publishing;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Routables;
    using System;
    using System.Collections.Generic;

    #region Delegates

    /// <summary>
    /// Event fired when a camera is added, removed or updated.
    /// </summary>
    public delegate void CameraChangedEventHandler(object sender, CameraChangedEventArgs e);

    /// <summary>
    /// Event fired when an encoder is added, removed, or updated.
    /// </summary>
    public delegate void EncoderChangedEventHandler(object sender, EncoderChangedEventArgs e);

    /// <summary>
    /// Event fired when an entity is removed.
    /// </summary>
    public delegate void EntityDeletedEventHandler(object sender, EntityDeletedEventArgs e);


    /// <summary>
    /// Event fired when a user is added, removed, or updated.
    /// </summary>
    public delegate void UserChangedEventHandler(object sender, UserChangedEventArgs e);
    #endregion Delegates

    /// <summary>
    ///  Interface for the data based mechanism
    /// </summary>
    public interface IPtzDataProxy : IDisposable
    {
        #region Events

        /// <summary>
        /// Event raised when the connection to the directory is lost. 
        /// </summary>
        event EventHandler ConnectionLost;

        /// <summary>
        /// Event raised when the proxy is logged on
        /// </summary>
        event EventHandler ConnectionEstablished;

        /// <summary>
        /// Event raised when the camera is added, removed or updated
        /// </summary>
        event CameraChangedEventHandler CameraChanged;

        /// <summary>
        /// Event raised when the user are added, removed or updated
        /// </summary>
        event UserChangedEventHandler UserChanged;

        /// <summary>
        /// Event raised when the encoder is added, removed or updated
        /// </summary>
        event EncoderChangedEventHandler EncoderChanged;

        /// <summary>
        /// Event raised when a camera is removed
        /// </summary>
        event EntityDeletedEventHandler CameraRemoved;

        /// <summary>
        /// Event raised when a user is removed
        /// </summary>
        event EntityDeletedEventHandler UserRemoved;

        /// <summary>
        /// Event raised when an encoder is removed
        /// </summary>
        event EntityDeletedEventHandler EncoderRemoved;


        /// <summary>
        /// Event raised when all users need to be refreshed
        /// </summary>
        event EventHandler AllUserChanged;

        #endregion Events

        #region Methods

        /// <summary>
        /// Get the camera in the datastore
        /// </summary>
        /// <param name="cameraGuid">The camera id</param>
        /// <returns>The camera</returns>
        ProxyBufferCamera GetCamera(Guid cameraGuid);

        /// <summary>
        /// Return an encoder object for the encoder device id specified
        /// </summary>
        /// <param name="videoEncoderDevice">The encoder's unique id</param>
        /// <returns>The video encoder device</returns>
        ProxyBufferVideoEncoderDevice GetVideoEncoderDevice(Guid videoEncoderDevice);

        /// <summary>
        /// Return a user object for the user id specified
        /// </summary>
        /// <param name="userGuid">The user's unique id</param>
        /// <returns>The user</returns>
        ProxyBufferUser GetUser(Guid userGuid);

        /// <summary>
        /// Return the application information
        /// </summary>
        /// <param name="applicationId">The application id</param>
        /// <returns>The application information</returns>
        ProxyBufferApplicationInfo GetApplicationInfo(Guid applicationId);

        /// <summary>
        /// Get if the privilege is granted on an entityId
        /// </summary>
        /// <param name="privilege">PrivilegeGuid</param>
        /// <param name="privilegedEntityId">The entity that holds the privilege</param>
        /// <returns>Is privilege granted</returns>
        bool GetIsPrivilegeGranted(Guid privilege, Guid privilegedEntityId, Guid entityId);

        /// <summary>
        /// Verify if AuditLog enabled for PtzCommands
        /// </summary>
        /// <param name="ptzCommands"></param>
        /// <returns></returns>
        bool IsEnabledAuditLog(ActivityType ptzCommands);

        /// <summary>
        /// Send a generic routable via the proxy.
        /// </summary>
        /// <param name="e">The routable to send</param>
        void SendRoutable(Routable e);

        /// <summary>
        /// Update a list of cameras at once.  Once the update is complete, the refresh event will be 
        /// raised if the camera has changed as a result of the modification
        /// </summary>
        /// <param name="cameras">List of camera to update</param>
        void UpdateCameras(IEnumerable<ProxyBufferCamera> cameras);

        /// <summary>
        /// Build a localized descriptive string for an event based on a list of parameters as well as a value to 
        /// identify the template to use
        /// </summary>
        /// <param name="parameters">The parameters to insert into the description string.</param>
        /// <param name="template">An identifying value of the string template</param>
        /// <returns>A localized string contained</returns>
        String GetDescriptionHelper(List<DescriptionParameter> parameters, Int32 template);

        #endregion Methods
    }
}
