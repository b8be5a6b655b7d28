// Written from its callers in 051 (the import and restore importers).
namespace Lantedor.VideoSurveillance.Archiving.DiskManagement
{
    /// <summary>The file an allocation gave: its path, whether its space is already reserved, and how it ended.</summary>
    public class ExportFilePathInfo
    {
        public ExportFilePathInfo(ExportFilePathStatus status, string fileFullPath, bool isFilePreallocated)
        {
            Status = status;
            FileFullPath = fileFullPath;
            IsFilePreallocated = isFilePreallocated;
        }

        public ExportFilePathStatus Status { get; private set; }
        public string FileFullPath { get; private set; }
        public bool IsFilePreallocated { get; private set; }
    }
}
