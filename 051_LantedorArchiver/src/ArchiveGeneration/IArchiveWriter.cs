namespace Lantedor.Archiver.ArchiveGeneration
{
    /// <summary>
    /// Writes archive blocks and gives access to the persisted archive.
    /// </summary>
    /// <typeparam name="T">Type of the persisted archive</typeparam>
    internal interface IArchiveWriter<out T>
    {
        /// <summary>
        /// Gets the archive persisted for the given block.
        /// </summary>
        T GetPersistedArchive(ArchiveBlock block);

        /// <summary>
        /// Writes the given block.
        /// </summary>
        void Write(ArchiveBlock block);
    }
}
