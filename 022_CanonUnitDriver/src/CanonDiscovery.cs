/*
 * Exposes the unit's discovery to COM. The adapter hands a new CanonDiscovery to its base, then
 * initialises it with itself and the inherited dispatcher queue. CanonDiscovery only fills in the
 * manufacturer name, the default product type and a fixed disambiguator on the shared hybrid
 * discovery.
 */
using ONVIFUnitDriver.Discovery;
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using UnitDriverBase;
using UnitDriversInterfaces;

namespace CanonUnitDriver
{
    [ComVisible(true)]
    [Guid("594eb6dc-128f-4935-b934-25ee881d549a")]
    [ComSourceInterfaces(typeof(IUnitDriverDiscoveryEvents))]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IUnitDriverDiscovery))]
    [Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
    public class CanonDiscoveryComAdapter : UnitDriverDiscoveryComAdapter
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public CanonDiscoveryComAdapter()
            : base(new CanonDiscovery())
        {
            // Init has to run in the constructor body, after the base constructor has stored the
            // discovery object and made the queue it uses.
            m_discovery.Init(this, m_dispatcherQueue);
        }
    }

    public class CanonDiscovery : HybridDiscovery
    {
        public CanonDiscovery()
        {
            m_manufacturerName = "Canon";
            m_defaultProductType = "Other";
        }

        protected override uint GetDriverGuidDisambiguator()
        {
            return 77;
        }
    }

} // namespace CanonUnitDriver
