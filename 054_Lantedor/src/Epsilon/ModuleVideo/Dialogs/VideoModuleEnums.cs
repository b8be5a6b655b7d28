/*
 * Defines dialog enumerations for view size, sort order and supported image file types. The
 * Enumeration attribute attaches a string resource id to most members.
 */
using Lantedor.Obfuscation;

namespace Lantedor.Epsilon.ModuleVideo.Dialogs
{
    /// <summary>
    /// Values are explicit and not contiguous (0, 1, 2, 4, 6, 7), so code that stores or compares
    /// the numbers relies on them staying as they are.
    /// </summary>
    public enum ViewType
    {
        [Synergis.Common.Enumerations.Enumeration(ResourceId = 159)]
        Details = 0,
        [Synergis.Common.Enumerations.Enumeration(ResourceId = 159)]
        SmallIcon = 1,
        [Synergis.Common.Enumerations.Enumeration(ResourceId = 159)]
        MediumIcon = 2,
        [Synergis.Common.Enumerations.Enumeration(ResourceId = 159)]
        LargeIcon = 4,
        [Synergis.Common.Enumerations.Enumeration(ResourceId = 159)]
        ExtraLargeIcon = 6,
        /// <summary>
        /// Other carries no Enumeration attribute, unlike the members above it.
        /// </summary>
        Other = 7,
    }

    [DontRenameEnumerationMembers]
    public enum SortParameter
    {
        [Lantedor.Synergis.Common.Enumerations.Enumeration(ResourceId = 159)]
        Name = 0,

        [Lantedor.Synergis.Common.Enumerations.Enumeration(ResourceId = 1821)]
        Date = 1,

        [Lantedor.Synergis.Common.Enumerations.Enumeration(ResourceId = 3830)]
        Size = 2,

        /// <summary>
        /// Other carries no resource id, unlike the three sort keys.
        /// </summary>
        Other = 3
    }

    /// <summary>
    /// Member names are lowercase, so their ToString output is lowercase too.
    /// </summary>
    public enum SupportedImageExtensions
    {
        png = 0,
        jpg = 1,
        bmp = 2,
        gif = 3
    }

}
