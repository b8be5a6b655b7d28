/*
 * Exposes the driver through COM. The constructor creates a CSeldeTix for the base adapter, then
 * initialises it with this adapter and the adapter's dispatcher queue.
 */
using System.Reflection;
using System.Runtime.InteropServices;
using UnitDriverBase;
using UnitDriversInterfaces;

namespace SeldeTix
{
    [ComVisible(true)]
    [Guid("62921F2E-19F5-48b0-B780-0ACFEA448A08")]
    [ComSourceInterfaces(typeof(IUnitDriverEvents))]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IUnitDriver))]
    [Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true)]
    public class SeldeTixComAdapter : UnitDriverComAdapter
    {
        public SeldeTixComAdapter()
            : base(new CSeldeTix())
        {
            m_driver.Init(this, m_dispatcherQueue);
        }
    }
}
