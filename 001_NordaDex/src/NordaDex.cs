using System.IO;
using ONVIFUnitDriver;
using UnitDriverBase;
using UnitDriverCommon;

namespace NordaDex
{
    /// <summary>
    /// The ONVIF driver for Normetor units: the generic driver's connect and events, with the
    /// vendor's unit (JPEG 2000 streams and the vendor media extensions).
    /// </summary>
    public class NordaDex : OnvifUnitDriver
    {
        public const string UnitDriverName = "Normetor";

        /// <summary>
        /// The units are built from the vendor's model families (its JPEG 2000 stream), not the
        /// generic ONVIF ones.
        /// </summary>
        public NordaDex()
        {
            m_UnitCapabilitiesConfiguration.Clear();
            LoadUnitsConfiguration(Path.Combine(GetSpecificDriverAssemblyPath(), "NormetorUnitConfiguration.xml"));
        }

        public override string DriverName => UnitDriverName;

        protected override AbstractUnit CreateUnit(ConnectParams connectParams, object optionnal)
        {
            InitializeEventManager(connectParams.ArchiverIPv4);
            return new NormetorUnit(connectParams, m_comAdapter, m_dispatcherQueue);
        }

        /// <summary>
        /// Must equal the value NormetorDiscovery gives.
        /// </summary>
        protected override uint GetDriverGuidDisambiguator()
        {
            return (uint)DriverGuidDisambiguator.Normetor;
        }
    }
}
