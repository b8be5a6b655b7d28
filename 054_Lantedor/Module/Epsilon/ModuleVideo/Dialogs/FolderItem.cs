// Written from its callers in 054 (the vault presenter lists the vault's folders beside its videos, by name, date,
// size and path).
using System;

namespace Lantedor.Epsilon.ModuleVideo.Dialogs
{
    /// <summary>A folder of the vault.</summary>
    public sealed class FolderItem : VaultItem
    {
        public FolderItem(string name, DateTime dateModified, long size, string path)
            : base(name, dateModified, size, path, VaultItemType.Folder)
        {
        }
    }
}
