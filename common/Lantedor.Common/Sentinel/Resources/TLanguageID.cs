// The resource numbers of translated strings that 043's intrusion-area commands name (TLanguage.GetString(TLanguageID.X)).
namespace Lantedor.Sentinel.Resources
{
    /// <summary>Resource numbers of the names of the intrusion-area commands. TLanguage.GetString turns a number into its text.</summary>
    public static class TLanguageID
    {
        public const int Arm_Master = 5401;
        public const int Arm_Master_Recursive = 5402;
        public const int Arm_Perimeter = 5403;
        public const int ArmPerimeterRecursive = 5404;
        public const int Disarm_Recursive = 5405;
        public const int TriggerIntrusionAlarm = 5406;
        public const int TriggerIntrusionAlarmRecursive = 5407;
    }
}
