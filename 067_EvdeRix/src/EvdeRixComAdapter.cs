/*
 * COM-visible adapter that exposes the EvdeRix driver through IUnitDriver and raises
 * IUnitDriverEvents. Its constructor hands a new EvdeRix to the base adapter and then initializes
 * m_driver with this adapter and the dispatcher queue.
 */
using System.Reflection;
using UnitDriverBase;

namespace EvdeRix
{
    [Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("defc539a-ce80-46c2-a402-b07040b1f9c0")]
    [System.Runtime.InteropServices.ComSourceInterfaces(typeof(UnitDriversInterfaces.IUnitDriverEvents))]
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    [System.Runtime.InteropServices.ComDefaultInterface(typeof(UnitDriversInterfaces.IUnitDriver))]
    public class EvdeRixComAdapter : UnitDriverComAdapter
    {
        public EvdeRixComAdapter() : base(new EvdeRix())
        {
            m_driver.Init(this, m_dispatcherQueue);
        }
    }
}
