using System;
using System.Reflection;
using System.Runtime.InteropServices;
using UnitDriverBase;
using UnitDriversInterfaces;

namespace BCamUnitDriver
{
    /// <summary>
    /// The COM class the host creates for the B-Cam driver; BCamUnitDriverInfo reports its GUID.
    /// </summary>
    [Guid("5b0e3c1a-8f3d-4c57-9a0e-3d1c2b7f0311")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IUnitDriver))]
    [ComSourceInterfaces(typeof(IUnitDriverEvents))]
    [ComVisible(true)]
    [Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
    public class BCamUnitDriverComAdapter : UnitDriverComAdapter
    {
        public BCamUnitDriverComAdapter()
            : base(new BCamUnitDriver())
        {
            m_driver.Init(this, m_dispatcherQueue);
        }
    }
}
