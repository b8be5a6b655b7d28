// Written from its callers in 054.

namespace Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance
{
    public enum PatternPresetCommand
    {
        GoPresetNumber,
        Pattern,
        Preset,
    }
}
