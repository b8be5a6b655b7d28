// Written from its callers in 054.

namespace Lantedor.Media.Conversion.Asf
{
    public enum AsfProfile
    {
        DefaultProfile,
    }
}
