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
        // Named by 037: whether the role accepts a unit that asks to connect, and the end of an enrolment.
        Accepted,
        NotAccepted,
        Done,
        // Named by 054.
        Adding = 1000,
        Complete,
        Manual,
        NotSetup,
        Rebooting,
        Running,
    }
}
