using System;
using System.Xml;

namespace UnitDriverCommon
{
    /// <summary>
    /// Finds a SOAP fault in a reply that completed without throwing (a device that answers a fault
    /// with HTTP 200) and keeps its text for the caller on the same thread.
    /// </summary>
    public static class ExceptionManagement
    {
        [ThreadStatic]
        private static string s_lastSoapFault;

        /// <summary>The XML of the last fault found on this thread.</summary>
        public static string LastSoapFault
        {
            get { return s_lastSoapFault; }
        }

        /// <summary>
        /// True when the completed call carries a SOAP Fault (its state holds the reply's XML or
        /// node); the fault's XML is then in <see cref="LastSoapFault"/>.
        /// </summary>
        public static bool ParseSoapEndMessageForSoapFault(IAsyncResult asyncResult)
        {
            s_lastSoapFault = null;
            if (asyncResult == null)
                return false;
            string xml = null;
            var state = asyncResult.AsyncState;
            if (state is XmlNode node)
                xml = node.OuterXml;
            else if (state is string text)
                xml = text;
            if (string.IsNullOrEmpty(xml))
                return false;
            try
            {
                var doc = new XmlDocument();
                doc.LoadXml(xml);
                foreach (XmlNode n in doc.GetElementsByTagName("*"))
                {
                    if (n.LocalName == "Fault")
                    {
                        s_lastSoapFault = n.OuterXml;
                        return true;
                    }
                }
            }
            catch (XmlException)
            {
            }
            return false;
        }
    }
}
