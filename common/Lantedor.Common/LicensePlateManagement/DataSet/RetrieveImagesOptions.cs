// Written from its callers in 045 (which images a report returns with its reads).
namespace Lantedor.LicensePlateManagement.DataSet
{
    public enum RetrieveImagesOptions
    {
        None = 0,
        Thumbnails,
        /// <summary>The full images of a read, one read at a time.</summary>
        OneImagePerRead,
    }
}
