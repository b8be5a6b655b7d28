/*
 * Exposes DahuaUnitDriver to COM: the base class keeps the new driver, then the driver is
 * initialised with this adapter and the base class's dispatcher queue.
 */
namespace DahuaUnitDriver
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Reflection;
    using System.Runtime.InteropServices;

    using UnitDriverBase;
    using UnitDriversInterfaces;

    /// <summary>
    /// Com callable wrapper around DahuaUnitDriver.
    /// </summary>
    [ComVisible(true)]
    [Guid("ee48b8e7-09d8-4943-9c4e-064d3352f2f0")]
    [ComSourceInterfaces(typeof(IUnitDriverEvents))]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IUnitDriver))]
    [Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
    [SuppressMessage("Microsoft.Reliability", "CA2002:DoNotLockOnObjectsWithWeakIdentity"), SuppressMessage("Microsoft.Design", "CA1009:DeclareEventHandlersCorrectly")]
    public class DahuaUnitDriverComAdapter : UnitDriverComAdapter
    {
        public DahuaUnitDriverComAdapter() : base(new DahuaUnitDriver())
        {
            // The base constructor has run by this point, so m_driver and m_dispatcherQueue are
            // already set.
            m_driver.Init(this, m_dispatcherQueue);
        }
    }
}
