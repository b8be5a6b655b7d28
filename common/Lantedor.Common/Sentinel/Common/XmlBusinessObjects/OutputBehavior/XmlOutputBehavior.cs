// Written from its callers in 037 (the Access Manager reads an output behavior entity's XML).
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Lantedor.Sentinel.Common.XmlBusinessObjects.OutputBehavior
{
    /// <summary>
    /// An output behavior as the Directory stores it: what the output does (on, off, a pulse of
    /// PulseDuration, a periodic pattern of OnDuration/OffDuration for Duration).
    /// </summary>
    [Serializable]
    [XmlRoot("XmlOutputBehavior")]
    public class XmlOutputBehavior
    {
        private static readonly XmlSerializer s_serializer = new XmlSerializer(typeof(XmlOutputBehavior));

        public string Type { get; set; } = "Pulse";
        public int PulseDurationMs { get; set; }
        public int OnDurationMs { get; set; }
        public int OffDurationMs { get; set; }
        public int DurationMs { get; set; }

        /// <summary>The behavior of the XML; null when it is empty or not an output behavior.</summary>
        public static XmlOutputBehavior Deserialize(string xml)
        {
            if (string.IsNullOrWhiteSpace(xml)) return null;
            try
            {
                using (var reader = new StringReader(xml))
                {
                    return (XmlOutputBehavior)s_serializer.Deserialize(reader);
                }
            }
            catch (InvalidOperationException)
            {
                return null;
            }
            catch (XmlException)
            {
                return null;
            }
        }
    }
}
