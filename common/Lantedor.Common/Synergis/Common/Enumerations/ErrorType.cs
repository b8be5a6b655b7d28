// Written from its callers (045 traces a refusal's kind; 040's credential request history report checks for a timeout or a
// change of the user's permissions).
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum ErrorType
    {
        None = 0,
        Timeout,
        PermissionUpdated,
    }
}
