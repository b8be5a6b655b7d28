namespace Lantedor.Archiver.Database.Query
{
    /// <remarks>
    /// IMPORTANT!
    /// Do not change the enum order, as it is used in the Stored Procedure
    /// </remarks>
    public enum SourceEmptiness
    {
        /// <summary>
        /// Will get all collections, regardless of their emptiness
        /// </summary>
        DontCare,
        /// <summary>
        /// Behaves similarly to <see cref="DontCare"/>
        /// </summary>
        All,
        /// <summary>
        /// Will only get sources which do not have events and video files (short circuits at first event found, so will be fast)
        /// </summary>
        OnlyUnusedSources,
        /// <summary>
        /// Will only get sources which have events or video files
        /// </summary>
        OnlyUsedSources,
    }
}
