// Written from its callers (047's tile cache): the product's machine-wide folders.
using System;
using System.IO;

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
    }
}
