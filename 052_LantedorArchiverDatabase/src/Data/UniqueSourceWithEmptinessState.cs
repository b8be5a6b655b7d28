using System;
using System.Data;

namespace Lantedor.Archiver.Database.Data
{
    /// <summary>
    /// A version of <see cref="UniqueSource" /> that implements empty test capabilities.
    /// </summary>
    public class UniqueSourceWithEmptinessState : ArchiverData
    {
        /// <summary>
        /// Gets a value indicating whether this instance has events (At least 1 event or 1 video file).
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has events; otherwise, <c>false</c>.
        /// </value>
        public bool HasAnyEvent { get; private set; }

        /// <summary>
        /// Gets the unique source.
        /// </summary>
        /// <value>
        /// The unique source.
        /// </value>
        public UniqueSource UniqueSource { get; private set; }

        /// <summary>
        /// This should only be used by <see cref="ArchiverData.Instantiate{t}"/>. It is required for generics
        /// </summary>
        [Obsolete("This should only be used by ArchiverData.Instantiate. It is required for generics", true)]
        public UniqueSourceWithEmptinessState()
        {
        }

        /// <summary>
        /// Fills information from a SQL data reader.
        /// </summary>
        /// <param name="record">The SQL data reader that contains all data source information based on the results of an SQL SELECT statement.</param>
        /// <param name="uniqueSourceProvider">The unique source provider.</param>
        protected override void Fill(IDataRecord record, ICachedUniqueSourceProvider uniqueSourceProvider)
        {
            // The source is built from the same record first. The emptiness flag is then read from
            // column 7.
            UniqueSource = Instantiate<UniqueSource>(record, uniqueSourceProvider);

            // When the record has an eighth column, any non-NULL value there means the source
            // holds at least one event or video file.
            if (record.FieldCount > 7)
            {
                HasAnyEvent = !record.IsDBNull(7);
            }
            else
            {
                // Without that column there is no way to tell, so the source is treated as not
                // empty.
                HasAnyEvent = true;
            }
        }
    }
}
