/*
 * Defines a row number and a Fill method that loads an object from a data record, given a unique
 * source provider.
 */
using Lantedor.Archiver.Database;
using System.Data;

namespace Lantedor.Archiver.Database.Data
{
    public interface IArchiverData
    {
        int RowNo { get; }
        void Fill(IDataRecord record, ICachedUniqueSourceProvider uniqueSourceProvider);
    }
}
