using System.Threading.Tasks;

namespace Lantedor.IntrusionDetection.Ddk.Diagnostics
{
    /// <summary>
    /// Defines a diagnostic task.
    /// </summary>
    public interface IDiagnosticTask
    {
        /// <summary>
        /// Evaluates if a device is working properly.
        /// </summary>
        /// <returns>A diagnostic result (Success, Failed, NotImplemented).</returns>
        Task<IDiagnosticTaskResult> PerformDiagnosticAsync();
    }
}
