using System.Reflection;
using System.Runtime.InteropServices;
using UnitDriverBase;

namespace NordaDex
{
#if UNIT_DRIVER_AS_COM

    [ComVisible(true)]
    [Guid("8355d661-2ea3-4575-993f-b56d7b303dce")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(UnitDriversInterfaces.IUnitDriverDiscoveryEvents))]
    [ComDefaultInterface(typeof(UnitDriversInterfaces.IUnitDriverDiscovery))]
    [ObfuscationAttribute(StripAfterObfuscation = true, Exclude = true, ApplyToMembers = true)]  
    public class NormetorDiscoveryComAdapter : UnitDriverDiscoveryComAdapter
    {
        public NormetorDiscoveryComAdapter()
          : base(new NormetorDiscovery())
        {
            m_discovery.Init(this, m_dispatcherQueue);
        }
    }
#endif
}
