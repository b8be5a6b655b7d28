// Written from its callers in 054.
namespace Lantedor.Obfuscation
{
    [System.AttributeUsage(System.AttributeTargets.All, AllowMultiple = true)]
    public sealed class DontRenameEnumerationMembersAttribute : System.Attribute
    {
    }
}
