// Written from its callers in 048 (Tile binds its brushes; TileLayout places and cycles groups) and the content
// builders of 039 and 054.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Lantedor.Epsilon.Common.Interfaces.Pages;
using Lantedor.Epsilon.Common.Interfaces.Serialization;
using Lantedor.Synergis.Common.Interfaces.Contents;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Workspace.Commands;

namespace Lantedor.Synergis.Tiles.Contents
{
    /// <summary>
    /// The contents a tile shows, one at a time (Current). A tile's commands go to the group, which handles its own
    /// (a door's, an area's) and passes the others on to its current content. Groups of their own kind (a sequence, a monitor) derive from it and override the same
    /// surface as a content does (Initialize, CloneCore, title and image, the saved and drag-and-drop state).
    /// </summary>
    public class TileContentGroup : DependencyObject, ITileContentGroup
    {
        public static readonly DependencyProperty BackgroundProperty =
            DependencyProperty.Register("Background", typeof(Brush), typeof(TileContentGroup), new PropertyMetadata(null));

        public static readonly DependencyProperty ForegroundProperty =
            DependencyProperty.Register("Foreground", typeof(Brush), typeof(TileContentGroup), new PropertyMetadata(null));

        private readonly ObservableCollection<ITileContent> m_contents = new ObservableCollection<ITileContent>();
        private ITileContent m_current;

        /// <summary>An empty group, which a derived group, its builder (054's video file contents) or its caller with Merge (054's video dialogs) fills.</summary>
        public TileContentGroup()
            : this(Enumerable.Empty<ITileContent>())
        {
        }

        public TileContentGroup(IEnumerable<ITileContent> contents)
        {
            foreach (var content in contents.Where(c => c != null))
                m_contents.Add(content);
            m_contents.CollectionChanged += (sender, e) => OnContentCollectionChanged(sender, e);
            Current = m_contents.FirstOrDefault();
            if (Current != null)
            {
                Title = Current.Title;
                FullPathTitle = Current.FullPathTitle;
                ImageSource = Current.ImageSource;
                LogicalId = Current.LogicalId;
            }
        }

        public Brush Background
        {
            get { return (Brush)GetValue(BackgroundProperty); }
            set { SetValue(BackgroundProperty, value); }
        }

        public Brush Foreground
        {
            get { return (Brush)GetValue(ForegroundProperty); }
            set { SetValue(ForegroundProperty, value); }
        }

        /// <summary>The workspace the content was initialized with, as the contents use it (its Directory connection and privileges).</summary>
        public Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; private set; }

