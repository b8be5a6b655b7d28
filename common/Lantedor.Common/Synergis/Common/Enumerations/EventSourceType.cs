namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>The kind of source of a health event.</summary>
    public enum EventSourceType
    {
        Unknown = 0,
        Role,
        Unit,
    }
}
