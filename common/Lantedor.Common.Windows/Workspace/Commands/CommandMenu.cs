// Written from the callers of ICommandMenu (the tile widgets of 039, 043 and 054).
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Lantedor.Workspace.Commands
{
    /// <summary>A menu the host shows: its categories by priority, each with its commands in the order added.</summary>
    public class CommandMenu : ICommandMenu
    {
        private readonly Dictionary<string, int> m_priorities = new Dictionary<string, int>();
        private readonly Dictionary<string, List<Guid>> m_commands = new Dictionary<string, List<Guid>>();

        public void AddCommandCategory(string category, int priority, ImageSource image)
        {
            m_priorities[category] = priority;
        }

        public void AddCommand(string category, Guid commandId)
        {
            List<Guid> commands;
            if (!m_commands.TryGetValue(category, out commands))
                m_commands[category] = commands = new List<Guid>();
            if (!commands.Contains(commandId))
                commands.Add(commandId);
        }
    }
}
