using System.Runtime.InteropServices;
using System.Reflection;

namespace JalroTo
{
    /// <summary>
    /// The COM class GUID is also returned by CJalroToInfo.GetDriverGuid, so
    /// changing it changes the driver's identity.
    /// </summary>
    [ComVisible(true), Guid("c3b4c14b-b5e8-45b9-a4c5-c93fcecf6fd9"),
        ComSourceInterfaces(typeof (UnitDriversInterfaces.IUnitDriverEvents)),
        ClassInterface(ClassInterfaceType.None),
        ComDefaultInterface(typeof (UnitDriversInterfaces.IUnitDriver)),
        Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
    public class JalroToComAdapter : UnitDriverBase.UnitDriverComAdapter
    {
        public JalroToComAdapter()
            : base(new CJalroTo())
        {
            // Init needs the base-created dispatcher queue, so it can only run after the base
            // constructor.
            m_driver.Init(this, m_dispatcherQueue);
        }
    }
}
