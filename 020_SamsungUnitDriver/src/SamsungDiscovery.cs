/*
 * Specializes the shared hybrid discovery for Samsung units and adds no behavior of its own. The
 * constructor fills the manufacturer name and default product type fields that the base class
 * holds. Two overrides hand the base a fixed disambiguator value and the configuration file name
 * it asks for.
 */
using ONVIFUnitDriver.Discovery;
using System.Xml.Serialization;

namespace SamsungUnitDriver
{
    public class SamsungDiscovery : HybridDiscovery
    {
        #region Consts
        #endregion

        #region Ctor
        public SamsungDiscovery()
        {
            m_manufacturerName = "Samsung";
            m_defaultProductType = "Other";
        }
        #endregion

        #region Public Methods
        #endregion

        #region Protected/Internal Methods
        protected override uint GetDriverGuidDisambiguator()
        {
            return 0x46;
        }

        protected override string DiscoveryConfigurationFile
        {
            get
            {
                return @"\SamsungDiscoveryConfiguration.xml";
            }
        }
        #endregion

        #region Event Handlers
        #endregion

        #region Private Methods
        #endregion
    }
}
