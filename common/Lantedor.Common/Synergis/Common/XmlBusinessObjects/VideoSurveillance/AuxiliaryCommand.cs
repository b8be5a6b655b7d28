// Written from its callers in 054.

namespace Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance
{
    public enum AuxiliaryCommand
    {
        Off,
        On,
    }
}
