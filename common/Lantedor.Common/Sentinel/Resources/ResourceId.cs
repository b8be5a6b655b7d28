// The resource ids 039's elevator tile names its reader commands by (TLanguage); the numbers and texts are not in
// the checkout: names only, the compiler's values.
namespace Lantedor.Sentinel.Resources
{
    public enum ResourceId
    {
        COMMAND_SHUTIN_READER,
        COMMAND_LOCK_READER,
    }
}
