/*
 * Sets the base hybrid discovery's manufacturer name and default product type "All", and returns
 * the disambiguator 160, the same value PelcoUnitDriver returns.
 */
namespace PelcoUnitDriver
{
    using ONVIFUnitDriver.Discovery;

    public class PelcoDiscovery : HybridDiscovery
    {
        public PelcoDiscovery()
        {
            m_manufacturerName = "Pelco";
            m_defaultProductType = "All";
        }

        protected override uint GetDriverGuidDisambiguator()
        {
            return 160u;
        }
    }
}
