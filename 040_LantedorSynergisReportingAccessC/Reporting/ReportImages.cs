using Lantedor.AccessControl.Resources.Images;
using Lantedor.Sentinel.Common.Enumerations;

// Written from its caller (the unit activity report's [Report] images): the report images by size, each the
// platform image of that name.
namespace Lantedor.Synergis.Reporting.AccessControl
{
    internal static class ReportImages
    {
        public const Images.SmallImage TaskActivityReports16 = Images.SmallImage.TaskActivityReports;
        public const LargeImage TaskActivityReports32 = LargeImage.TaskActivityReports;
    }
}
