/*
 * Keeps the settings for manually adding a video unit as machine-persisted options, each exposed
 * as a typed property over the base class's string-keyed indexer. The static constructor registers
 * every key with its value type and default before any instance exists, so reads of unset options
 * return those defaults instead of failing. Getters cast the stored object directly, so a key's
 * registered type, the property type and the indexer key string must agree. SetProperties names
 * the extension and gives its priority, and AddPages contributes no pages.
 */
namespace Lantedor.VideoSurveillance.Module.Options
{
    [System.Serializable]
    [Lantedor.Windows.Data.Options.OptionExtension("VideoUnitEnrollmentOptionsExtension.xml")]
    public sealed class VideoUnitEnrollmentOptionsExtension : Lantedor.Synergis.Windows.Data.Options.OptionsExtensionBase
    {
        /// <summary>
        /// Reads the string stored under the same key; it is null until a value is set, since the
        /// registered default is null, so callers must handle null.
        /// </summary>
        [Lantedor.Windows.Data.Options.MachinePersistence("ManualAddUnitAddress")]
        public string ManualAddUnitAddress {
            get { return (string)base["ManualAddUnitAddress"]; }
            set { base["ManualAddUnitAddress"] = value; }
        }

        [Lantedor.Windows.Data.Options.MachinePersistence("ManualAddUnitArchiver")]
        public string ManualAddUnitArchiver {
            get { return (string)base["ManualAddUnitArchiver"]; }
            set { base["ManualAddUnitArchiver"] = value; }
        }

        /// <summary>
        /// Int getters unbox the stored object, which works when unset only because
        /// RegisterDependencies gives this key a default of 0; an unregistered or null entry would
        /// make the cast throw.
        /// </summary>
        [Lantedor.Windows.Data.Options.MachinePersistence("ManualAddUnitDiscoveryPort")]
        public int ManualAddUnitDiscoveryPort {
            get { return (int)base["ManualAddUnitDiscoveryPort"]; }
            set { base["ManualAddUnitDiscoveryPort"] = value; }
        }

        /// <summary>
        /// Related to ManualAddUnitToCommandPort and ManualAddUnitPortRangeEnabled only by name;
        /// this class stores the values independently and enforces no order or range between them.
        /// </summary>
        [Lantedor.Windows.Data.Options.MachinePersistence("ManualAddUnitFromCommandPort")]
        public int ManualAddUnitFromCommandPort {
            get { return (int)base["ManualAddUnitFromCommandPort"]; }
            set { base["ManualAddUnitFromCommandPort"] = value; }
        }

        [Lantedor.Windows.Data.Options.MachinePersistence("ManualAddUnitHostName")]
        public string ManualAddUnitHostName {
            get { return (string)base["ManualAddUnitHostName"]; }
            set { base["ManualAddUnitHostName"] = value; }
        }

        [Lantedor.Windows.Data.Options.MachinePersistence("ManualAddUnitLicense")]
        public int ManualAddUnitLicense {
            get { return (int)base["ManualAddUnitLicense"]; }
            set { base["ManualAddUnitLicense"] = value; }
        }

        [Lantedor.Windows.Data.Options.MachinePersistence("ManualAddUnitManufacturer")]
        public string ManualAddUnitManufacturer {
            get { return (string)base["ManualAddUnitManufacturer"]; }
            set { base["ManualAddUnitManufacturer"] = value; }
        }

        [Lantedor.Windows.Data.Options.MachinePersistence("ManualAddUnitPassword")]
        public string ManualAddUnitPassword {
            get { return (string)base["ManualAddUnitPassword"]; }
            set { base["ManualAddUnitPassword"] = value; }
        }

        [Lantedor.Windows.Data.Options.MachinePersistence("ManualAddUnitPath")]
        public string ManualAddUnitPath {
            get { return (string)base["ManualAddUnitPath"]; }
            set { base["ManualAddUnitPath"] = value; }
        }

        /// <summary>
        /// The only collection option; its registered default is null, so the getter returns null,
        /// not an empty list, until a list is assigned.
        /// </summary>
        [Lantedor.Windows.Data.Options.MachinePersistence("ManualAddUnitSchemeLessStreamUris")]
        public System.Collections.Generic.List<string> ManualAddUnitSchemeLessStreamUris {
            get { return (System.Collections.Generic.List<string>)base["ManualAddUnitSchemeLessStreamUris"]; }
            set { base["ManualAddUnitSchemeLessStreamUris"] = value; }
        }

