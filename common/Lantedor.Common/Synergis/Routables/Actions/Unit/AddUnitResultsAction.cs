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
        }

        /// <summary>One unit's result: the unit created (when it was) and its kind.</summary>
        public class UnitResult
        {
            public Guid Guid { get; set; }
            public Lantedor.Synergis.Common.Enumerations.EntityType Type { get; set; }
            public AddResult Result { get; set; }
        }

        public UnitResult UnitAddResult { get; set; }

        /// <summary>The request the result answers (the id the enroller sent its enrolment under).</summary>
        public Guid SourceAgent { get; set; }
    }
}
