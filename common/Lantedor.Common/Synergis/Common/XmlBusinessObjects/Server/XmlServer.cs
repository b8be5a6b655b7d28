namespace Lantedor.Synergis.Common.XmlBusinessObjects.Server
{
    /// <summary>The XML of a server. Written from its one caller in 054, which builds an XML serializer of it when the media player starts.</summary>
    public class XmlServer
    {
    }
}
