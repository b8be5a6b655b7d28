/*
 * Registers a Canon ONVIF unit driver whose units are CanonUnit instances.
 */
using UnitDriverBase;
using UnitDriverCommon;
using MessageNamespace = UnitDriverCommon;
using ONVIFUnitDriver;

namespace CanonUnitDriver
{
    public class CanonUnitDriver: OnvifUnitDriver
    {
        public const string UnitDriverName = "Canon";

        public override string DriverName => UnitDriverName;

	    protected override AbstractUnit CreateUnit(ConnectParams connectParams, object optionnal)
	    {
		    // The event manager is prepared for the archiver's IPv4 address before each unit is
		    // created.
		    InitializeEventManager(connectParams.ArchiverIPv4);
			return new CanonUnit(connectParams, m_comAdapter, m_dispatcherQueue);
	    }

	    protected override uint GetDriverGuidDisambiguator()
		{
			return 77;
		}
    }
}
