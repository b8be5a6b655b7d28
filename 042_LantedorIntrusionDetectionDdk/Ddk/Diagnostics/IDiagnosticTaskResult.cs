namespace Lantedor.IntrusionDetection.Ddk.Diagnostics
{
    /// <summary>What a diagnostic task found; its ToString is the text shown.</summary>
    public interface IDiagnosticTaskResult
    {
    }
}
