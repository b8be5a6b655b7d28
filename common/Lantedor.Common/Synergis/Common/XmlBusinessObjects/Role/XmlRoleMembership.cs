namespace Lantedor.Synergis.Common.XmlBusinessObjects.Role
{
    /// <summary>The XML of a role's server membership. Written from its one caller in 054, which builds an XML serializer of it when the media player starts.</summary>
    public class XmlRoleMembership
    {
    }
}
