using System.Data;

namespace Lantedor.Archiver.Database.Data
{
    /// <summary>
    /// Representation of data in the database.
    /// </summary>
    public abstract class ArchiverData : IArchiverData
    {
        /// <summary>
        /// Row number.
        /// </summary>
        public int RowNo { get; protected set; }

        /// <summary>
        /// Protected constructor.
        /// When building an <see cref="T:Lantedor.Archiver.Database.Data.ArchiverData" />, the row number is -1 by default.
        /// </summary>
        protected ArchiverData()
        {
            // -1 marks a record that has not been given a row yet. IsValid and SetRowId both
            // depend on this exact value, so changing it means changing both.
            RowNo = -1;
        }

        /// <summary>
        /// Instantiates a new instance of an ArchiverData and fill it.
        /// </summary>
        /// <typeparam name="T">Instance type.</typeparam>
        /// <param name="reader">Database record.</param>
        /// <param name="uniqueSourceProvider">Unique source provider.</param>
        /// <returns>A derived class of <see cref="T:Lantedor.Archiver.Database.Data.ArchiverData" />.</returns>
        public static T Instantiate<T>(IDataRecord reader, ICachedUniqueSourceProvider uniqueSourceProvider) where T : ArchiverData, new()
        {
            // The new() constraint requires a public parameterless constructor on T, so every
            // concrete record needs one even though the base constructor is protected.
            T result = new T();
            // RowNo is -1 when Fill runs. The result is valid only if Fill, or a later SetRowId,
            // assigns a row number.
            result.Fill(reader, uniqueSourceProvider);
            return result;
        }

        /// <summary>
        /// Validate if the info has been initialized.
        /// </summary>
        /// <returns>True if it's the case.</returns>
        public virtual bool IsValid()
        {
            // Overrides can add their own checks, but the row-number test is the base rule.
            return (RowNo != -1);
        }

        void IArchiverData.Fill(IDataRecord record, ICachedUniqueSourceProvider uniqueSourceProvider)
        {
            Fill(record, uniqueSourceProvider);
        }

        /// <summary>
        /// Fills the archiver data.
        /// </summary>
        /// <param name="record">Database record.</param>
        /// <param name="uniqueSourceProvider">Unique source provider.</param>
        protected abstract void Fill(IDataRecord record, ICachedUniqueSourceProvider uniqueSourceProvider);
    }
}
