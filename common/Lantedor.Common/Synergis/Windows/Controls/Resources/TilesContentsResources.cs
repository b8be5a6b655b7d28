// Written from its caller in 039 (the elevator tile): the strings the tile contents read by name
// (TLanguage.GetString(string)); the texts are not in the checkout: names only.
namespace Lantedor.Synergis.Windows.Controls.Resources
{
    public static class TilesContentsResources
    {
        public const string ACCESS_DENIED = "ACCESS_DENIED";
    }
}
