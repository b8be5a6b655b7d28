namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>How an input's contact is wired.</summary>
    public enum ContactType
    {
        Unknown
    }
}
