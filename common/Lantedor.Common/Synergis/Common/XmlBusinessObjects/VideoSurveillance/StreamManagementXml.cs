namespace Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance
{
    /// <summary>The XML of a server's stream management. Written from its one caller in 054, which builds an XML serializer of it when the media player starts.</summary>
    public class StreamManagementXml
    {
    }
}