        /// <summary>
        /// Bool getters unbox like the int ones and rely on the registered false default when
        /// nothing is stored.
        /// </summary>
        [Lantedor.Windows.Data.Options.MachinePersistence("ManualAddUnitPortRangeEnabled")]
        public bool ManualAddUnitPortRangeEnabled {
            get { return (bool)base["ManualAddUnitPortRangeEnabled"]; }
            set { base["ManualAddUnitPortRangeEnabled"] = value; }
        }

        [Lantedor.Windows.Data.Options.MachinePersistence("ManualAddUnitProduct")]
        public string ManualAddUnitProduct {
            get { return (string)base["ManualAddUnitProduct"]; }
            set { base["ManualAddUnitProduct"] = value; }
        }

        /// <summary>
        /// Stored separately from the command port pair and defaults to 0.
        /// </summary>
        [Lantedor.Windows.Data.Options.MachinePersistence("ManualAddUnitSecureCommandPort")]
        public int ManualAddUnitSecureCommandPort {
            get { return (int)base["ManualAddUnitSecureCommandPort"]; }
            set { base["ManualAddUnitSecureCommandPort"] = value; }
        }

        [Lantedor.Windows.Data.Options.MachinePersistence("ManualAddUnitToCommandPort")]
        public int ManualAddUnitToCommandPort {
            get { return (int)base["ManualAddUnitToCommandPort"]; }
            set { base["ManualAddUnitToCommandPort"] = value; }
        }

        [Lantedor.Windows.Data.Options.MachinePersistence("ManualAddUnitUnitName")]
        public string ManualAddUnitUnitName {
            get { return (string)base["ManualAddUnitUnitName"]; }
            set { base["ManualAddUnitUnitName"] = value; }
        }

        /// <summary>
        /// The only boolean registered with a default of true, so an untouched option reads true
        /// while every other flag reads false.
        /// </summary>
        [Lantedor.Windows.Data.Options.MachinePersistence("ManualAddUnitUseDefaultConnection")]
        public bool ManualAddUnitUseDefaultConnection {
            get { return (bool)base["ManualAddUnitUseDefaultConnection"]; }
            set { base["ManualAddUnitUseDefaultConnection"] = value; }
        }

        [Lantedor.Windows.Data.Options.MachinePersistence("ManualAddUnitUseHTTPS")]
        public bool ManualAddUnitUseHTTPS {
            get { return (bool)base["ManualAddUnitUseHTTPS"]; }
            set { base["ManualAddUnitUseHTTPS"] = value; }
        }

        /// <summary>
        /// The getter and setter use the key ManualAddUnitUseHostName, which is the name registered
        /// in RegisterDependencies.
        /// </summary>
        [Lantedor.Windows.Data.Options.MachinePersistence("ManualAddUnitUseHostname")]
        public bool ManualAddUnitUseHostName {
            get { return (bool)base["ManualAddUnitUseHostName"]; }
            set { base["ManualAddUnitUseHostName"] = value; }
        }

        [Lantedor.Windows.Data.Options.MachinePersistence("ManualAddUnitUsername")]
        public string ManualAddUnitUsername {
            get { return (string)base["ManualAddUnitUsername"]; }
            set { base["ManualAddUnitUsername"] = value; }
        }

        [Lantedor.Windows.Data.Options.MachinePersistence("ManualAddUnitIpRangeEnabled")]
        public bool ManualAddUnitIpRangeEnabled {
            get { return (bool)base["ManualAddUnitIpRangeEnabled"]; }
            set { base["ManualAddUnitIpRangeEnabled"] = value; }
        }

        [Lantedor.Windows.Data.Options.MachinePersistence("ManualAddUnitIPv6Enabled")]
        public bool ManualAddUnitIPv6Enabled {
            get { return (bool)base["ManualAddUnitIPv6Enabled"]; }
            set { base["ManualAddUnitIPv6Enabled"] = value; }
        }

        /// <summary>
        /// A static constructor runs once, before the first instance is created or any static
        /// member is used, so all keys are registered before any property is read or written.
        /// </summary>
        static VideoUnitEnrollmentOptionsExtension()
        {
            RegisterDependencies();
        }

