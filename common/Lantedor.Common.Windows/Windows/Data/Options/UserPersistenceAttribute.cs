// Written from its callers in 054.
namespace Lantedor.Windows.Data.Options
{
    [System.AttributeUsage(System.AttributeTargets.All, AllowMultiple = true)]
    public sealed class UserPersistenceAttribute : System.Attribute
    {
    }
}
