// Written from its callers in 054.
namespace Lantedor.Synergis.Windows.Data.EntityBrowser
{
    [System.AttributeUsage(System.AttributeTargets.All, AllowMultiple = true)]
    public sealed class EntityBrowserItemAttribute : System.Attribute
    {
    }
}