        /// <summary>The content shown; a change calls OnCurrentChanged.</summary>
        public ITileContent Current
        {
            get { return m_current; }
            set
            {
                if (!ReferenceEquals(m_current, value))
                {
                    m_current = value;
                    OnCurrentChanged();
                    CurrentChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public IList<ITileContent> Contents { get { return m_contents; } }

        public bool IsMultipleContent { get { return m_contents.Count > 1; } }

        /// <summary>The content shown in place of the current one (a clip of a playback), or null.</summary>
        public ITileContent CurrentOverride { get; set; }

        /// <summary>The contents the tile's viewers have readied to show next.</summary>
        public IList<ITileContent> PreparedContents { get; } = new List<ITileContent>();

        /// <summary>The contents the group last asked the tile's viewers to ready, or null.</summary>
        public IList<ITileContent> ContentsToPrepare { get; private set; }

        /// <summary>Raised when another content is shown.</summary>
        public event EventHandler CurrentChanged;

        /// <summary>Keeps the contents the tile's viewers are to ready (none with an empty list).</summary>
        public void Prepare(IList<ITileContent> contents)
        {
            ContentsToPrepare = contents;
        }

        public bool IsUnpacked { get; set; }

        public virtual bool IsValid { get { return m_contents.Count > 0; } }

        /// <summary>True for a group that shows what happens now (a monitor).</summary>
        public virtual bool IsOnlineContent
        {
            get { return false; }
        }

        /// <summary>True when a layout saves the group (SerializeSurrogate).</summary>
        public virtual bool IsSerializable
        {
            get { return false; }
        }

        public string Title { get; set; }

        public string FullPathTitle { get; set; }

        public ImageSource ImageSource { get; set; }

        public int? LogicalId { get; set; }

        public bool IsMemberOfUnpackedGroup { get; set; }

        /// <summary>A group of the contents, initialized with the workspace.</summary>
        public static TileContentGroup Build(Lantedor.Workspace.IWorkspace workspace, params ITileContent[] contents)
        {
            return Build(workspace, (IEnumerable<ITileContent>)contents);
        }

        /// <summary>A group of the contents, initialized with the workspace.</summary>
        public static TileContentGroup Build(Lantedor.Workspace.IWorkspace workspace, IEnumerable<ITileContent> contents)
        {
            var group = new TileContentGroup(contents);
            group.Initialize(workspace);
            return group;
        }

        public void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            Workspace = workspace as Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;
            Initialize();
            DetermineTitle();
            DetermineImage();
        }

        /// <summary>Adds the content to the group (054's callers merge each camera of a sequence, clearing the group
        /// first where they replace it); the first content merged into an empty group becomes the current one.</summary>
        public void Merge(ITileContent content)
        {
            if (content == null || m_contents.Contains(content))
                return;
            m_contents.Add(content);
            if (Current == null)
                Current = content;
        }

        /// <summary>Adds each of the contents to the group (054's sub-contents of an event's source).</summary>
        public void Merge(IEnumerable<ITileContent> contents)
        {
            foreach (var content in contents)
                Merge(content);
        }

        /// <summary>The entities the contents of the group will need.</summary>
        public virtual ICollection<PrefetchQueryData> Prefetch()
        {
            var queries = new List<PrefetchQueryData>();
            foreach (IContent content in m_contents.OfType<IContent>())
            {
                var results = content.Prefetch();
                if (results != null)
                    queries.AddRange(results);
            }

            return queries;
        }

        /// <summary>A group of the same type with the same (deep: cloned) contents, given this group's state by CloneCore.</summary>
        public ITileContentGroup Clone(bool deep)
        {
            var clone = GetType() == typeof(TileContentGroup)
                ? new TileContentGroup(Enumerable.Empty<ITileContent>())
                : (TileContentGroup)Activator.CreateInstance(GetType(), true);
            foreach (var content in deep ? m_contents.Select(c => c.Clone()) : m_contents)
                clone.m_contents.Add(content);
            int index = m_contents.IndexOf(Current);
            clone.Current = index >= 0 ? clone.m_contents[index] : clone.m_contents.FirstOrDefault();
            CloneCore(clone);
            // The clone keeps the title CloneCore gave it while it initializes (IsCloning).
            clone.IsCloning = true;
            try
            {
                clone.Initialize(Workspace);
            }
            finally
            {
                clone.IsCloning = false;
            }
            return clone;
        }

        /// <summary>The state a layout saves of the group: its data class, filled.</summary>
        public virtual object SerializeSurrogate()
        {
            var data = new ContentSerializationData();
            FillSerializationData(data);
            return data;
        }

        /// <summary>Restores the group from the state a layout saved; returns the group.</summary>
        public virtual object DeserializeSurrogate(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, object obj)
        {
            ApplySerializationData(obj as ContentSerializationData);
            return this;
        }

        /// <summary>The state a drag and drop carries of the group.</summary>
        public virtual object SerializeDragDropSurrogate()
        {
            var data = new ContentSerializationDragDropData();
            FillDragDropSerializationData(data);
            return data;
        }

        /// <summary>The Directory connection of the workspace, once initialized (043's contents read their entity through it).</summary>
        protected Lantedor.Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy Proxy
        {
            get { return (Workspace as Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace)?.Proxy; }
        }

        /// <summary>True while the group is initialized as the clone of another (Clone).</summary>
        protected bool IsCloning { get; private set; }

        /// <summary>Takes the name of the entity as the group's title (054's and 039's groups); the title stays without a Directory or entity.</summary>
        protected void ExtractGenericTitle(Guid entityGuid)
        {
            var entity = Proxy != null && Proxy.EntityManager != null && entityGuid != Guid.Empty ? Proxy.EntityManager.GetEntity<Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOEntity>(entityGuid) : null;
            if (entity != null)
            {
                Title = entity.Name;
                FullPathTitle = entity.Name;
            }
        }

        /// <summary>Sets up the group's state; called by Initialize.</summary>
        protected virtual void Initialize()
        {
        }

        /// <summary>Gives the clone this group's title, image, id and brushes.</summary>
        protected virtual void CloneCore(IContent clone)
        {
            var group = clone as TileContentGroup;
            if (group != null)
            {
                group.Title = Title;
                group.FullPathTitle = FullPathTitle;
                group.ImageSource = ImageSource;
                group.LogicalId = LogicalId;
                group.Background = Background;
                group.Foreground = Foreground;
            }
        }

        /// <summary>Sets the title from what the group shows.</summary>
        protected virtual void DetermineTitle()
        {
        }

        /// <summary>Sets the image from what the group shows.</summary>
        protected virtual void DetermineImage()
        {
        }

        /// <summary>Called when another content is shown.</summary>
        protected virtual void OnCurrentChanged()
        {
        }

        /// <summary>Called when contents are added to or removed from the group.</summary>
        protected virtual void OnContentCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        /// <summary>Removes every content; none is shown.</summary>
        protected void ClearContents()
        {
            m_contents.Clear();
            Current = null;
        }

        /// <summary>Writes the state a layout saves.</summary>
        protected virtual void FillSerializationData(ContentSerializationData data)
        {
        }

        /// <summary>Restores the state a layout saved.</summary>
        protected virtual void ApplySerializationData(ContentSerializationData data)
        {
        }

        /// <summary>Writes the state a drag and drop carries.</summary>
        protected virtual void FillDragDropSerializationData(ContentSerializationDragDropData data)
        {
        }

        /// <summary>Restores the state a drag and drop carried.</summary>
        protected virtual void ApplyDragDropSerializationData(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, ContentSerializationDragDropData data)
        {
        }

        public void UpdateParentGroup(ITileContentGroup group)
        {
        }

        public ITileContent Clone()
        {
            return Clone(true);
        }

        public virtual void EvaluateCommand(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            if (Current != null)
                Current.EvaluateCommand(command, args);
        }

        public virtual void ExecuteCommand(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            if (Current != null)
                Current.ExecuteCommand(command, args);
        }

        /// <summary>True when the group's fields hold a value of this name; a group of no entity holds none.</summary>
        public virtual bool Contains(string name)
        {
            return false;
        }

        /// <summary>The value of the group's field of this name, or null.</summary>
        public virtual object this[string name]
        {
            get { return null; }
        }
    }
}
