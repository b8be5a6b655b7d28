// Written from its callers in 039, 043 and 054 (the group each workspace command is shown in).
namespace Lantedor.Workspace.Commands
{
    /// <summary>The groups the modules' workspace commands are shown in.</summary>
    public static class WorkspaceCommandGroups
    {
        public static readonly ICommandInfoGroup Cameras = new CommandInfoGroup("Cameras");
        public static readonly ICommandInfoGroup Doors = new CommandInfoGroup("Doors");
        public static readonly ICommandInfoGroup IntrusionAreas = new CommandInfoGroup("IntrusionAreas");
        public static readonly ICommandInfoGroup Ptz = new CommandInfoGroup("Ptz");

        private sealed class CommandInfoGroup : ICommandInfoGroup
        {
            private readonly string m_name;

            public CommandInfoGroup(string name)
            {
                m_name = name;
            }

            public override string ToString()
            {
                return m_name;
            }
        }
    }
}
