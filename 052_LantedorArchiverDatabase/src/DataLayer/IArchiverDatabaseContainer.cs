/*
 * Exposes one ArchiverDatabase instance to whatever holds the container.
 */
using Lantedor.Archiver.Database;

namespace Lantedor.Archiver.Database.DataLayer
{
    public interface IArchiverDatabaseContainer
    {
        ArchiverDatabase ArchiverDatabase { get; }
    }
}
