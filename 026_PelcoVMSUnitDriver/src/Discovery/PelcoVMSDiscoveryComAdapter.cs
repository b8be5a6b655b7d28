/*
 * COM-visible entry point that hosts PelcoVMSDiscovery. The new discovery instance is handed to
 * the base adapter, and the constructor then gives that discovery this adapter and its dispatcher
 * queue.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using UnitDriverBase;
using UnitDriverCommon;

using Microsoft.Ccr.Core;


namespace PelcoVMSUnitDriver.Discovery
{
    [Guid("900bf6b3-ecb0-4da9-b9cb-4d828d418221")]
    [ComSourceInterfaces(typeof(UnitDriversInterfaces.IUnitDriverDiscoveryEvents))]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(UnitDriversInterfaces.IUnitDriverDiscovery))]
    [ComVisible(true), Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
    public class PelcoVMSDiscoveryComAdapter : UnitDriverDiscoveryComAdapter
    {
        public PelcoVMSDiscoveryComAdapter() :
            base(new PelcoVMSDiscovery())
        {
            // Runs after the base constructor has finished, passing this adapter and its
            // dispatcher queue to the discovery object.
            m_discovery.Init(this, m_dispatcherQueue);
        }
    }
}
