using System.Collections.Generic;
using UnitDriverCommon;

namespace ONVIFUnitDriver.CapabilitiesHelpers
{
    /// <summary>
    /// Aggregated result of capability retrieval; all collections are created empty so callers need
    /// no null checks.
    /// </summary>
    public class RetrievedCapabilities
    {
        public RetrievedCapabilities()
        {
            XAddresses = new Dictionary<string, string>();
            NumberOfInstances = new Dictionary<EntityType, int>();
            InternalCapabilities = new ParamValuePairContainer();
            Capabilities = new ParamValuePairContainer();
            SupportedMediaServices = new Dictionary<string, object>();
        }
        /// <summary>
        /// Xml addresses registered by existing onvif profiles (key: namespace, value: x address)
        /// </summary>
        public Dictionary<string, string> XAddresses { get; internal set; }

        /// <summary>
        /// Number of instances per entity type
        /// </summary>
        public Dictionary<EntityType, int> NumberOfInstances { get; private set; }

        /// <summary>
        /// Null until a device reports a non-empty auxiliary command list.
        /// </summary>
        public string[] AuxiliaryCommands { get; internal set; }

        /// <summary>
        /// Container for internal parameters
        /// </summary>
        public ParamValuePairContainer InternalCapabilities { get; private set; }

        /// <summary>
        /// Container for user-accessible capabilities
        /// </summary>
        public ParamValuePairContainer Capabilities { get; private set; }

        /// <summary>
        /// Keyed by service namespace; the value is the deserialized capabilities object, whose
        /// type differs per namespace.
        /// </summary>
        public Dictionary<string, object> SupportedMediaServices { get; private set; }
    }
}
