// Written from its callers in 054.

namespace Lantedor.Synergis.Common.Enumerations
{
    public enum StreamConnectionType
    {
        Auto,
        Default,
        Encapsulate,
        None,
    }
}
