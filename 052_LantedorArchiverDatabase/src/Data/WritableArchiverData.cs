using System.Data.SqlClient;

namespace Lantedor.Archiver.Database.Data
{
    /// <summary>
    /// Representation of writable data in the database.
    /// </summary>
    public abstract class WritableArchiverData : ArchiverData, IWritableArchiverData
    {
        /// <summary>
        /// Delete flag.
        /// </summary>
        public bool Deleted { get; set; }

        /// <summary>
        /// Protected constructor for derived classes.
        /// </summary>
        protected WritableArchiverData()
        {
        }

        /// <summary>
        /// Assigns the row number once, and only while it still holds the unset value of -1. Later
        /// calls are ignored, so a row id cannot be changed once set. Setting it also makes IsValid
        /// return true from the base class.
        /// </summary>
        public void SetRowId(int rowId)
        {
            // -1 is the value the base constructor gives, so this is true only until the first
            // successful assignment.
            if (RowNo == -1)
            {
                RowNo = rowId;
            }
        }

        /// <summary>
        /// Explicit interface implementations forward to the protected abstract builders. This way
        /// callers that hold an IWritableArchiverData can build commands, but the builders stay
        /// hidden from the public surface of the class.
        /// </summary>
        string IWritableArchiverData.BuildInsertCommand(ICachedUniqueSourceProvider uniqueSourceProvider)
        {
            return BuildInsertCommand(uniqueSourceProvider);
        }

        string IWritableArchiverData.BuildUpdateCommand(ICachedUniqueSourceProvider uniqueSourceProvider)
        {
            return BuildUpdateCommand(uniqueSourceProvider);
        }

        /// <summary>
        /// The items are passed to the builder of this instance, which acts as the template for the
        /// whole batch rather than deleting only itself.
        /// </summary>
        MultipleCommand IWritableArchiverData.BuildDeleteMultipleCommand(ICachedUniqueSourceProvider uniqueSourceProvider, bool doCascadingDelete, System.Collections.Generic.IEnumerable<IWritableArchiverData> items)
        {
            return BuildDeleteMultipleCommand(uniqueSourceProvider, doCascadingDelete, items);
        }

        /// <summary>
        /// The uniqueID is passed through unchanged. The parameterized builders receive it to
        /// prepend to the command, which the text builders do not take.
        /// </summary>
        SqlCommand IWritableArchiverData.BuildInsertCommandSQL(ICachedUniqueSourceProvider uniqueSourceProvider, int uniqueID)
        {
            return BuildInsertCommandSQL(uniqueSourceProvider, uniqueID);
        }

        SqlCommand IWritableArchiverData.BuildUpdateCommandSQL(ICachedUniqueSourceProvider uniqueSourceProvider, int uniqueID)
        {
            return BuildUpdateCommandSQL(uniqueSourceProvider, uniqueID);
        }

        /// <summary>
        /// Build insert command.
        /// </summary>
        /// <param name="uniqueSourceProvider">Unique source provider.</param>
        /// <returns>Insert command.</returns>
        protected abstract string BuildInsertCommand(ICachedUniqueSourceProvider uniqueSourceProvider);

        /// <summary>
        /// Build update command.
        /// </summary>
        /// <param name="uniqueSourceProvider">Unique source provider.</param>
        /// <returns>Update command.</returns>
        protected abstract string BuildUpdateCommand(ICachedUniqueSourceProvider uniqueSourceProvider);

        /// <summary>
        /// Build delete command for multiple items.
        /// </summary>
        /// <param name="uniqueSourceProvider">Unique source provider.</param>
        /// <param name="doCascadingDelete">Indicates whether to perform a cascading delete or not.</param>
        /// <param name="items">Items to delete.</param>
        /// <returns>Multiple command.</returns>
        protected abstract MultipleCommand BuildDeleteMultipleCommand(ICachedUniqueSourceProvider uniqueSourceProvider, bool doCascadingDelete, System.Collections.Generic.IEnumerable<IWritableArchiverData> items);

        /// <summary>
        /// Build insert command.
        /// </summary>
        /// <param name="uniqueSourceProvider">Unique source provider.</param>
        /// <param name="uniqueID">The unique id prepended to the command.</param>
        /// <returns>Insert table-valued stored procedure SQL command with parameters.</returns>
        protected abstract SqlCommand BuildInsertCommandSQL(ICachedUniqueSourceProvider uniqueSourceProvider, int uniqueID);

        /// <summary>
        /// Build update command.
        /// </summary>
        /// <param name="uniqueSourceProvider">The unique source provider.</param>
        /// <param name="uniqueID">The unique id prepended to the command.</param>
        /// <returns>Update table-valued stored procedure SQL command with parameters.</returns>
        protected abstract SqlCommand BuildUpdateCommandSQL(ICachedUniqueSourceProvider uniqueSourceProvider, int uniqueID);
    }
}
