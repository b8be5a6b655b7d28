using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace Lantedor.Archiver.Database.Management.Scripts
{
    /// <summary>
    /// A strongly-typed resource class holding the database scripts.
    /// </summary>
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCode]
    internal class Resources
    {
        private static ResourceManager resourceMan;

        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        /// <summary>
        /// Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("Lantedor.Archiver.Database.Management.Scripts.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// Overrides the current thread's CurrentUICulture property for all resource lookups.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string Upgrade_500000_to_530000
        {
            get { return ResourceManager.GetString("Upgrade_500000_to_530000", resourceCulture); }
        }

        internal static string Upgrade_530000_to_530001
        {
            get { return ResourceManager.GetString("Upgrade_530000_to_530001", resourceCulture); }
        }

        internal static string Upgrade_530001_to_530002
        {
            get { return ResourceManager.GetString("Upgrade_530001_to_530002", resourceCulture); }
        }

        internal static string Upgrade_530002_to_530003
        {
            get { return ResourceManager.GetString("Upgrade_530002_to_530003", resourceCulture); }
        }

        internal static string Upgrade_530003_to_530004
        {
            get { return ResourceManager.GetString("Upgrade_530003_to_530004", resourceCulture); }
        }

        internal static string Upgrade_530004_to_530005
        {
            get { return ResourceManager.GetString("Upgrade_530004_to_530005", resourceCulture); }
        }

        internal static string Upgrade_530006_to_530007
        {
            get { return ResourceManager.GetString("Upgrade_530006_to_530007", resourceCulture); }
        }

        internal static string Upgrade_530007_to_530039
        {
            get { return ResourceManager.GetString("Upgrade_530007_to_530039", resourceCulture); }
        }

        internal static string Upgrade_530039_to_530040
        {
            get { return ResourceManager.GetString("Upgrade_530039_to_530040", resourceCulture); }
        }

        internal static string Upgrade_540000_to_540001
        {
            get { return ResourceManager.GetString("Upgrade_540000_to_540001", resourceCulture); }
        }

        internal static string Upgrade_540001_to_540002
        {
            get { return ResourceManager.GetString("Upgrade_540001_to_540002", resourceCulture); }
        }

        internal static string Upgrade_540002_to_540003
        {
            get { return ResourceManager.GetString("Upgrade_540002_to_540003", resourceCulture); }
        }

        internal static string Upgrade_540003_to_540004
        {
            get { return ResourceManager.GetString("Upgrade_540003_to_540004", resourceCulture); }
        }

        internal static string Upgrade_540004_to_540005
        {
            get { return ResourceManager.GetString("Upgrade_540004_to_540005", resourceCulture); }
        }

        internal static string Upgrade_540005_to_540006
        {
            get { return ResourceManager.GetString("Upgrade_540005_to_540006", resourceCulture); }
        }

        internal static string Upgrade_540006_to_540007
        {
            get { return ResourceManager.GetString("Upgrade_540006_to_540007", resourceCulture); }
        }

        internal static string Upgrade_540007_to_560000
        {
            get { return ResourceManager.GetString("Upgrade_540007_to_560000", resourceCulture); }
        }

        internal static string Upgrade_560000_to_560001
        {
            get { return ResourceManager.GetString("Upgrade_560000_to_560001", resourceCulture); }
        }

        internal static string Upgrade_560001_to_560002
        {
            get { return ResourceManager.GetString("Upgrade_560001_to_560002", resourceCulture); }
        }

        internal static string Upgrade_560002_to_560003
        {
            get { return ResourceManager.GetString("Upgrade_560002_to_560003", resourceCulture); }
        }

        internal static string UpgradeAux_510000_to_530004
        {
            get { return ResourceManager.GetString("UpgradeAux_510000_to_530004", resourceCulture); }
        }

        internal static string VideoArchiveSQL_530
        {
            get { return ResourceManager.GetString("VideoArchiveSQL_530", resourceCulture); }
        }
    }
}
