// Written from the callers of ICommandManager.Menus (the tile widgets of 039, 043 and 054).
using System.Collections.Generic;

namespace Lantedor.Workspace.Commands
{
    /// <summary>The menus the host defines, by name.</summary>
    public class CommandMenuCollection
    {
        private readonly Dictionary<string, ICommandMenu> m_menus = new Dictionary<string, ICommandMenu>();

        public CommandMenuCollection(params string[] names)
        {
            foreach (string name in names)
                m_menus[name] = new CommandMenu();
        }

        /// <summary>The menu of the name, or null when the host defines none.</summary>
        public ICommandMenu this[string name]
        {
            get { return m_menus.TryGetValue(name, out ICommandMenu menu) ? menu : null; }
        }
    }
}
