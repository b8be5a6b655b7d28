/*
 * Wraps a new COnSSIUnitDriver in the UnitDriverComAdapter base so COM clients can use it, then
 * initializes the driver with this adapter.
 */
using System;
using System.Runtime.InteropServices;
using UnitDriversInterfaces;
using UnitDriverBase;

namespace OnSSIUnitDriver
{
    /// <summary>
    /// No class interface is generated, so COM clients see IUnitDriver as the default interface and
    /// receive events through IUnitDriverEvents.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IUnitDriver))]
    [System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
    [ComSourceInterfaces(typeof(IUnitDriverEvents))]
    [Guid("f5d16952-fd68-4935-be50-c06e977e0e0c")]
    public class OnSSIUnitDriverComAdapter : UnitDriverComAdapter
    {
        /// <summary>
        /// Construct an OnSSIUnitDriver adapter for COM.
        /// </summary>
        public OnSSIUnitDriverComAdapter() :
                base((IUnitDriverImpl)new COnSSIUnitDriver())
        {
            // This runs after the base constructor, so the driver gets this adapter and the
            // inherited dispatcher queue.
            m_driver.Init( this, m_dispatcherQueue );
        }
    }

}
