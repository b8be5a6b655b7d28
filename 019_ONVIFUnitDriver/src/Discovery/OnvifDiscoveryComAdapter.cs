/*
 * Exposes ONVIF discovery to COM clients by wrapping an OnvifDiscovery in the shared discovery
 * adapter base.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using UnitDriverCommon;
using UnitDriversInterfaces;

namespace ONVIFUnitDriver.Discovery
{
    /// <summary>
    /// The fixed Guid is the COM class identity. ClassInterfaceType.None leaves
    /// IUnitDriverDiscovery as the default interface, and events are raised through
    /// IUnitDriverDiscoveryEvents.
    /// </summary>
    [ComVisible(true)]
    [Guid("15d83681-7985-420c-96ac-a73c4b41620d")]
    [ComSourceInterfaces(typeof(IUnitDriverDiscoveryEvents))]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IUnitDriverDiscovery))]
    [Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true)]
    public class OnvifDiscoveryComAdapter : UnitDriverDiscoveryComAdapter
    {
        public OnvifDiscoveryComAdapter()
            :
                base(new OnvifDiscovery())
        {
            //setting reference to driver's adapter to receive callbacks
            m_discovery.Init(this, m_dispatcherQueue);
        }
    }
}
