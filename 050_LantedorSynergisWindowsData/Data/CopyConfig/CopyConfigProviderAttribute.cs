// Written from its callers in 054.
namespace Lantedor.Synergis.Windows.Data.CopyConfig
{
    [System.AttributeUsage(System.AttributeTargets.All, AllowMultiple = true)]
    public sealed class CopyConfigProviderAttribute : System.Attribute
    {
    }
}
