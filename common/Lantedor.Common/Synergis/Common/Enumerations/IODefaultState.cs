// Written from its callers in 054.

namespace Lantedor.Synergis.Common.Enumerations
{
    public enum IODefaultState
    {
        Off,
    }
}
