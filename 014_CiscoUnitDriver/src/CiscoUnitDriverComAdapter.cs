/*
 * Exposes the Cisco driver to COM: the adapter wraps a new CCiscoUnitDriver and calls its Init
 * with this adapter and the dispatcher queue.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using UnitDriverBase;
using UnitDriversInterfaces;

namespace CiscoUnitDriver
{
    /// <summary>
    /// A fixed COM class ID; with no class interface, COM clients see only IUnitDriver and the
    /// IUnitDriverEvents event source.
    /// </summary>
    [Guid("33265BED-E181-40ca-BEAF-1B032B3022F9")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IUnitDriver))]
    [ComSourceInterfaces(typeof(IUnitDriverEvents))]
    [ComVisible(true)]
    [Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
    public class CiscoUnitDriverComAdapter : UnitDriverComAdapter
    {
        public CiscoUnitDriverComAdapter()
            : base(new CCiscoUnitDriver())
        {
            m_driver.Init(this, m_dispatcherQueue);
        }
    }

}
