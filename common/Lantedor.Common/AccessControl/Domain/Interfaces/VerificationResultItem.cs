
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

        public abstract VerificationResult Result { get; }
        public virtual object ErrorDetails => null;
        public virtual object WarningDetails => null;
        public virtual object VerificationMessage => null;
    }
}
