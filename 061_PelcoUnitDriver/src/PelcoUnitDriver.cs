/*
 * Driver class that reports a constant name, creates a PelcoUnit for each connection, and returns
 * the disambiguator 160, the same value as PelcoDiscovery.
 */
namespace PelcoUnitDriver
{
    using ONVIFUnitDriver;

    using UnitDriverBase;

    using UnitDriverCommon;

    public class PelcoUnitDriver : OnvifUnitDriver
    {
        public const string UnitDriverName = "Pelco";

        public override string DriverName
        {
            get
            {
                return UnitDriverName;
            }
        }

        protected override AbstractUnit CreateUnit(ConnectParams connectParams, object optionnal)
        {
            // Before each unit is built, the event manager is set up with the archiver's IPv4
            // address; the new unit then receives m_comAdapter as its driver callbacks.
            InitializeEventManager(connectParams.ArchiverIPv4);
            return new PelcoUnit(connectParams, m_comAdapter, m_dispatcherQueue);
        }

        protected override uint GetDriverGuidDisambiguator()
        {
            return 160u;
        }
    }
}
