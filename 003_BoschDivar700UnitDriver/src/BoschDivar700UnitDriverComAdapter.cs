/*
 * Exposes the Bosch Divar 700 driver to COM under a fixed class GUID. The constructor hands a new
 * CBoschDivar700UnitDriver to the base adapter. Its body then initialises that driver with this
 * adapter and the base dispatcher queue, after the base constructor has finished.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

using UnitDriversInterfaces;
using UnitDriverBase;

namespace BoschDivar700UnitDriver
{
    [
        ComVisible(true),
        Guid("290ea1cc-834b-42af-aa7c-7c0139f19dce"),
        ClassInterface(ClassInterfaceType.None),
        ComDefaultInterface(typeof(IUnitDriver)),
        ComSourceInterfaces(typeof(IUnitDriverEvents)),
        Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)
    ]
    public class BoschDivar700UnitDriverComAdapter : UnitDriverComAdapter
    {
        public BoschDivar700UnitDriverComAdapter()
            : base(new CBoschDivar700UnitDriver())
        {
            m_driver.Init(this, m_dispatcherQueue);
        }
    }
}
