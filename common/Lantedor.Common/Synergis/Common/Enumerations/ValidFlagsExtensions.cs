namespace Lantedor.Synergis.Common.Enumerations
{
    /// <summary>Tests on the data groups of an entity update.</summary>
    public static class ValidFlagsExtensions
    {
        /// <summary>Whether the flags hold any of the given groups (043's widget refreshes on any of several).</summary>
        public static bool HasAtLeastOneFlag(this ValidFlags flags, ValidFlags any)
        {
            return (flags & any) != 0;
        }
    }
}
