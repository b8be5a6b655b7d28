/*
 * Exposes the Dallabex discovery to COM. The base class receives a new discovery object, and the
 * discovery is then bound to this adapter and its dispatcher queue.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Ccr.Core;
using ONVIFCommunicationLayer;
using ONVIFCommunicationLayer.Device;
using ONVIFCommunicationLayer.Media;
using OnvifServicesLatest;
using UnitDriverBase;
using UnitDriversInterfaces;
using Exception = System.Exception;

namespace EvdeRix.Discovery
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("6da4a89b-cc99-4bc1-bc8f-ca4a8a2bfb45")]
    [ComSourceInterfaces(typeof(IUnitDriverDiscoveryEvents))]
    [ComDefaultInterface(typeof(IUnitDriverDiscovery))]
    [Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true)]
    public class EvdeRixDiscoveryComAdapter : UnitDriverDiscoveryComAdapter
    {
        public EvdeRixDiscoveryComAdapter()
            : base(new EvdeRixDiscovery())
        {
            // This runs only after the base constructor has finished, so the adapter and its
            // dispatcher queue already exist when the discovery is given them.
            m_discovery.Init(this, m_dispatcherQueue);
        }
    }
}
