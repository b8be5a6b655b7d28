using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Synergis.Routables.Actions.Application;
using Xunit;

namespace Tests.VideoModule
{
    // 054's module action handlers cast the actions the Directory relays to their typed form: the CCTV keyboard takes a
    // workstation's tile context from UpdateCurrentTileContextOnServerAdmin, and the listening cameras request is
    // answered with an AnswerCameraList action. A type built as a plain configurable action gives the handler null.
    public class KeyboardActionTests
    {
        [Theory]
        [InlineData(ActionType.UpdateCurrentTileContext)]
        [InlineData(ActionType.UpdateCurrentTileContextOnServerAdmin)]
        public void Tile_context_actions_are_built_as_the_type_the_keyboard_handler_reads(ActionType type)
        {
            var action = ActionBuilder.Build(type) as UpdateCurrentTileContextAction;

            Assert.NotNull(action);
            Assert.Equal(type, action.ActionType);
        }

        [Fact]
        public void The_camera_list_answer_is_built_as_its_own_action()
        {
            var answer = ActionBuilder.Build(ActionType.AnswerCameraList) as AnswerCameraListAction;

            Assert.NotNull(answer);
            Assert.Equal(ActionType.AnswerCameraList, answer.ActionType);
            Assert.IsNotType<AnswerCameraListAction>(ActionBuilder.Build(ActionType.RequestListeningCamera));
        }
    }
}
