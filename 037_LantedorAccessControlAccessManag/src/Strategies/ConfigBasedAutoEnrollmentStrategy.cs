using System.Collections.Generic;
using Lantedor.AccessControl.AccessManager.Config;
using Lantedor.AccessControl.UnitManagement.UnitConnection.Scheduler;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;

namespace Lantedor.AccessControl.AccessManager.Strategies
{
    /// <summary>
    /// A simple auto enrollment strategy which reads what device to auto enroll based on a configuration
    /// </summary>
    public class ConfigBasedAutoEnrollmentStrategy : IAutoEnrollmentStrategy
    {
        /// <summary>
        /// Holds extension type codes compared against the descriptor's ExtensionType; duplicates
        /// collapse in the set.
        /// </summary>
        private readonly HashSet<byte> m_autoEnrolledTypes = new HashSet<byte>();

        /// <summary>
        /// Constructor auto enrollType
        /// <see cref="ConfigBasedAutoEnrollmentStrategy"/>
        /// </summary>
        public ConfigBasedAutoEnrollmentStrategy(AccessControlGeneralConfig config)
        {
            // Default.
            m_autoEnrolledTypes.Add(1);
            // These two types are always enrolled, whatever the configuration says.
            m_autoEnrolledTypes.Add(9);

            // Configurable
            if (config.AutoEnrollSMC)
            {
                m_autoEnrolledTypes.Add(8);
            }

            if (config.AutoEnrollHID)
            {
                m_autoEnrolledTypes.Add(3);
            }
        }

        /// <summary>
        /// Should this device be auto enrolled?
        /// </summary>
        /// <param name="descriptor">The descriptor</param>
        /// <returns>True if auto enrolled</returns>
        public bool DoAutoEnroll(IDeviceExtensionDescriptor descriptor)
        {
            // An extension type absent from the set is never auto-enrolled.
            return m_autoEnrolledTypes.Contains(descriptor.ExtensionType);
        }
    }
}
