using System;
using System.Diagnostics.CodeAnalysis;
using System.Xml;

namespace PelcoVMSUnitDriver
{
    /// <summary>
    /// This class contains the representation of an SOAP fault and its properties.
    /// </summary>
    public class SoapFault
    {
        /// <summary>
        /// Tells us if the current fulfilled instance really represents a SOAP fault.
        /// </summary>
        private bool m_setFault;

        /// <summary>
        /// Tracks which fault element the next Value or Text node belongs to.
        /// </summary>
        private enum SoapFaultElement : int
        {
            None = 0,
            Code = 1,
            Subcode1 = 2,
            Subcode2 = 3,
            Reason = 4,
        };

        /// <summary>
        /// The SOAP fault's code property.
        /// </summary>
        private string m_code;
        /// <summary>
        /// The SOAP fault's subcode property.
        /// </summary>
        private string m_subCode1;
        /// <summary>
        /// The SOAP fault's second sub code property. Only set when present in the SOAP fault.
        /// </summary>
        private string m_subCode2; //Second sub code may not be present...
        /// <summary>
        /// The SOAP fault's reason property.
        /// </summary>
        private string m_reason;

        /// <summary>
        /// The SOAP fault's code value.
        /// </summary>
        public string Code { get { return m_code; } set { m_code = value; m_setFault = true; } }
        /// <summary>
        /// Every setter marks the instance as holding a fault, even when the value is empty.
        /// </summary>
        public string Subcode1 { get { return m_subCode1; } set { m_subCode1 = value; m_setFault = true; } }
        public string Subcode2 { get { return m_subCode2; } set { m_subCode2 = value; m_setFault = true; } }
        public string Reason { get { return m_reason; } set { m_reason = value; m_setFault = true; } }

        /// <summary>
        /// Resets the instance and it's properties. After this, IsThereAFault will return false
        /// </summary>
        public void Reset()
        {
            m_setFault = false;
            // Leaves all fields as empty strings rather than null.
            m_code = m_subCode1 = m_subCode2 = m_reason = string.Empty;
        }

        /// <summary>
        /// Returns the current state of the instance.
        /// </summary>
        /// <returns>True if some SOAP fault data is present in the instance and false otherwise.</returns>
        [SuppressMessage("Microsoft.Naming", "CA1716:IdentifiersShouldNotMatchKeywords", MessageId = "Object", Justification = "Can map from an existing string type, Noncompliant")]
        public bool IsThereAFault()
        {
            return m_setFault;
        }

        /// <summary>
        /// Returns all the SOAP fault data as a formatted string.
        /// </summary>
        /// <returns>The SOAP fault data.</returns>
        public override string ToString()
        {
            return String.Format("Soap fault code: {0} Subcode: {1} Subcode 2: {2}\r\nReason: {3}\r\n",
                m_code, m_subCode1, m_subCode2, m_reason);
        }

        /// <summary>
        /// Try to parse a XML formatted string to a SoapFault object.
        /// </summary>
        /// <param name="xmlMessage">The message to be parsed.</param>
        /// <returns>The SOAP fault instance.</returns>
        public static SoapFault ParseXml(string xmlMessage)
        {
            SoapFault fault = new SoapFault();

            // The reader parses the string as an element fragment with its own namespace manager,
            // so prefixes need not be declared on the root.
            using (XmlTextReader xmlReader = new XmlTextReader(xmlMessage, XmlNodeType.Element, new XmlParserContext(null, new XmlNamespaceManager(new NameTable()), null, XmlSpace.None)))
            {
                try
                {
                    // DTDs are refused and no external resolver is used, so entity references
                    // cannot pull in outside content.
                    xmlReader.DtdProcessing = DtdProcessing.Prohibit;
                    xmlReader.XmlResolver = null;
                    xmlReader.WhitespaceHandling = WhitespaceHandling.None;

                    bool hasFault = false;
                    bool hasTextNode = false;
                    SoapFaultElement processingElement = SoapFaultElement.None;
                    while (xmlReader.Read())
                    {
                        // Once any node named Fault is seen, everything after it is scanned,
                        // including content past the Fault element's end.
                        if (xmlReader.LocalName.Equals("Fault"))
                        {
                            hasFault = true;
                        }

                        if (hasFault)
                        {
                            // Text is taken only when the last element opened was Value or Text,
                            // so Code/Subcode/Reason text elsewhere is ignored.
                            if (xmlReader.NodeType == XmlNodeType.Text && hasTextNode)
                            {
                                if (processingElement == SoapFaultElement.Code)
                                {
                                    fault.Code = xmlReader.Value;
                                }
                                else if (processingElement == SoapFaultElement.Subcode1)
                                {
                                    fault.Subcode1 = xmlReader.Value;
                                }
                                else if (processingElement == SoapFaultElement.Subcode2)
                                {
                                    fault.Subcode2 = xmlReader.Value;
                                }
                                else if (processingElement == SoapFaultElement.Reason)
                                {
                                    fault.Reason = xmlReader.Value;
                                }
                            }

                            if (xmlReader.NodeType == XmlNodeType.Element)
                            {
                                if (xmlReader.LocalName.Equals("Code"))
                                {
                                    processingElement = SoapFaultElement.Code;
                                }
                                else if (xmlReader.LocalName.Equals("Subcode") && processingElement != SoapFaultElement.Subcode1)
                                {
                                    processingElement = SoapFaultElement.Subcode1;
                                }
                                else if (xmlReader.LocalName.Equals("Subcode") && processingElement == SoapFaultElement.Subcode1)
                                {
                                    processingElement = SoapFaultElement.Subcode2;
                                }
                                else if (xmlReader.LocalName.Equals("Reason"))
                                {
                                    processingElement = SoapFaultElement.Reason;
                                }

                                if (xmlReader.LocalName.Equals("Value") || xmlReader.LocalName.Equals("Text"))
                                {
                                    hasTextNode = true;
                                }
                                else
                                {
                                    hasTextNode = false;
                                }
                            }
                        }
                    }

                    if (!hasFault)
                    {
                        //Force setting the error code to signal there is no fault in the parsed xml...
                        fault.Reset();
                    }

                }
                catch (Exception e)
                {
                    // Parsing errors are reported as a fault reason, which also marks the instance
                    // as holding a fault.
                    fault.Reason = "Unrecoverable parsing error:\r\n" + e.Message;
                    if (e.InnerException != null)
                    {
                        fault.Reason += "\r\n\r\nInnerException:\r\n" + e.InnerException.Message;
                    }
                    return fault;   //Ready to leave...
                }
                finally
                {
                    xmlReader.Close();
                }
            }
            return fault;
        }
    }
}
