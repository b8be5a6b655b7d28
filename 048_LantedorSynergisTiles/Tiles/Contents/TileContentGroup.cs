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
            var clone = new TileContentGroup(deep ? m_contents.Select(c => c.Clone()) : m_contents);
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
            return clone;
        }

        public void UpdateParentGroup(ITileContentGroup group)
        {
        }

        public ITileContent Clone()
        {
            return Clone(true);
        }

        public void EvaluateCommand(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
            if (command.Scope != CommandScope.Workspace && Current != null)
                Current.EvaluateCommand(command, args);
        }

        public void ExecuteCommand(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
            if (command.Scope != CommandScope.Workspace && Current != null)
                Current.ExecuteCommand(command, args);
        }
    }
}
