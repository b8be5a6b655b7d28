// The client application's contextual actions service: the modules' contextual actions and groups (their IContextualAction
// and IContextualActionGroup classes), listed for a context (a tile's menu, the entity browser, a map) as the menu items
// that run them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Lantedor.Platform.Interfaces.ContextualActions;
using Lantedor.Platform.Interfaces.Services;
using Lantedor.Synergis.Windows.Data;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace ClientHost
{
    public class ContextualActionsService : IContextualActionsService
    {
        private readonly IWorkspace m_workspace;
        private readonly List<IContextualAction> m_actions = new List<IContextualAction>();
        private readonly List<IContextualActionGroup> m_groups = new List<IContextualActionGroup>();

        public ContextualActionsService(IWorkspace workspace)
        {
            m_workspace = workspace;
        }

        /// <summary>Creates the contextual actions and groups the modules discovered, initialized with the workspace; an
        /// action naming a group goes into that group's actions.</summary>
        public void Add(IEnumerable<ModuleBase> modules)
        {
            List<Type> types = modules.SelectMany(m => m.DiscoveredTypes).Where(t => t.GetConstructor(Type.EmptyTypes) != null).ToList();
            foreach (Type type in types.Where(t => typeof(IContextualActionGroup).IsAssignableFrom(t)))
            {
                var group = (IContextualActionGroup)Activator.CreateInstance(type);
                group.Initialize(m_workspace);
                m_groups.Add(group);
            }

            foreach (Type type in types.Where(t => typeof(IContextualAction).IsAssignableFrom(t)))
            {
                var action = (IContextualAction)Activator.CreateInstance(type);
                action.Initialize(m_workspace);
                IContextualActionGroup group = m_groups.FirstOrDefault(g => g.Id == action.Group);
                if (group != null)
                    group.Actions.Add(action);
                else
                    m_actions.Add(action);
            }
        }

        public IList<MenuItem> BuildMenuItems(IContextualActionContext context)
        {
            return BuildMenuItems(context, int.MinValue, int.MaxValue);
        }

        /// <summary>The menu items of the actions that support the context (it is among their contexts and they can run in
        /// it) and of the groups holding such actions (a sub-menu of those), by priority, the lower first.</summary>
        public IList<MenuItem> BuildMenuItems(IContextualActionContext context, int minimumPriority, int maximumPriority)
        {
            var items = new List<KeyValuePair<int, MenuItem>>();
            foreach (IContextualAction action in m_actions.Where(a => Supports(a, context)))
                items.Add(new KeyValuePair<int, MenuItem>(action.Priority, action.BuildMenuItem(context)));
            foreach (IContextualActionGroup group in m_groups)
            {
                List<IContextualAction> actions = group.Actions.Where(a => Supports(a, context)).OrderBy(a => a.Priority).ToList();
                if (actions.Count == 0)
                    continue;
                MenuItem item = group.BuildMenuItem(context);
                actions.ForEach(a => item.Items.Add(a.BuildMenuItem(context)));
                items.Add(new KeyValuePair<int, MenuItem>(group.Priority, item));
            }

            return items.Where(i => i.Key >= minimumPriority && i.Key <= maximumPriority).OrderBy(i => i.Key).Select(i => i.Value).ToList();
        }

        private static bool Supports(IContextualAction action, IContextualActionContext context)
        {
            return action.SupportedContexts.Contains(context.Id) && action.CanExecute(context);
        }
    }
}
