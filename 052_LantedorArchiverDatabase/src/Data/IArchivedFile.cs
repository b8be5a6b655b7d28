/*
 * Adds a path and a size to writable archiver data.
 */
namespace Lantedor.Archiver.Database.Data
{
    public interface IArchivedFile : IWritableArchiverData
    {
        string Path { get; }
        long Size { get; }
    }
}
