// Written from its callers in 054 (the CCTV keyboard starts a macro by its number): runs the macro that is the
// recipient.
namespace Lantedor.Synergis.Routables.Actions
{
    public class ExecuteMacroAction : Action
    {
    }
}
