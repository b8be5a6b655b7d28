// Written from its callers in 054.
namespace Lantedor.Synergis.Windows.Data.Entity
{
    [System.AttributeUsage(System.AttributeTargets.All, AllowMultiple = true)]
    public sealed class EntityTypeAvailabilityAttribute : System.Attribute
    {
    }
}
