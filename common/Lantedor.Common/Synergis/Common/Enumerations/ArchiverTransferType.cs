// Written from its callers in 054.
namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>
    /// Members take the values 0 to 6 in the order they are declared, so inserting one shifts every
    /// later value. ArchiveConsolidation is the default.
    /// </summary>
    public enum ArchiverTransferType
    {
        ArchiveConsolidation,
        ArchiveTransfer,
        ArchiverBackup,
        ArchiverTrickling,
        Generic,
        Stop,
        SystemFileDisplay,
    }
}
