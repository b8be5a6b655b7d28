/*
 * Exposes the JVC driver to COM under a fixed class GUID, with IUnitDriver as its default
 * interface and IUnitDriverEvents as its event source. The constructor gives a new CJVCUnitDriver
 * to the base adapter and then initializes it with this adapter and the base class's dispatcher
 * queue.
 */
using System;
using System.Runtime.InteropServices;
using UnitDriverBase;
using UnitDriversInterfaces;

namespace JVCUnitDriver
{
    [ComVisible(true)]
    [Guid("2e203569-81f6-4b19-bd26-0bedf428615d")]
    [ComSourceInterfaces(typeof(IUnitDriverEvents))]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IUnitDriver))]
    [System.Reflection.Obfuscation]
    public class JVCUnitDriverComAdapter : UnitDriverComAdapter
    {
        public JVCUnitDriverComAdapter()
            : base(new CJVCUnitDriver())
        {
            m_driver.Init(this, m_dispatcherQueue);
        }
    }
}
