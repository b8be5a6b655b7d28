// Written from its callers in 051.
namespace Lantedor.Diagnostics.Common
{
    public enum DiagnosticToolState
    {
        Success,
        Error,
        Cancelled,
    }
}
