// Written from its caller (GeographicMapCanvas): a map provider as the system configuration keeps it.

namespace Lantedor.Synergis.Common.XmlBusinessObjects.ExternalSystem
{
    public class XmlMapProviderConfiguration
    {
    }
}
