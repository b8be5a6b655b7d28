namespace DalraVan
{
    using System.Reflection;
    using System.Runtime.InteropServices;

    using UnitDriverBase;

    using UnitDriversInterfaces;

    /// <summary>
    /// The com class that return object of the driver
    /// </summary>
    [Obfuscation(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = true)]
    [Guid("5bede207-67ed-48c3-b211-607f1de45be6")]
    [ComVisible(true), ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IUnitDriver))]
    [ComSourceInterfaces(typeof(IUnitDriverEvents))]
    public class DalraVanComAdapter : UnitDriverComAdapter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DalraVanComAdapter"/> class.
        /// This class is the COM adapter that return a object of type General Driver
        /// </summary>
        public DalraVanComAdapter() : base(new DalraVan())
        {
            // Runs after the base constructor has stored the driver and set up the dispatcher
            // queue, so m_driver and m_dispatcherQueue are ready here; the driver receives this
            // adapter for its callbacks and events together with that queue.
            this.m_driver.Init(this, this.m_dispatcherQueue);
        }
    }
}
