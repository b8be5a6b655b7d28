namespace Lantedor.Archiver.Database
{
    /// <summary>
    /// Event type codes the archiver itself stores in its event tables (beside the engine's
    /// recording events), in the range of the bookmark codes the SqlManager writes.
    /// </summary>
    public static class EventName
    {
        /// <summary>A source's video was kept beyond its retention period (a file could not be deleted in time).</summary>
        public const int ExcessiveRetention = 0x40000020;
    }
}
