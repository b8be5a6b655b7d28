namespace Lantedor.Synergis.Common.XmlBusinessObjects.SystemConfig
{
    /// <summary>The XML of the default audit logs. Written from its one caller in 054, which builds an XML serializer of it when the media player starts.</summary>
    public class AuditDefaultLogs
    {
    }
}
