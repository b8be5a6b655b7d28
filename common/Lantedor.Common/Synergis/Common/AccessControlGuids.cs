using System;

namespace Lantedor.Synergis.Common
{
    public static partial class Guids
    {
<<<<<<< HEAD
        /// <summary>The built-in group of every cardholder (037's wildcard group names it).</summary>
        public static readonly Guid AllCardholders = new Guid("{2F0E5B3A-6C41-4D8E-9A57-0B1C3D4E5F60}");
=======
        /// <summary>The entry that stands for every cardholder in an access rule's members (040's access reports).</summary>
        public static readonly Guid AllCardholders = new Guid("00000000-0000-0000-0000-00000000000e");
>>>>>>> main
    }
}
