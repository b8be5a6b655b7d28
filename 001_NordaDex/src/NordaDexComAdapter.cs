/*
 * Exposes a NordaDex driver to COM: the constructor passes a new driver to the base adapter, then
 * initializes it with this adapter and the dispatcher queue.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using UnitDriverBase;
using UnitDriversInterfaces;

namespace NordaDex
{
    /// <summary>
    /// COM clients get no class interface; they bind through IUnitDriver and receive events from
    /// IUnitDriverEvents.
    /// </summary>
    [ComVisible(true)]
    [ObfuscationAttribute(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true)]
    [Guid("935df24e-c87a-4a6b-ab71-4505f06e367b")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IUnitDriverEvents))]
    [ComDefaultInterface(typeof(IUnitDriver))]

    public class NordaDexComAdapter : UnitDriverComAdapter
    {
        #region Construction

        public NordaDexComAdapter() : base(new NordaDex())
        {
            // The base constructor has already run, so m_driver and m_dispatcherQueue hold
            // whatever it set.
            m_driver.Init(this, m_dispatcherQueue);
        }

        #endregion
    }
}
