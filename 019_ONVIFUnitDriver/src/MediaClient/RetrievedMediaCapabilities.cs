using System.Collections.Generic;
using System.Xml;
using UnitDriverCommon;

namespace ONVIFUnitDriver.MediaClient
{
    /// <summary>
    /// What a media service's GetServiceCapabilities reports, as capability flags of the unit (only
    /// the flags the service names).
    /// </summary>
    public class RetrievedMediaCapabilities : Dictionary<ParameterType, bool>
    {
        /// <summary>Reads the OSD and privacy mask (Mask) attributes of the service's Capabilities element.</summary>
        internal void Read(XmlElement capabilities)
        {
            if (capabilities == null)
                return;
            Read(ParameterType.OSD_SUPPORTED, capabilities.GetAttribute("OSD"));
            Read(ParameterType.PRIVACY_MASK_SUPPORTED, capabilities.GetAttribute("Mask"));
        }

        private void Read(ParameterType parameter, string value)
        {
            if (!string.IsNullOrEmpty(value))
                this[parameter] = XmlConvert.ToBoolean(value);
        }
    }
}
