/*
 * Exposes PelcoDiscovery to COM under a fixed GUID, with IUnitDriverDiscovery as its default
 * interface and IUnitDriverDiscoveryEvents as its event source;
 * PelcoUnitDriverInfo.GetDriverDiscoveryGuid reports this same GUID.
 */
namespace PelcoUnitDriver
{
    using System;
    using System.Runtime.InteropServices;

    using UnitDriverBase;
    using UnitDriversInterfaces;
    using System.Reflection;

    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IUnitDriverDiscovery))]
    [ComSourceInterfaces(typeof(IUnitDriverDiscoveryEvents))]
    [Guid("1EE9DB40-A946-433B-909D-4BBC8D1B240B")]
    [Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
    public class PelcoDiscoveryComAdapter : UnitDriverDiscoveryComAdapter
    {
        public PelcoDiscoveryComAdapter()
            : base(new PelcoDiscovery())
        {
            // Init gets this adapter and the adapter's dispatcher queue, and runs only after the
            // base constructor has finished.
            m_discovery.Init(this, m_dispatcherQueue);
        }
    }
}
