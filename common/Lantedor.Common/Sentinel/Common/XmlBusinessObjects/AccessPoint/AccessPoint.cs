// Written from its callers in 039 (the add door wizard gives its new access points the XML of a default access point):
// an access point's own settings, as the XML its entity keeps. The wizard sets none, and nothing in the checkout reads
// one, so a default access point holds no settings.
using System.IO;
using System.Xml.Serialization;

namespace Lantedor.Sentinel.Common.XmlBusinessObjects.AccessPoint
{
    public class AccessPoint
    {
        /// <summary>The access point as XML.</summary>
        public string Serialize()
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(AccessPoint)).Serialize(writer, this);
                return writer.ToString();
            }
        }
    }
}
