// Written from its callers in 054 (the vault presenter lists the vault's snapshots beside its videos, by name, date,
// size and path).
using System;

namespace Lantedor.Epsilon.ModuleVideo.Dialogs
{
    /// <summary>A snapshot of the vault.</summary>
    public sealed class SnapshotItem : VaultItem
    {
        public SnapshotItem(string name, DateTime dateModified, long size, string path)
            : base(name, dateModified, size, path, VaultItemType.Snapshot)
        {
        }
    }
}
