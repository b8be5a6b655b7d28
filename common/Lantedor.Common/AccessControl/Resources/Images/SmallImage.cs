// Written from its callers in 039 (the troubleshooter's tabs, the badge property page): the access-control module's
// small images, by name.
namespace Lantedor.AccessControl.Resources.Images
{
    public enum SmallImage
    {
        None,
        BadgeTemplate,
        Browse,
        CredentialCard,
    }
}
