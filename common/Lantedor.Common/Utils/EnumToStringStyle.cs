/*
 * Casing choices for the enum-to-text extension: unchanged, all lowercase or all uppercase.
 */
namespace Lantedor.Utils
{
    public enum EnumToStringStyle
    {
        AsIs,
        LowerCase,
        UpperCase
    }
}
