namespace Lantedor.Archiver.ArchiveGeneration
{
    /// <summary>
    /// Interface for archive generation tasks.
    /// An archive generation task is composed of one or more steps.
    /// Implementing the steps (For video only, audio only, audio and video, etc.) is left to the IArchiveWriter that uses the ArchiveBlock.
    /// </summary>
    public interface IArchiveGenerationTask
    {
        /// <summary>
        /// Gets the number of steps composing this archive generation.
        /// </summary>
        int StepCount { get; }

        /// <summary>
        /// Gets the step index for which the archive generation currently is.
        /// This is useful to report progress.
        /// </summary>
        int CurrentStepIndex { get; }

        /// <summary>
        /// Request to stop the archive generation before its completion.
        /// A revert can be requested to delete any saved information.
        /// </summary>
        /// <param name="revert">If true, remove potentially saved information</param>
        void Abort(bool revert);

        /// <summary>
        /// Ask the archive generation method to proceed with persisting the archive.
        /// It is possible that, during the archive generation, an abort request is issued and in such case, a revert should be performed.
        /// </summary>
        void Generate();

        /// <summary>
        /// Checks if archive available.
        /// </summary>
        /// <returns>True - if video file exists in database, false - if not</returns>
        bool IsArchiveExistent();
    }
}
