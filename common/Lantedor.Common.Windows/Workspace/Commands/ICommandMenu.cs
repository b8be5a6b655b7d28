// Written from its callers in 039, 043 and 054 (the tile widgets add their commands to the workspace's "Tile" menu).
using System;
using System.Windows.Media;

namespace Lantedor.Workspace.Commands
{
    /// <summary>A menu of the workspace: workspace commands grouped in categories.</summary>
    public interface ICommandMenu
    {
        /// <summary>Adds a category; categories are listed by priority.</summary>
        void AddCommandCategory(string category, int priority, ImageSource image);

        /// <summary>Adds the command to the category.</summary>
        void AddCommand(string category, Guid commandId);
    }
}
