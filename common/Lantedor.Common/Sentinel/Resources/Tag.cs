// The archive transfer pages' resource strings by name (TLanguage.GetString(Tag.X)), written from their callers
// in 054 (the transfer schedule, date and size converters). The translations are not in the checkout.
namespace Lantedor.Sentinel.Resources
{
    public static class Tag
    {
        public const string At = "At";
        public const string Disabled = "Disabled";
        public const string EveryBrief = "EveryBrief";
        public const string Friday = "Friday";
        public const string Hour = "Hour";
        public const string Minutes = "Minutes";
        public const string Monday = "Monday";
        public const string RunEvery = "RunEvery";
        public const string Saturday = "Saturday";
        public const string Sunday = "Sunday";
        public const string Thursday = "Thursday";
        public const string Tuesday = "Tuesday";
        public const string Unknown = "Unknown";
        public const string Wednesday = "Wednesday";
    }
}
