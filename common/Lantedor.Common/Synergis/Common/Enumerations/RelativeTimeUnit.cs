namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>The unit of a relative time (a schedule override's length).</summary>
    public enum RelativeTimeUnit
    {
        Minute,
        Hour,
    }
}
