/*
 * Two internal enums name message parameters and actions; Unknown and NoAction are their zero
 * defaults.
 */
namespace SanyoUnitDriver
{
    internal enum SanyoMsgParam
    {
        Unknown,
        CookieName,
        CookieValue,
        MacAddress
    };

    internal enum SanyoMsgAction
    {
        NoAction,
        GetCookie,
        List
    };
}
