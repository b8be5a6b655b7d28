// Written from its callers (045 traces a refusal's kind; 040's credential request history report checks for a timeout or a
// change of the user's permissions).
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum ErrorType
    {
        None = 0,
        Timeout,
        PermissionUpdated,
        // Named by 039's credentials tab (a credential refused for the floors or simultaneous-use passages it would
        // have): a distinct member, the compiler's value.
        FloorsOrSimultaneousUsePassages,
    }
}
