/*
 * Exposes PelcoUnitDriver to COM under a fixed GUID, with IUnitDriver as its default interface and
 * IUnitDriverEvents as its event source; PelcoUnitDriverInfo.GetDriverGuid reports this same GUID.
 */
namespace PelcoUnitDriver
{
    using System;
    using System.Reflection;
    using System.Runtime.InteropServices;

    using UnitDriverBase;
    using UnitDriversInterfaces;

    /// <summary>
    /// This interface may be used to control the unit driver
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IUnitDriver))]
    [ComSourceInterfaces(typeof(IUnitDriverEvents))]
    [Guid("9F917CEC-74DF-4D1B-9A19-ADFE1B50276B")]
    [Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
    public class PelcoUnitDriverComAdapter : UnitDriverComAdapter
    {
        public PelcoUnitDriverComAdapter()
            : base(new PelcoUnitDriver())
        {
            // Init gets this adapter and the adapter's dispatcher queue, after the base
            // constructor has run.
            m_driver.Init(this, m_dispatcherQueue);
        }
    }
}
