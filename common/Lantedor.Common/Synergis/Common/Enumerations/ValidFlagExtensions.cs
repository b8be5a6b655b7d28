// Written from its callers in 039 (the badge tab redraws its designer for the changes it watches).
namespace Lantedor.Synergis.Common.Enumerations
{
    public static class ValidFlagExtensions
    {
        /// <summary>True when the flags share at least one group of data.</summary>
        public static bool HasAtLeastOneFlag(ValidFlags flags, ValidFlags others)
        {
            return (flags & others) != 0;
        }
    }
}
