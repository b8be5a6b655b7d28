
namespace Lantedor.Diagnostics.Performance
{
    public class PerformanceCounterWrapper
    {
    }
}
