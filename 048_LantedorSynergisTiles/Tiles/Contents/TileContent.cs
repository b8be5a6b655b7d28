// Written from its callers in 048 and the contents of 039 and 054 that derive from it.
using System.Collections.Generic;
using Lantedor.Epsilon.Common.Interfaces.Pages;
using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Workspace.Commands;

namespace Lantedor.Synergis.Tiles.Contents
{
    /// <summary>The base of a tile content: its title and icon; it handles no command of its own.</summary>
    public abstract class TileContent : ITileContent, IContent
    {
        public Lantedor.Workspace.IWorkspace Workspace { get; private set; }

        public string Title { get; set; }

        public string FullPathTitle { get; set; }

        public System.Windows.Media.ImageSource ImageSource { get; set; }

        public int LogicalId { get; set; }

        /// <summary>Gets the group the content belongs to (the group of an unpacked tile), or null.</summary>
        public ITileContentGroup ParentGroup { get; private set; }

        public virtual void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            Workspace = workspace;
        }

        public void UpdateParentGroup(ITileContentGroup group)
        {
            ParentGroup = group;
        }

        public virtual ITileContent Clone()
        {
            return (ITileContent)MemberwiseClone();
        }

        public virtual ICollection<PrefetchQueryData> Prefetch()
        {
            return new List<PrefetchQueryData>();
        }

        public virtual void EvaluateCommand(IWorkspaceCommand command, EvaluateCommandEventArgs args)
        {
        }

        public virtual void ExecuteCommand(IWorkspaceCommand command, ExecuteCommandEventArgs args)
        {
        }
    }
}
