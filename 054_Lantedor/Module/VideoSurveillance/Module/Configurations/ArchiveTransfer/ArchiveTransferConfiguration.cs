// Written from its callers in 054 (the archive transfer page, items and service show consolidation transfers only to
// the users the client's settings name). The client's settings file is not in the checkout: its plainest form keeps
// the setting off.
namespace Lantedor.VideoSurveillance.Module.Configurations.ArchiveTransfer
{
    public sealed class ArchiveTransferConfiguration
    {
        /// <summary>The client's settings.</summary>
        public static ArchiveTransferConfiguration Default { get; } = new ArchiveTransferConfiguration();

        /// <summary>True when this client lists, edits and is told of archive consolidation transfers.</summary>
        public bool ViewArchiveConsolidationTransfer { get; set; }
    }
}
