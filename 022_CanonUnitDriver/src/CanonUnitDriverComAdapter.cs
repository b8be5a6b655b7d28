/*
 * A COM-visible adapter that wraps a new CanonUnitDriver, exposes it through IUnitDriver and
 * raises IUnitDriverEvents.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using UnitDriverBase;
using UnitDriverCommon;
using UnitDriversInterfaces;

namespace CanonUnitDriver
{
    [ComVisible(true)]
    [System.Runtime.InteropServices.Guid("865b84a6-763a-4746-93dd-b16dab3a749b")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IUnitDriverEvents))]
    [ComDefaultInterface(typeof(IUnitDriver))]
    [Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
    public class CanonUnitDriverComAdapter : UnitDriverComAdapter
    {
        public CanonUnitDriverComAdapter()
            : base(new CanonUnitDriver())
        {
            // Passing this adapter and its dispatcher queue to the driver makes it ready for use
            // as soon as construction finishes.
            m_driver.Init(this, m_dispatcherQueue);
        }
    }
}
