// Written from its caller in 054 (MatrixCommandActionHandler): the action types the client's action handlers take.
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Epsilon.Common.Interfaces.Routables
{
    public static class EpsilonActionType
    {
        public const ActionType MatrixCommand = ActionType.MatrixCommand;
    }
}
