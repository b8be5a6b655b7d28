namespace Lantedor.Archiver.Database
{
    using System;

    /// <summary>
    /// This exception is send when a database async operation
    /// fails, due to the database connection to fail.
    /// </summary>
    public class DBConnectionLost : Exception
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public DBConnectionLost() { }
    }
}
