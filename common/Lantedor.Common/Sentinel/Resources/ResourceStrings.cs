// The resource ids 054's video content reads its texts by (TLanguage); the texts are not in the checkout and are
// not written here.
namespace Lantedor.Sentinel.Resources
{
    public enum ResourceStrings
    {
        ListenOff,
        ListenOn,
        TalkOff,
        TalkOn,
        UnblockVideoMessage,
        UnblockVideoTitle,
        Yes,
    }
}
