namespace Lantedor.Synergis.Routables.Actions.Unit
{
    /// <summary>Where a unit's enrolment stands, as the role tells it.</summary>
    public enum ManualUnitEnrollmentState
    {
        None = 0,
        Pending,
        AttemptingContact,
        AttemptingDatabaseSave,
        Progress,
        Succeeded,
        SucceededWithWarning,
        Failed,
        Success = Succeeded,
        Warning = SucceededWithWarning,
        Fail = Failed,
        // Named by 054.
        Adding = 1000,
        Complete,
        Manual,
        NotSetup,
        Rebooting,
        Running,
    }
}
