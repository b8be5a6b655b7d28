using System;

namespace Lantedor.Synergis.Routables.Actions.Unit
{
    /// <summary>A role's result of an enrolment (roles of version 5.5 and later send it).</summary>
    public class AddUnitResultsAction : Lantedor.Synergis.Routables.Actions.Action
    {
        public enum AddResult
        {
            Success,
            InternalFailure,
            CommunicationFailure,
            ModelMismatch,
            NotSupported,
            ApplicationFailure,
            UpgradeFailure,
            ServerOfflineError,
            // Named by 054.
            AddInProgress,
            CameraNotActivated,
            Cancelled,
            CannotBuildUnitPath,
            CannotConnectWithProvidedCredentials,
            EntitiesNotFoundForEnrollment,
            Failed,
            FirmwareUpdateNeeded,
            InvalidCredentials,
            ManualCreationAuthenticationFailure,
            ManualCreationCannotConnectUnit,
            ManualCreationGenericFailure,
            ManualCreationIncompatibleUnity,
            ManualCreationNoUnitExtensionFound,
            ManualCreationSystemFailure,
            ManualCreationUnitExtensionStub,
            ManualCreationUnknownType,
            Succeed,
            UPnPConnectionTimeout,
            UnitAlreadyExist,
            UnityUnitAlreadyExist,
            Unknown,
            UnknownFailure,
            UnknownHardwareType,
            // Named by 039's unit enroller (a unit enrolled, a unit that failed), pointed at the members above.
            Succes = Success,
            GenericError = Failed,
        }

        /// <summary>The unit's result: the unit created (when it was) and its kind.</summary>
        public EntityAddResult UnitAddResult { get; set; }

        /// <summary>The results of the unit's children (cameras, inputs, ...).</summary>
        public System.Collections.Generic.List<EntityAddResult> ChildrenAddResults { get; set; } = new System.Collections.Generic.List<EntityAddResult>();

        /// <summary>Where the unit was reached (its address and port) and the id it gave.</summary>
        public string UnitAddress { get; set; }
        public ushort UnitPort { get; set; }
        public Guid UnitId { get; set; }

        /// <summary>The request the result answers (the id the enroller sent its enrolment under).</summary>
        public Guid SourceAgent { get; set; }
    }
}
