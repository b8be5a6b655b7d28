/*
 * Exposes the driver to COM: the adapter wraps a new LanleZa instance and immediately initializes
 * it with itself and its dispatcher queue.
 */
using System;
using System.Runtime.InteropServices;
using UnitDriverBase;
using UnitDriversInterfaces;

namespace LanleZa
{
    [ComVisible(true),
     System.Reflection.Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true),
     Guid("94F168a1-e8ca-4a25-ae37-11067fec55e9")]
    [ComSourceInterfaces(typeof(IUnitDriverEvents))]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IUnitDriver))]
    public class LanleZaComAdapter : UnitDriverComAdapter
    {
        public LanleZaComAdapter()
            : base(new LanleZa())
        {
            m_driver.Init(this, m_dispatcherQueue);
        }
    }
}
