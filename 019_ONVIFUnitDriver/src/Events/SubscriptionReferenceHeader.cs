using System.ServiceModel.Channels;
using System.Xml;

namespace ONVIFUnitDriver.Events
{
    /// <summary>
    /// One reference parameter of a subscription reference, echoed back as a SOAP header on the
    /// calls made to that subscription (WS-Addressing).
    /// </summary>
    public class SubscriptionReferenceHeader : MessageHeader
    {
        private readonly XmlElement m_element;

        public SubscriptionReferenceHeader(XmlElement element)
        {
            m_element = element;
        }

        public override string Name { get { return m_element.LocalName; } }

        public override string Namespace { get { return m_element.NamespaceURI; } }

        protected override void OnWriteHeaderContents(XmlDictionaryWriter writer, MessageVersion messageVersion)
        {
            foreach (XmlNode child in m_element.ChildNodes)
                child.WriteTo(writer);
        }
    }
}
