namespace Lantedor.Sentinel.Common.XmlBusinessObjects.ExternalSystem
{
    /// <summary>The XML of an external system's connection. Written from its one caller in 054, which builds an XML serializer of it when the media player starts.</summary>
    public class XmlExternalSystemConnectionInfo
    {
    }
}
