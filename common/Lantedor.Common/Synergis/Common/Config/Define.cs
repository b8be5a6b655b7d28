// Written from its callers (047's tile cache, 054's vault and restore wizard): the product's folders and definitions.
using System;
using System.IO;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Config
{
    public static class Define
    {
        public static class Product
        {
            /// <summary>The product's folder in the machine's common application data.</summary>
            public static string MachineApplicationData
            {
                get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Lantedor"); }
            }

            /// <summary>The product's folder name under a user's application data (054's vault); the streaming version is not in the checkout.</summary>
            public static string ProductNameWithStreamingVersion
            {
                get { return "Lantedor"; }
            }
        }

        /// <summary>The role types of <see cref="global::Lantedor.Sentinel.Common.Config.Define.RoleGuids"/>, reached as <c>Define.RoleGuids</c>.</summary>
        public sealed class RoleGuids : global::Lantedor.Sentinel.Common.Config.Define.RoleGuids
        {
            private RoleGuids()
            {
            }
        }

        /// <summary>Every data group of an entity, for a query that loads all of it.</summary>
        public const ValidFlags AllFields = ValidFlags.All;
    }
}
