/*
 * Publishes the ONVIF unit driver as a COM class whose default interface is IUnitDriver and whose
 * events follow IUnitDriverEvents.
 */
using System.Reflection;
using System.Runtime.InteropServices;
using UnitDriverBase;
using UnitDriversInterfaces;

namespace ONVIFUnitDriver
{
    [Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true)]
    [ComVisible(true)]
    [Guid("24ae1e2c-e1fa-445f-8e8e-0c365f69e1af")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IUnitDriver))]
    [ComSourceInterfaces(typeof(IUnitDriverEvents))]
    public class OnvifUnitDriverComAdapter : UnitDriverComAdapter
    {
        public OnvifUnitDriverComAdapter()
            : base(new OnvifUnitDriver())
        {
            // Runs after the base constructor, handing the driver this adapter and the base's
            // dispatcher queue.
            m_driver.Init(this, m_dispatcherQueue);
        }
    }
}
