using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Runtime.InteropServices;
using UnitDriverBase;
using UnitDriverCommon;
using UnitDriversInterfaces;

namespace StretchUnitDriver
{
    /// <summary>
    /// The fixed class GUID is the COM CLSID clients use to create this adapter, so changing it
    /// breaks existing registrations.
    /// </summary>
    [ComVisible(true)]
    [Guid("83596dd4-eb07-427d-a0b1-0f4fd7c88273")]
    [ComSourceInterfaces(typeof(IUnitDriverEvents))]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IUnitDriver))]
    [Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
    public class StretchUnitDriverComAdapter : UnitDriverComAdapter
    {
        /// <summary>
        /// Create an instance of an UnitDriverComAdapter. This method can be used by unmanaged code and COM.
        /// </summary>
        public StretchUnitDriverComAdapter() : base(new StretchUnitDriver())
        {
            // Runs after the base constructor, so the driver passed to base is already stored in
            // m_driver and the dispatcher queue exists before Init receives this adapter and the
            // queue.
            m_driver.Init(this, m_dispatcherQueue);
        }
    }

}
