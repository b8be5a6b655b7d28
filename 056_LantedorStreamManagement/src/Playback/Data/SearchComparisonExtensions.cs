/*
 * Maps a SearchComparison to comparison operator text. Greater and Less map to the inclusive ">="
 * and "<=", and any other value throws NotSupportedException.
 */
using System;

namespace Lantedor.StreamManagement.Playback.Data
{
    public static class SearchComparisonExtensions
    {
        public static string ToOperatorString(this SearchComparison comparison)
        {
            switch (comparison)
            {
                case SearchComparison.Equal:
                    return "=";
                case SearchComparison.Greater:
                    return ">=";
                case SearchComparison.Less:
                    return "<=";
                default:
                    throw new NotSupportedException("Invalid search comparison operator.");
            }
        }
    }
}
