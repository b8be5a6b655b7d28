namespace Lantedor.Sentinel.Common.Archive.Enumerations
{
    /// <summary>The kind of archive transfer a transfer result records; None marks a result of no kind (not storable).</summary>
    public enum TransferResultType
    {
        None = 0,
    }
}
