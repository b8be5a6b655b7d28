// Written from its callers in 054 (commands, keyboard and joystick groups hand other commands on with DispatchCommand).
using System;

namespace Lantedor.Workspace.Commands
{
    public static class CommandManagerExtensions
    {
        /// <summary>Runs another command of the workspace with the parameter.</summary>
        public static void DispatchCommand(this ICommandManager commandManager, Guid commandId, object parameter)
        {
            commandManager.ExecuteCommand(commandId, parameter);
        }
    }
}
