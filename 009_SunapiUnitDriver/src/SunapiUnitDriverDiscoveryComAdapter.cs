/*
 * COM-visible entry point for Sunapi discovery. It wraps a new SunapiUnitDriverDiscovery and
 * initialises it with this adapter as the callback target and the adapter's dispatcher queue, and
 * it exposes discovery events to COM clients through IUnitDriverDiscoveryEvents.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using UnitDriverBase;
using UnitDriversInterfaces;

namespace SunapiUnitDriver
{
    [ComSourceInterfaces(typeof(IUnitDriverDiscoveryEvents))]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IUnitDriverDiscovery))]
    [ComVisible(true)]
    [Guid("d9a4aed9-2d6a-4e17-8cc9-9a0047480215")]
    [Obfuscation(Exclude=true, ApplyToMembers=true, StripAfterObfuscation=true)]
    public class SunapiUnitDriverDiscoveryComAdapter : UnitDriverDiscoveryComAdapter
    {
        public SunapiUnitDriverDiscoveryComAdapter() : base(new SunapiUnitDriverDiscovery())
        {
            m_discovery.Init(this, m_dispatcherQueue);
        }
    }
}