        /// <summary>
        /// Left empty, so this extension contributes no option pages to the container and only
        /// stores values.
        /// </summary>
        protected override void AddPages(Lantedor.Workspace.Options.IDependencyPropertyContainer container)
        {
        }

        /// <summary>
        /// Gives the extension the internal name VideoUnitEnrollment and a priority of 5 for the
        /// base options framework.
        /// </summary>
        protected override void SetProperties()
        {
            InternalName = "VideoUnitEnrollment";
            Priority = 5;
        }

        /// <summary>
        /// Each call registers a key with its name, CLR type, owning type and default; the name
        /// must match the indexer key used by the property, and the default must be a value of the
        /// declared type, or null for reference types.
        /// </summary>
        private static void RegisterDependencies()
        {
            System.Type owner = typeof(VideoUnitEnrollmentOptionsExtension);
            Lantedor.Workspace.Options.OptionsExtension.RegisterDependency("ManualAddUnitManufacturer", typeof(string), owner, null);
            Lantedor.Workspace.Options.OptionsExtension.RegisterDependency("ManualAddUnitProduct", typeof(string), owner, null);
            Lantedor.Workspace.Options.OptionsExtension.RegisterDependency("ManualAddUnitAddress", typeof(string), owner, null);
            Lantedor.Workspace.Options.OptionsExtension.RegisterDependency("ManualAddUnitDiscoveryPort", typeof(int), owner, 0);
            // Example: with nothing stored, ManualAddUnitFromCommandPort reads 80,
            // ManualAddUnitToCommandPort reads 0 and ManualAddUnitPortRangeEnabled reads false.
            Lantedor.Workspace.Options.OptionsExtension.RegisterDependency("ManualAddUnitFromCommandPort", typeof(int), owner, 80);
            Lantedor.Workspace.Options.OptionsExtension.RegisterDependency("ManualAddUnitToCommandPort", typeof(int), owner, 0);
            Lantedor.Workspace.Options.OptionsExtension.RegisterDependency("ManualAddUnitPortRangeEnabled", typeof(bool), owner, false);
            Lantedor.Workspace.Options.OptionsExtension.RegisterDependency("ManualAddUnitSecureCommandPort", typeof(int), owner, 0);
            Lantedor.Workspace.Options.OptionsExtension.RegisterDependency("ManualAddUnitUsername", typeof(string), owner, null);
            Lantedor.Workspace.Options.OptionsExtension.RegisterDependency("ManualAddUnitPassword", typeof(string), owner, null);
            Lantedor.Workspace.Options.OptionsExtension.RegisterDependency("ManualAddUnitArchiver", typeof(string), owner, null);
            Lantedor.Workspace.Options.OptionsExtension.RegisterDependency("ManualAddUnitUseDefaultConnection", typeof(bool), owner, true);
            Lantedor.Workspace.Options.OptionsExtension.RegisterDependency("ManualAddUnitUseHTTPS", typeof(bool), owner, false);
            Lantedor.Workspace.Options.OptionsExtension.RegisterDependency("ManualAddUnitUnitName", typeof(string), owner, null);
            Lantedor.Workspace.Options.OptionsExtension.RegisterDependency("ManualAddUnitPath", typeof(string), owner, null);
            Lantedor.Workspace.Options.OptionsExtension.RegisterDependency("ManualAddUnitSchemeLessStreamUris", typeof(System.Collections.Generic.List<string>), owner, null);
            Lantedor.Workspace.Options.OptionsExtension.RegisterDependency("ManualAddUnitLicense", typeof(int), owner, 0);
            Lantedor.Workspace.Options.OptionsExtension.RegisterDependency("ManualAddUnitUseHostName", typeof(bool), owner, false);
            Lantedor.Workspace.Options.OptionsExtension.RegisterDependency("ManualAddUnitHostName", typeof(string), owner, null);
            Lantedor.Workspace.Options.OptionsExtension.RegisterDependency("ManualAddUnitIPv6Enabled", typeof(bool), owner, false);
            Lantedor.Workspace.Options.OptionsExtension.RegisterDependency("ManualAddUnitIpRangeEnabled", typeof(bool), owner, false);
        }
    }
}
