// Written from its callers in 054.
namespace Lantedor.Synergis.Common.Enumerations
{
    public enum CameraType
    {
        Application,
        Bodycam,
        Collaboration,
        Ptz,
        Special360,
        Standard,
    }
}
