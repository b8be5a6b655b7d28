// Written from its callers in 054.
namespace Lantedor.Synergis.Windows.Data.DrillsDown
{
    [System.AttributeUsage(System.AttributeTargets.All, AllowMultiple = true)]
    public sealed class EntityDrillDownAttribute : System.Attribute
    {
    }
}
