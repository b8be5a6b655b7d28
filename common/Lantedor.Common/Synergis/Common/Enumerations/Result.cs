namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>The outcome a diagnostic item reports.</summary>
    public enum Result
    {
        Success,
        Successful,
        Warning,
        Failure,
        Error,
        Failed = Failure,
        // Named by 054 (archive transfer, export notification).
        Fail = Failure,
        PartialSuccess = Error + 1,
    }
}
