// The resource ids 039 reads its texts by (TLanguage); the texts are not in the checkout and are not written here.
namespace Lantedor.Sentinel.Resources
{
    public enum SentinelTokens
    {
        Unlocking,
    }
}
