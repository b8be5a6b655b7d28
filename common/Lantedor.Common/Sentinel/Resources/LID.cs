// The resource ids 054 reads texts by, cast to their numbers (TLanguage.GetString((int)LID.X)); the numbers
// and texts are not in the checkout: these are distinct ids, and TLanguage answers "#" and the id for each.
namespace Lantedor.Sentinel.Resources
{
    public enum LID
    {
        RoleIdCamera = -1003,
        RoleIdPattern = -1002,
        RoleIdPreset = -1001,
    }
}
