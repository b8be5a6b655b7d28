namespace Lantedor.Archiver
{
    using System;
    using System.Runtime.Serialization;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Routables.Actions;

    /// <summary>
    /// Describes a PTZ command execution
    /// </summary>
    [DataContract]
    public class CompletePtzCommand : IPtzCommand
    {
        /// <summary>
        /// First command argument
        /// </summary>
        [DataMember]
        public int Parameter1 { get; private set; }

        /// <summary>
        /// Second command argument
        /// </summary>
        [DataMember]
        public int Parameter2 { get; private set; }

        /// <summary>
        /// Third command argument
        /// </summary>
        [DataMember]
        public string Parameter3 { get; private set; }

        /// <summary>
        /// The id of the camera being controlled
        /// </summary>
        [DataMember]
        public Guid CameraId { get; private set; }

        /// <summary>
        /// The type of command to execute
        /// </summary>
        [DataMember]
        public PtzCommandType CommandType { get; private set; }

        /// <summary>
        /// The encoder entity id of the camera being controlled
        /// </summary>
        [DataMember]
        public Guid EncoderId { get; private set; }

        /// <summary>
        /// The id of the user at the origin of the command
        /// </summary>
        [DataMember]
        public Guid UserId { get; private set; }

        /// <summary>
        /// The id of the user app that initiated the PTZ command
        /// </summary>
        [DataMember]
        public Guid UserAppId { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="CompletePtzCommand"/> class.
        /// </summary>
        /// <param name="user">The user.</param>
        /// <param name="userApp">The user application.</param>
        /// <param name="camera">The camera.</param>
        /// <param name="encoder">The encoder.</param>
        /// <param name="commandType">Type of the command.</param>
        /// <param name="arg1">The argument 1.</param>
        /// <param name="arg2">The argument 2.</param>
        /// <param name="arg3">The argument 3.</param>
        public CompletePtzCommand(Guid user, Guid userApp, Guid camera, Guid encoder, PtzCommandType commandType, int arg1, int arg2, string arg3)
        {
            // All values are taken as given; empty Guids and a null Parameter3 are not rejected.
            this.UserId = user;
            this.UserAppId = userApp;
            this.CameraId = camera;
            this.EncoderId = encoder;
            this.CommandType = commandType;
            this.Parameter1 = arg1;
            this.Parameter2 = arg2;
            // The meaning of the three parameters depends on CommandType; unused parameters are
            // simply carried along.
            this.Parameter3 = arg3;
        }

        /// <summary>
        /// Sets the identifier of the object that the command targets
        /// </summary>
        /// <param name="cameraId">The camera identifier.</param>
        public void SetCameraId(Guid cameraId)
        {
            // This is the only member that changes a command after construction, letting it be
            // retargeted to another camera while keeping the user, encoder and parameters.
            this.CameraId = cameraId;
        }
    }
}
