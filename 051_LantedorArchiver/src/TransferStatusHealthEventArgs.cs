/*
 * Carries a transfer group's status for health reporting: type, group id and name, success and
 * partial-failure flags, a message and an optional camera. It is marked as a data contract, so
 * each property is serialized despite its private setter. The bridge forwards it through
 * TransferStatusHealthEvent.
 */
using Lantedor.VideoSurveillance.Common.Enumerations;
using System;
using System.Runtime.Serialization;

namespace Lantedor.Archiver
{
    [DataContract]
    public class TransferStatusHealthEventArgs : EventArgs
    {
        [DataMember]
        public Guid GroupId { get; private set; }
        [DataMember]
        public string GroupName { get; private set; }
        [DataMember]
        public Guid CameraId { get; private set; }
        [DataMember]
        public bool IsSuccessful { get; private set; }
        [DataMember]
        public bool IsPartialFailure { get; private set; }
        [DataMember]
        public Entities.TransferGroup.Type TransferType { get; private set; }
        [DataMember]
        public string Message { get; private set; }

        /// <summary>
        /// The message defaults to an empty string and cameraId to an all-zero Guid. Callers
        /// reporting on a whole group can therefore pass only the first five arguments.
        /// </summary>
        public TransferStatusHealthEventArgs(Entities.TransferGroup.Type transferType, Guid groupId, string groupName, bool isSuccessful, bool isPartialFailure, string message = "", Guid cameraId = new Guid())
        {
            TransferType = transferType;
            GroupId = groupId;
            GroupName = groupName;
            IsSuccessful = isSuccessful;
            IsPartialFailure = isPartialFailure;
            Message = message;
            CameraId = cameraId;
        }
    }
}
