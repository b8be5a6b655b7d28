// Written from its callers in 054 (the camera widget reads which data of an entity an update invalidated): the flags
// of an update under the names 054 reads them by, each the valid flag of that data.
namespace Lantedor.Synergis.Common.Enumerations
{
    public static class InvalidFlags
    {
        public const ValidFlags Name = ValidFlags.Name;

        /// <summary>The icon an entity shows over its own (an archiver extension's), held with its customized icon.</summary>
        public const ValidFlags OverlayIcon = ValidFlags.Icon;
    }
}
