// Written from its callers in 045 (the diagnostics the LPR role shows for its modules).
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.LicensePlateManagement.Interfaces
{
    public interface ISupportDiagnostic
    {
        /// <summary>Sets the diagnostic item of this key.</summary>
        void AddOrUpdateDiagnostic(string key, Result result, string message, string details);

        void RemoveDiagnostic(string key);
    }
}
