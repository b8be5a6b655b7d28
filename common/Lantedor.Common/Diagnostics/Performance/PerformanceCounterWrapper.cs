namespace Lantedor.Diagnostics.Performance
{
    /// <summary>A performance counter as the code that writes measurements into it knows it (the base of the counter kinds).</summary>
    public abstract class PerformanceCounterWrapper
    {
    }
}
