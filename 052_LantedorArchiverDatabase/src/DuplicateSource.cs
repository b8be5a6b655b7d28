namespace Lantedor.Archiver.Database
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Holds information about sources that are missing in the database.
    /// </summary>
    public class DuplicateSource
    {
        #region Fields
        /// <summary>
        /// Sources that have been seen as missing from the database recently.
        /// Used to check if a source has still not arrived after a certain delay.
        /// </summary>
        private readonly Dictionary<int, DateTime> m_sourceNumbers = new Dictionary<int, DateTime>();
        #endregion

        #region Properties
        /// <summary>
        /// Gets the current sources.
        /// </summary>
        public IEnumerable<int> Sources => m_sourceNumbers.Keys;
        #endregion

        #region Public Methods
        /// <summary>
        /// Add a source for surveillance.
        /// </summary>
        /// <param name="source">The source to add.</param>
        public void AddSource(int source)
        {
            // The indexer adds the source or overwrites it, so adding a source that is already
            // watched never throws. It resets that source's time to now (UTC) and restarts its
            // waiting delay.
            m_sourceNumbers[source] = DateTime.UtcNow;
        }

        /// <summary>
        /// Remove a source from surveillance.
        /// </summary>
        /// <param name="source">The source to remove.</param>
        public void RemoveSource(int source)
        {
            // Removing a source that is not watched does nothing, because Dictionary.Remove only
            // returns false.
            m_sourceNumbers.Remove(source);
        }
        #endregion
    }
}
