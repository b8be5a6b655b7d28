// Written from its callers in 054.
namespace Lantedor.Epsilon.Common.Interfaces.Routables
{
    public class MatrixCommandAction : Lantedor.Synergis.Routables.Actions.Action
    {
    }
}
