// Written from its callers in 054 (the tile's encoder command menu looks a command's name up by field name in S): the
// platform's string resource ids by name. The ids are not in the checkout and are not written here, so no name is
// found and the menu shows the command's own identifier.
namespace Lantedor.Sentinel.Resources.RE
{
    public static class L
    {
        public static class S
        {
        }
    }
}
