// The resource ids 039's credential wizard reads its assignment page's texts by (TLanguage.GetString); the numbers
// and texts are not in the checkout: these are distinct numbers no other id has.
namespace Lantedor.Sentinel.Resources
{
    public static class RG390
    {
        public const int Unknown = -39001;
        public const int TPageCredentialAssignmentTitle = -39002;
    }
}
