// Written from its callers in 054.

namespace Lantedor.VideoSurveillance.Common.Enumerations
{
    /// <summary>
    /// Members take the values 0 to 6 in declaration order, so reordering them changes their
    /// numbers.
    /// </summary>
    public enum DewarpedZoneDrawingMode
    {
        Approximated,
        Cartesian,
        CrossHairs,
        None,
        PanoramicOrHemispheric,
        Rectangle,
        Unknown,
    }
}
