namespace Lantedor.Synergis.Routables.Actions.Unit
{
    /// <summary>Why a role could not enrol a unit (the device-specific error code of a progress notice).</summary>
    public enum UnitEnrollmentError
    {
        None = 0,
        IntrusionDetectionUnitError_NotConnected,
        IntrusionDetectionUnitError_DifferentCurrentSettings,
        IntrusionDetectionUnitError_NotSupported,
        IntrusionDetectionUnitError_InitializeFailure,
        IntrusionDetectionUnitError_FactoryResetFailed,
    }
}
