// Written from its callers in 051 (the import and restore importers).
namespace Lantedor.VideoSurveillance.Archiving.DiskManagement
{
    /// <summary>How an allocation ended; Success and Succeeded name the same value.</summary>
    public enum ExportFilePathStatus
    {
        Succeeded,
        Success = Succeeded,
        NotEnoughSpace,
        OutOfSpace,
        CannotAllocateClusters,
        PathNotFound,
    }
}
