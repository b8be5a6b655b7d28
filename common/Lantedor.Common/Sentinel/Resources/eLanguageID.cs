// Written from its callers in 048 (PlaybackControlStatesHelper): names of translated strings; each value is the
// string's number, the number its name ends with.
namespace Lantedor.Sentinel.Resources
{
    public enum eLanguageID
    {
        ID_COMMON_853 = 853,
        ID_PLAYBACK_1249 = 1249,
        ID_PLAYBACK_3242 = 3242,
        Playback_5310 = 5310,
    }
}
