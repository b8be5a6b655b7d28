/*
 * Exposes Samsung discovery to COM clients under a fixed class GUID, with the discovery events
 * interface as its event source and no generated class interface. The constructor passes a new
 * SamsungDiscovery to the base adapter. It then initializes that discovery with this adapter and
 * the base dispatcher queue.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using Cameras.Common;
using Microsoft.Ccr.Core;
using SunapiCommon;
using UnitDriverBase;
using UnitDriverCommon;

namespace SamsungUnitDriver
{
    [ComVisible(true)]
    [Guid("8af81e95-d2cd-4957-b514-b7fddaef6e7e")]
    [ComSourceInterfaces(typeof(UnitDriversInterfaces.IUnitDriverDiscoveryEvents))]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(UnitDriversInterfaces.IUnitDriverDiscovery))]
    [Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
    public class SamsungDiscoveryComAdapter : UnitDriverDiscoveryComAdapter
    {
        public SamsungDiscoveryComAdapter()
            : base(new SamsungDiscovery())
        {
            m_discovery.Init(this, m_dispatcherQueue);
        }
    }
}
