// Written from its callers in 048 (Tile binds its brushes; TileLayout places and cycles groups) and the content
// builders of 039 and 054.
using System.Collections.Generic;
using Lantedor.Epsilon.Common.Interfaces.Pages;
using Lantedor.Synergis.Common.Interfaces.Contents;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Workspace.Commands;
using Lantedor.Epsilon.Common.Interfaces.Serialization;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Synergis.Tiles.Contents
{
    /// <summary>
    /// The contents a tile shows, one at a time (Current). Workspace-scoped commands go to the group, the others to
    /// its current content.
    /// </summary>
    public class TileContentGroup : DependencyObject, ITileContentGroup
    {
        public static readonly DependencyProperty BackgroundProperty =
            DependencyProperty.Register("Background", typeof(Brush), typeof(TileContentGroup), new PropertyMetadata(null));

        public static readonly DependencyProperty ForegroundProperty =
            DependencyProperty.Register("Foreground", typeof(Brush), typeof(TileContentGroup), new PropertyMetadata(null));

        private readonly List<ITileContent> m_contents = new List<ITileContent>();

        /// <summary>A group whose contents are merged in later (a content that is its own group).</summary>
        protected TileContentGroup()
            : this(Enumerable.Empty<ITileContent>())
        {
        }

        public TileContentGroup(IEnumerable<ITileContent> contents)
        {
            m_contents.AddRange(contents.Where(c => c != null));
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

        public Lantedor.Workspace.IWorkspace Workspace { get; private set; }

        public ITileContent Current { get; set; }

        public IList<ITileContent> Contents { get { return m_contents; } }

        public bool IsUnpacked { get; set; }

        public bool IsValid { get { return m_contents.Count > 0; } }

        public string Title { get; set; }

        public string FullPathTitle { get; set; }

        public ImageSource ImageSource { get; set; }

        public int LogicalId { get; set; }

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
            Workspace = workspace;
            Initialize();
        }

        /// <summary>Runs once the workspace is set; a content reads what it shows from the Directory here.</summary>
        protected virtual void Initialize()
        {
        }

        /// <summary>The Directory connection of the workspace, once initialized.</summary>
        protected IDatastoreProxy Proxy
        {
            get { return (Workspace as Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace)?.Proxy; }
        }

        /// <summary>True when the group is kept with the saved tile layout.</summary>
        public virtual bool IsSerializable { get { return false; } }

        /// <summary>The data the group is saved as.</summary>
        public virtual object SerializeSurrogate()
        {
            var data = new TileContentGroupSerializationData();
            FillSerializationData(data);
            return data;
        }

        /// <summary>The group, restored from the data it was saved as.</summary>
        public virtual object DeserializeSurrogate(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, object obj)
        {
            ApplySerializationData(obj as ContentSerializationData);
            return this;
        }

        /// <summary>The data the group is dragged as.</summary>
        public virtual object SerializeDragDropSurrogate()
        {
            var data = new TileContentGroupSerializationDragDropData();
            FillDragDropSerializationData(data);
            return data;
        }

        protected virtual void FillSerializationData(ContentSerializationData data)
        {
            if (data != null)
                data.Title = Title;
        }

        protected virtual void ApplySerializationData(ContentSerializationData data)
        {
            if (data != null)
                Title = data.Title;
        }

        protected virtual void FillDragDropSerializationData(ContentSerializationDragDropData data)
        {
            if (data != null)
                data.Title = Title;
        }

        protected virtual void ApplyDragDropSerializationData(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, ContentSerializationDragDropData data)
        {
            if (data != null)
                Title = data.Title;
            Initialize(workspace);
        }

        /// <summary>Copies this group's own state into its clone.</summary>
        protected virtual void CloneCore(IContent clone)
        {
        }

        public void Merge(ITileContent content)
        {
            m_contents.Clear();
            if (content != null)
                m_contents.Add(content);
            Current = content;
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

        public ITileContentGroup Clone(bool deep)
        {
            var contents = deep ? m_contents.Select(c => c.Clone()) : m_contents;
            TileContentGroup clone;
            if (GetType() == typeof(TileContentGroup))
            {
                clone = new TileContentGroup(contents);
            }
            else
            {
                // A derived content is cloned as its own type; CloneCore then copies what it adds.
                clone = (TileContentGroup)System.Activator.CreateInstance(GetType(), true);
                clone.m_contents.AddRange(contents);
            }
            int index = m_contents.IndexOf(Current);
            if (index >= 0)
                clone.Current = clone.m_contents[index];
            clone.Title = Title;
            clone.FullPathTitle = FullPathTitle;
            clone.ImageSource = ImageSource;
            clone.LogicalId = LogicalId;
            clone.Background = Background;
            clone.Foreground = Foreground;
            clone.Initialize(Workspace);
            CloneCore(clone);
            return clone;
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
            if (command.Scope != CommandScope.Workspace && Current != null)
                Current.EvaluateCommand(command, args);
        }

        public virtual void ExecuteCommand(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            if (command.Scope != CommandScope.Workspace && Current != null)
                Current.ExecuteCommand(command, args);
        }
    }
}
