// Written from its callers in 054.
namespace Lantedor.Epsilon.Common.Interfaces.Serialization
{
    [System.AttributeUsage(System.AttributeTargets.All, AllowMultiple = true)]
    public sealed class SerializationServiceSurrogateAttribute : System.Attribute
    {
    }
}
