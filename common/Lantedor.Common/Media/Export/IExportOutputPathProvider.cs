// Written from its callers in 051: what an archive importer is handed to place the files its
// export writes. The archiver's file allocator (IFileAllocator) is one.
namespace Lantedor.Media.Export
{
    public interface IExportOutputPathProvider
    {
    }
}
