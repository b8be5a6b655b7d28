namespace Lantedor.Sentinel.Common.Config
{
    /// <summary>The XML of the privilege definitions. Written from its one caller in 054, which builds an XML serializer of it when the media player starts.</summary>
    public class PrivilegeDefinitions
    {
    }
}
