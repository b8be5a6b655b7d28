/*
 * Makes a Basler unit driver usable from COM by creating a CBaslerUnitDriver, passing it to the
 * base adapter, then initializing it with this adapter.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using UnitDriverBase;
using UnitDriversInterfaces;

namespace BaslerUnitDriver
{
    [Guid("B7417CE0-75A2-42F3-9715-91014D632DFC")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IUnitDriverEvents))]
    [ComDefaultInterface(typeof(IUnitDriver))]
    [ComVisible(true)]
    [Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
    public class BaslerUnitDriverComAdapter : UnitDriverComAdapter
    {
        public BaslerUnitDriverComAdapter()
            : base(new CBaslerUnitDriver())
        {
            // This runs after the base constructor has stored the driver in m_driver, so the
            // driver gets this adapter and m_dispatcherQueue.
            m_driver.Init(this, m_dispatcherQueue);
        }
    }
}
