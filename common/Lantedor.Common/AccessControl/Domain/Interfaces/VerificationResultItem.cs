namespace Lantedor.AccessControl.Domain.Interfaces
{
    /// <summary>One check of an entity's health and its result.</summary>
    public abstract class VerificationResultItem
    {
        public enum VerificationResult
        {
            Success,
            Warning,
            Error,
        }

        /// <summary>Warning when the condition holds, else Success.</summary>
        public static VerificationResult WarnIf(bool condition)
        {
            return condition ? VerificationResult.Warning : VerificationResult.Success;
        }

        public abstract VerificationResult Result { get; }
        public virtual object ErrorDetails => null;
        public virtual object WarningDetails => null;
        public virtual object VerificationMessage => null;
    }
}
