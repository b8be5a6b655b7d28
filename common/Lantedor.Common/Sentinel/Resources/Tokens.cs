// The resource ids 054 reads its texts by (TLanguage); the texts are not in the checkout and are not written here.
namespace Lantedor.Sentinel.Resources
{
    public enum Tokens
    {
        IDS_ACTION_INDEFINITELY,
        IDS_ACTION_PROTECTION_DURATION_LABEL,
        IDS_ACTION_PROTECTION_WITHIN_LABEL,
        IDS_ACTION_SECOND_PROTECTION_DURATION_LABEL,
        IDS_ALL_CAMERAS,
        IDS_MAXIMUM_PROTECTION_DURATION,
        IDS_SPECIFIC_PROTECTION_DURATION,
        IDS_STRING_BZ_READ_LAST_12_HOURS,
        TID3316,
        TID3317,
        TID3320,
        TID3321,
        TID3322,
        TID3323,
        TID3324,
        TID3325,
        TID3326,
        TID3328,
        TID3329,
        TID3330,
        TID3331,
        TID3332,
        TID5300,
        TID5303,
        TID5304,
        TID6910,
        // Named by 039.
        IDS_DisableSoftwireEngineeringLogsCommandText,
        IDS_SynergisSupportLogsGroupName,
        IDS_TaskCardholderAddCredential,
    }
}
