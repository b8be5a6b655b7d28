// Written from its callers in 039 (the door contextual actions): the strings they read by name (TLanguage.GetString(string)).
namespace Lantedor.Sentinel.Resources
{
    /// <summary>
    /// Resource keys are held as constants spelled like their field names, so a mistyped key at a
    /// caller fails to compile instead of failing the lookup.
    /// </summary>
    public static class UnifiedCultureId
    {
        /// <summary>
        /// The compiler copies a const's value into each caller, so a changed value takes effect in
        /// another assembly only after that assembly is rebuilt.
        /// </summary>
        public const string OverrideScheduleMenuItem = "OverrideScheduleMenuItem";
        public const string OverrideSomeDoorButton = "OverrideSomeDoorButton";
        public const string OverrideSomeDoorQuestion = "OverrideSomeDoorQuestion";
        public const string OverrideSomeDoorText = "OverrideSomeDoorText";
        public const string ResetAutoUnlockDoorButton = "ResetAutoUnlockDoorButton";
        public const string ResetAutoUnlockDoorTitle = "ResetAutoUnlockDoorTitle";
        public const string ResetSomeOverriddenAutoUnlockDoorQuestion = "ResetSomeOverriddenAutoUnlockDoorQuestion";
        public const string ResetSomeOverriddenAutoUnlockDoorText = "ResetSomeOverriddenAutoUnlockDoorText";
        public const string ShuntReaderOutMenuItem = "ShuntReaderOutMenuItem";
        public const string UnlockDoorMaintenanceMenu = "UnlockDoorMaintenanceMenu";
        public const string UnlockDoorMenu = "UnlockDoorMenu";
        public const string YesButton = "YesButton";
    }
}
