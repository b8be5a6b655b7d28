namespace Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance
{
    /// <summary>The role-specific XML of a camera. Written from its one caller in 054, which builds an XML serializer of it when the media player starts.</summary>
    public class XmlCamera
    {
    }
}
