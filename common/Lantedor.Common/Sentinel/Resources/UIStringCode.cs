// The resource ids of the texts 054's PTZ lock command shows (TLanguage.GetString((int)...)); the resource numbers
// and texts are not in the checkout: the values here only tell the names apart.
namespace Lantedor.Sentinel.Resources
{
    public enum UIStringCode
    {
        Tooltip_CmdPtzLock,
        Tooltip_CmdPtzUnlock,
    }
}
