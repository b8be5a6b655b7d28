/*
 * Extends IArchiverData with a Deleted flag, SetRowId, and builders for delete, insert and update
 * commands. Insert and update each come in two forms: command text, and a SqlCommand that also
 * takes an integer unique id. Deletes are built for a whole set of items at once as a
 * MultipleCommand.
 */
using Lantedor.Archiver.Database;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Lantedor.Archiver.Database.Data
{
    public interface IWritableArchiverData : IArchiverData
    {
        bool Deleted { get; set; }

        MultipleCommand BuildDeleteMultipleCommand(ICachedUniqueSourceProvider uniqueSourceProvider, 
            bool doCascadingDelete, IEnumerable<IWritableArchiverData> items);
        string BuildInsertCommand(ICachedUniqueSourceProvider uniqueSourceProvider);
        string BuildUpdateCommand(ICachedUniqueSourceProvider uniqueSourceProvider);

        SqlCommand BuildInsertCommandSQL(ICachedUniqueSourceProvider uniqueSourceProvider, int uniqueID);
        SqlCommand BuildUpdateCommandSQL(ICachedUniqueSourceProvider uniqueSourceProvider, int uniqueID);

        void SetRowId(int rowId);
    }
}
