/*
 * Models one entry of a vault listing (folder, snapshot or video) as a DependencyObject, so its
 * name, size, date and selection can be bound and changed from the UI. The kind is fixed at
 * construction, and IsFolder, IsVideo, ItemTypeAsString and GetInfo all branch on it. Each
 * instance gets a fresh Guid, so two items for the same path still have different Ids.
 */
using System;
using System.IO;
using System.Windows;

namespace Lantedor.Epsilon.ModuleVideo.Dialogs
{
    public class VaultItem : DependencyObject, IDisposable
    {
        #region Dependency Properties
        /// <summary>
        /// Registered without metadata, so IsSelected defaults to false, Size to 0 and Name to null
        /// until set.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(VaultItem));
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(VaultItem));
        public static readonly DependencyProperty SizeProperty = DependencyProperty.Register("Size", typeof(long), typeof(VaultItem));
        public static readonly DependencyProperty DateModifiedProperty = DependencyProperty.Register("DateModified", typeof(DateTime), typeof(VaultItem));
        #endregion
        public enum VaultItemType
        {
            Unknown,
            Folder,
            Snapshot,
            Video
        }

        /// <summary>
        /// Readonly, so the item kind cannot change after the constructor, unlike FilePath, which
        /// stays settable.
        /// </summary>
        private readonly VaultItemType m_itemType;

        public string FilePath { get; set; }
        public Guid Id { get; private set; }
        public bool IsFolder => ItemType == VaultItemType.Folder;
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }
        public long Size
        {
            get { return (long)GetValue(SizeProperty); }
            set { SetValue(SizeProperty, value); }
        }
        public DateTime DateModified
        {
            get { return (DateTime)GetValue(DateModifiedProperty); }
            set { SetValue(DateModifiedProperty, value); }
        }
        public bool IsVideo => ItemType == VaultItemType.Video;
        public VaultItemType ItemType => m_itemType;
        public string ItemTypeAsString
        {
            get
            {
                if (m_itemType == VaultItemType.Video || m_itemType == VaultItemType.Snapshot)
                {
                    // Gives the extension without its dot, lower-cased; for example, "clip.G64"
                    // gives "g64". Folders and Unknown items give an empty string.
                    return Path.GetExtension(FilePath).Substring(1).ToLower();
                }
                return string.Empty;
            }
        }
        public string Name
        {
            get { return (string)GetValue(NameProperty); }
            set { SetValue(NameProperty, value); }
        }

        public VaultItem(string name, DateTime dateModified, long size, string filePath, VaultItemType itemType)
        {
            Id = Guid.NewGuid();
            Name = name;
            DateModified = dateModified;
            Size = size;
            FilePath = filePath;
            m_itemType = itemType;
        }

        #region Methods
        public void Dispose()
        {
        }

        /// <summary>
        /// Folders map to DirectoryInfo and every other kind to FileInfo; neither constructor
        /// requires the path to exist, so callers test Exists.
        /// </summary>
        public virtual FileSystemInfo GetInfo()
        {
            if (ItemType == VaultItemType.Folder)
            {
                return new DirectoryInfo(FilePath);
            }
            return new FileInfo(FilePath);
        }

        public virtual void Open()
        {
        }
        #endregion
    }
}
