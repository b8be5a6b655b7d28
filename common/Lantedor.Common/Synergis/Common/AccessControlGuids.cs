using System;

namespace Lantedor.Synergis.Common
{
    public static partial class Guids
    {
        /// <summary>The entry that stands for every cardholder in an access rule's members (040's access reports).</summary>
        public static readonly Guid AllCardholders = new Guid("00000000-0000-0000-0000-00000000000e");
    }
}
