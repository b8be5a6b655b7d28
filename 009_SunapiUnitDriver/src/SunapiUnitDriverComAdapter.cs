using System.Runtime.InteropServices;
using System.Reflection;
using UnitDriverBase;
using UnitDriversInterfaces;

namespace SunapiUnitDriver {

    /// <summary>
    /// COM-callable wrapper for SunapiUnitDriver.
    /// Hooks instantiation & initialization for the driver with the UnitDriverUtility.
    /// Redistributes events from driver through driver-supplied or utility-supplied 
    /// dispatcher.
    /// </summary>
    [Obfuscation(Exclude = true, StripAfterObfuscation = true, ApplyToMembers = true)]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IUnitDriver))]
    [ComSourceInterfaces(typeof(IUnitDriverEvents))]
    [Guid("554d16ff-d918-49fc-a6cf-a45003bc6a39")]
    public class SunapiUnitDriverComAdapter : UnitDriverComAdapter
    {
        /// <summary>
        /// COM creates this class through its parameterless constructor; the driver is built here
        /// and then initialized with this adapter and the base's dispatcher queue.
        /// </summary>
        public SunapiUnitDriverComAdapter() :
            base(new SunapiUnitDriver(null))
        {
            m_driver.Init(this, m_dispatcherQueue);
        }
    }

}
