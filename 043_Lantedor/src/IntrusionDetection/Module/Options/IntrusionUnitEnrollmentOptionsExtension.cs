using System;
using Lantedor.Synergis.Windows.Data.Options;
using Lantedor.Windows.Controls.OptionPage.OptionPages;
using Lantedor.Windows.Data.Options;
using Lantedor.Workspace.Options;

namespace Lantedor.IntrusionDetection.Module.Options
{
    /// <summary>
    /// Options extension for the Intrusion unit manual enrollment.
    /// </summary>
    [OptionExtension("IntrusionUnitEnrollmentOptionsExtension.xml"), Serializable]
    public class IntrusionUnitEnrollmentOptionsExtension : OptionsExtensionBase
    {        
        #region Properties
        /// <summary>
        /// Gets or sets the manual add unit address.
        /// </summary>
        [MachinePersistence("ManualAddUnitAddress")]
        public string ManualAddUnitAddress
        {
            get
            {
                return (string)this["ManualAddUnitAddress"];
            }
            set
            {
                this["ManualAddUnitAddress"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the to address last digit.
        /// </summary>
        [MachinePersistence("ManualAddUnitToAddressLastDigit")]
        public int ManualAddUnitToAddressLastDigit
        {
            get
            {
                return (int)this["ManualAddUnitToAddressLastDigit"];
            }
            set
            {
                this["ManualAddUnitToAddressLastDigit"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the manual add unit server.
        /// </summary>
        [MachinePersistence("ManualAddUnitIntrusionManager")]
        public string ManualAddUnitIntrusionManager
        {
            get
            {
                return (string)this["ManualAddUnitIntrusionManager"];
            }
            set
            {
                this["ManualAddUnitIntrusionManager"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the manual add unit from command port.
        /// </summary>
        [MachinePersistence("ManualAddUnitFromCommandPort")]
        public int ManualAddUnitFromCommandPort
        {
            get
            {
                return (int)this["ManualAddUnitFromCommandPort"];
            }
            set
            {
                this["ManualAddUnitFromCommandPort"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the manual add unit manufacturer
        /// </summary>
        [MachinePersistence("ManualAddUnitManufacturer")]
        public string ManualAddUnitManufacturer
        {
            get
            {
                return (string)this["ManualAddUnitManufacturer"];
            }
            set
            {
                this["ManualAddUnitManufacturer"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the manual add unit ip range enabled boolean
        /// </summary>
        [MachinePersistence("ManualAddUnitIpRangeEnabled")]
        public bool ManualAddUnitIpRangeEnabled
        {
            get
            {
                return (bool)this["ManualAddUnitIpRangeEnabled"];
            }
            set
            {
                this["ManualAddUnitIpRangeEnabled"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the manual add unit port range enabled boolean
        /// </summary>
        [MachinePersistence("ManualAddUnitPortRangeEnabled")]
        public bool ManualAddUnitPortRangeEnabled
        {
            get
            {
                return (bool)this["ManualAddUnitPortRangeEnabled"];
            }
            set
            {
                this["ManualAddUnitPortRangeEnabled"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the manual add unit create unconnected boolean
        /// </summary>
        [MachinePersistence("ManualAddUnitCreateUnconnected")]
        public bool ManualAddUnitCreateUnconnected
        {
            get
            {
                return (bool)this["ManualAddUnitCreateUnconnected"];
            }
            set
            {
                this["ManualAddUnitCreateUnconnected"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the manual add unit product
        /// </summary>
        [MachinePersistence("ManualAddUnitProduct")]
        public string ManualAddUnitProduct
        {
            get
            {
                return (string)this["ManualAddUnitProduct"];
            }
            set
            {
                this["ManualAddUnitProduct"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the manual add unit to command port
        /// </summary>
        [MachinePersistence("ManualAddUnitToCommandPort")]
        public int ManualAddUnitToCommandPort
        {
            get
            {
                return (int)this["ManualAddUnitToCommandPort"];
            }
            set
            {
                this["ManualAddUnitToCommandPort"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the manual add unit extension settings
        /// </summary>
        [MachinePersistence("ManualAddUnitExtensionSettings")]
        public string ManualAddUnitExtensionSettings
        {
            get
            {
                return (string)this["ManualAddUnitExtensionSettings"];
            }
            set
            {
                this["ManualAddUnitExtensionSettings"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the manual add unit communication type
        /// </summary>
        [MachinePersistence("ManualAddUnitCommunicationType")]
        public string ManualAddUnitCommunicationType
        {
            get
            {
                return (string)this["ManualAddUnitCommunicationType"];
            }
            set
            {
                this["ManualAddUnitCommunicationType"] = value;
            }
        }

        /// <summary>
        /// Gets or sets the manual add unit serial port
        /// </summary>
        [MachinePersistence("ManualAddUnitSerialPort")]
        public string ManualAddUnitSerialPort
        {
            get
            {
                return (string)this["ManualAddUnitSerialPort"];
            }
            set
            {
                this["ManualAddUnitSerialPort"] = value;
            }
        }
        #endregion

        /// <summary>
        /// The dependencies must be registered before any instance reads them through the indexer.
        /// A static constructor guarantees this happens once per type.
        /// </summary>
        static IntrusionUnitEnrollmentOptionsExtension()
        {
            RegisterDependencies();
        }

        #region Methods

        /// <summary>
        /// Add pages to the container.
        /// </summary>
        /// <param name="container">Container in which to add pages.</param>
        protected override void AddPages(IDependencyPropertyContainer container)
        {
            // No pages for this extension.
        }

        /// <summary>
        /// Set Internal name and priority.
        /// </summary>
        protected override void SetProperties()
        {
            InternalName = "IntrusionUnitEnrollment";
            // Priority sets the order among option extensions. Only its relative value matters.
            Priority = 5;
        }

        /// <summary>
        /// Each name here must match both the indexer key and the MachinePersistence key of its
        /// property. A mismatch makes the getter's cast fail, or leaves the value unsaved.
        /// </summary>
        private static void RegisterDependencies()
        {
            // Machine settings
            OptionsExtension.RegisterDependency("ManualAddUnitManufacturer", typeof(string), typeof(IntrusionUnitEnrollmentOptionsExtension), null);
            OptionsExtension.RegisterDependency("ManualAddUnitProduct", typeof(string), typeof(IntrusionUnitEnrollmentOptionsExtension), null);
            OptionsExtension.RegisterDependency("ManualAddUnitAddress", typeof(string), typeof(IntrusionUnitEnrollmentOptionsExtension), null);
            // Value-type settings get non-null defaults. Without one, the unboxing casts in the
            // int and bool getters would throw on a machine with nothing saved.
            OptionsExtension.RegisterDependency("ManualAddUnitToAddressLastDigit", typeof(int), typeof(IntrusionUnitEnrollmentOptionsExtension), 0);
            // The starting command port defaults to 80, while the ending port defaults to 0. A
            // range is only meaningful when ManualAddUnitPortRangeEnabled is set.
            OptionsExtension.RegisterDependency("ManualAddUnitFromCommandPort", typeof(int), typeof(IntrusionUnitEnrollmentOptionsExtension), 80);
            OptionsExtension.RegisterDependency("ManualAddUnitToCommandPort", typeof(int), typeof(IntrusionUnitEnrollmentOptionsExtension), 0);
            OptionsExtension.RegisterDependency("ManualAddUnitPortRangeEnabled", typeof(bool), typeof(IntrusionUnitEnrollmentOptionsExtension), false);
            OptionsExtension.RegisterDependency("ManualAddUnitCreateUnconnected", typeof(bool), typeof(IntrusionUnitEnrollmentOptionsExtension), false);
            OptionsExtension.RegisterDependency("ManualAddUnitIpRangeEnabled", typeof(bool), typeof(IntrusionUnitEnrollmentOptionsExtension), false);
            OptionsExtension.RegisterDependency("ManualAddUnitIntrusionManager", typeof(string), typeof(IntrusionUnitEnrollmentOptionsExtension), null);
            OptionsExtension.RegisterDependency("ManualAddUnitExtensionSettings", typeof(string), typeof(IntrusionUnitEnrollmentOptionsExtension), null);
            OptionsExtension.RegisterDependency("ManualAddUnitCommunicationType", typeof(string), typeof(IntrusionUnitEnrollmentOptionsExtension), null);
            // String settings default to null. Callers must handle null before a value has been
            // saved on this machine.
            OptionsExtension.RegisterDependency("ManualAddUnitSerialPort", typeof(string), typeof(IntrusionUnitEnrollmentOptionsExtension), null);
        }

        #endregion
    }
}
