/*
 * Declares ProxyActions, a class whose only member is an empty parameterless constructor.
 */
namespace Lantedor.AccessControl.AccessManager
{
    public class ProxyActions
    {
        public ProxyActions()
        {
        }
    }
}
