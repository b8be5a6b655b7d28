// The resource ids 054 and 039 read their texts by (TLanguage); the texts are not in the checkout and are not written here.
// A TIDnnnn token's number is the one its name carries (as 040's report tokens); the IDS_ tokens' numbers are not in
// the checkout: they are distinct numbers no other token has. 039's door wizard names the nested TID ids.
namespace Lantedor.Sentinel.Resources
{
    public static class Tokens
    {
        public const int IDS_ACTION_INDEFINITELY = -39101;
        public const int IDS_ACTION_PROTECTION_DURATION_LABEL = -39102;
        public const int IDS_ACTION_PROTECTION_WITHIN_LABEL = -39103;
        public const int IDS_ACTION_SECOND_PROTECTION_DURATION_LABEL = -39104;
        public const int IDS_ALL_CAMERAS = -39105;
        public const int IDS_MAXIMUM_PROTECTION_DURATION = -39106;
        public const int IDS_SPECIFIC_PROTECTION_DURATION = -39107;
        public const int IDS_STRING_BZ_READ_LAST_12_HOURS = -39108;
        public const int TID3316 = 3316;
        public const int TID3317 = 3317;
        public const int TID3320 = 3320;
        public const int TID3321 = 3321;
        public const int TID3322 = 3322;
        public const int TID3323 = 3323;
        public const int TID3324 = 3324;
        public const int TID3325 = 3325;
        public const int TID3326 = 3326;
        public const int TID3328 = 3328;
        public const int TID3329 = 3329;
        public const int TID3330 = 3330;
        public const int TID3331 = 3331;
        public const int TID3332 = 3332;
        public const int TID5300 = 5300;
        public const int TID5303 = 5303;
        public const int TID5304 = 5304;
        public const int TID6910 = 6910;
        // Named by 039.
        public const int IDS_DisableSoftwireEngineeringLogsCommandText = -39109;
        public const int IDS_SynergisSupportLogsGroupName = -39110;
        public const int IDS_TaskCardholderAddCredential = -39111;

        /// <summary>The door wizard's texts (039); their numbers are not in the checkout: distinct numbers no other id has.</summary>
        public enum TID
        {
            TID_IN = -39201,
            TID_OUT = -39202,
            TID_AccessPoint_Info = -39203,
        }
    }
}
