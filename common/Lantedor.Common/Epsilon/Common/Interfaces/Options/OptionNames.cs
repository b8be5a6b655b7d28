// Written from its callers in 054 (an option read by name by more than the extension that declares it).
namespace Lantedor.Epsilon.Common.Interfaces.Options
{
    public static class OptionNames
    {
        /// <summary>Whether tiles may show video at a lower quality to spare the CPU.</summary>
        public const string DegradedVideoQuality = "DegradedVideoQuality";
    }
}
