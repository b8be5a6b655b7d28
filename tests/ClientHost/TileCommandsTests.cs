using ClientHost;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Workspace.Commands;
using Xunit;

namespace Tests.ClientHost
{
    // A tile's content as the workspace's commands see it (ICommandThunk): 048's TileContent runs the handlers a content
    // added with AddCommandHandler from there. (The contents themselves, and every IWorkspaceCommand, name WPF types Mono
    // cannot load: the registered command a content gets, and the selected tile's content, are followed through the code.)
    public sealed class NotingContent : ICommandThunk
    {
        public ExecuteCommandEventArgs Executed;
        public void EvaluateCommand(IWorkspaceCommand command, EvaluateCommandEventArgs args) { }
        public void ExecuteCommand(IWorkspaceCommand command, ExecuteCommandEventArgs args) { Executed = args; args.Handled = true; }
    }

    [Collection("FeatureAvailabilityManager")]
    public class TileCommandsTests
    {
        [Fact]
        public void A_tile_buttons_command_reaches_the_content_it_passes_as_context()
        {
            var workspace = ClientHostTests.Start();
            var content = new NotingContent();
            var parameter = new CommandContext();

            // 054's tile controls: ExecuteCommand(PlayPause, new CommandContext(), m_content).
            workspace.ExecuteCommand(WorkspaceCommands.PlayPause, parameter, content);

            Assert.Same(parameter, content.Executed.Parameter);
            Assert.Same(content, content.Executed.Context);
        }
    }
}
