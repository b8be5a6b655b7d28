// Written from its caller in 054 (the tile shows a shortcut's modifier keys one by one).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor
{
    public static class EnumExtensions
    {
        /// <summary>The single-bit values of the value's type that are set in it, in their numeric order.</summary>
        public static IEnumerable<Enum> GetFlags(this Enum value)
        {
            ulong bits = Convert.ToUInt64(value);
            return Enum.GetValues(value.GetType()).Cast<Enum>().Where(flag =>
            {
                ulong bit = Convert.ToUInt64(flag);
                return bit != 0 && (bit & (bit - 1)) == 0 && (bits & bit) == bit;
            }).Distinct();
        }
    }
}
