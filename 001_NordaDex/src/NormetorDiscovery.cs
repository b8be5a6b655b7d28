/*
 * Describes Normetor units for discovery on the hybrid base, giving the manufacturer name, the
 * default product type and a fixed disambiguator value.
 */
using Cameras.Common;
using ONVIFUnitDriver.Discovery;
using UnitDriverBase;
using UnitDriversInterfaces;

namespace NordaDex
{
    class NormetorDiscovery : HybridDiscovery
    {
        public NormetorDiscovery()
          : base()
        {
            m_manufacturerName = "Normetor";
            m_defaultProductType = "Normetor";
        }

        protected override uint GetDriverGuidDisambiguator()
        {
            return 76;
        }
    }
}
