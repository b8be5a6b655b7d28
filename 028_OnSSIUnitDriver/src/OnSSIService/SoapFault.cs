using System;
using System.Xml;

namespace OnSSIService
{
    /// <summary>
    /// Represents a SOAP Fault with all the accompanying attributes.
    /// </summary>
    public class SoapFault
    {
        #region Private Member Variables

        /// <summary>
        /// This flag turns true when any setter runs, even with an empty or null value. Only Reset
        /// clears it.
        /// </summary>
        private bool m_setFault;
        private string m_code;
        private string m_subCode1, m_subCode2;
        private string m_reason;

        #endregion Private Member Variables

        #region Public Properties

        /// <summary>
        /// The Soap fault's code
        /// </summary>
        public string Code
        {
            get { return m_code; }
            set { m_code = value; m_setFault = true; }
        }

        /// <summary>
        /// The Soap fault's subcode1.
        /// </summary>
        public string Subcode1
        {
            get { return m_subCode1; }
            set { m_subCode1 = value; m_setFault = true; }
        }

        /// <summary>
        /// The soap fault's subcode2.
        /// </summary>
        public string Subcode2
        {
            get { return m_subCode2; }
            set { m_subCode2 = value; m_setFault = true; }
        }

        /// <summary>
        /// The soap fault's reason.
        /// </summary>
        public string Reason
        {
            get { return m_reason; }
            set { m_reason = value; m_setFault = true; }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Resets the SOAP fault for a new operation
        /// </summary>
        public void Reset()
        {
            m_setFault = false;
            // Reset leaves the fields as empty strings. A freshly built instance has null fields
            // until something is set.
            m_code = m_subCode1 = m_subCode2 = m_reason = String.Empty;
        }

        /// <summary>
        /// Determines if there is a SOAP fault in this instance.
        /// </summary>
        /// <returns>Whether or not there is a fault condition.</returns>
        public bool IsThereAFault()
        {
            return m_setFault;
        }

        /// <summary>
        /// Returns the content of the soap fault as a string for interested parties.
        /// </summary>
        /// <returns>The soap fault's contents.</returns>
        public override string ToString()
        {
            // Null fields format as empty text, so this is safe to call on a fault that has not
            // been filled in.
            return String.Format("Soap fault code: {0} Subcode: {1} Subcode 2: {2}\r\nReason: {3}\r\n", m_code, m_subCode1, m_subCode2, m_reason);
        }

        #endregion Public Methods

        #region Public Static Methods

        /// <summary>
        /// Parses an XML message to determine if there is a SOAP fault present and return its contents.
        /// </summary>
        /// <param name="xmlMessage">The SOAP fault as a string.</param>
        /// <returns>A valid SOAP fault.</returns>
        public static SoapFault ParseXml(string xmlMessage)
        {
            SoapFault soapFault = new SoapFault();
            XmlTextReader xmlReader = null;
            try
            {
                // To properly handle the namespace, we must make a namespace manager
                XmlNameTable nt = new NameTable();
                XmlNamespaceManager nsmgr = new XmlNamespaceManager(nt);
                XmlParserContext context = new XmlParserContext(null, nsmgr, null, XmlSpace.None);

                // The Element fragment context lets the text be read as a fragment without a
                // document prolog.
                xmlReader = new XmlTextReader(xmlMessage, XmlNodeType.Element, context);
                // A DOCTYPE makes Read throw, and the result is then the parse-error Reason from
                // the catch block.
                xmlReader.DtdProcessing = DtdProcessing.Prohibit;
                xmlReader.WhitespaceHandling = WhitespaceHandling.None;

                bool soapFaultDetectionFlag = false;
                bool soapFaultElementFound = false;
                SoapFaultElement soapFaultElement = SoapFaultElement.None;

                // Read the stream for a SOAP Fault.
                while (xmlReader.Read())
                {
                    // Matches by local name in any namespace, on start and end tags alike. Once
                    // set, the flag stays set for the rest of the document.
                    if (xmlReader.LocalName.Equals("Fault"))
                    {
                        soapFaultDetectionFlag = true;
                    }

                    if (soapFaultDetectionFlag)
                    {
                        // Text is taken only straight after a Value or Text element. If one field
                        // holds several Text elements, the last one wins.
                        if (xmlReader.NodeType == XmlNodeType.Text && soapFaultElementFound)
                        {
                            if (soapFaultElement == SoapFaultElement.Code)
                                soapFault.Code = xmlReader.Value;
                            else if (soapFaultElement == SoapFaultElement.Subcode1)
                                soapFault.Subcode1 = xmlReader.Value;
                            else if (soapFaultElement == SoapFaultElement.Subcode2)
                                soapFault.Subcode2 = xmlReader.Value;
                            else if (soapFaultElement == SoapFaultElement.Reason)
                                soapFault.Reason = xmlReader.Value;
                        }

                        if (xmlReader.NodeType == XmlNodeType.Element)
                        {
                            // A second nested Subcode moves from Subcode1 to Subcode2, and a third
                            // moves back to Subcode1. For example, Code/Value "env:Sender"
                            // followed by Subcode/Value "a" and Subcode/Value "b" gives Code
                            // "env:Sender", Subcode1 "a" and Subcode2 "b".
                            if (xmlReader.LocalName.Equals("Code"))
                                soapFaultElement = SoapFaultElement.Code;
                            else if (xmlReader.LocalName.Equals("Subcode") && soapFaultElement != SoapFaultElement.Subcode1)
                                soapFaultElement = SoapFaultElement.Subcode1;
                            else if (xmlReader.LocalName.Equals("Subcode") && soapFaultElement == SoapFaultElement.Subcode1)
                                soapFaultElement = SoapFaultElement.Subcode2;
                            else if (xmlReader.LocalName.Equals("Reason"))
                                soapFaultElement = SoapFaultElement.Reason;

                            // Any other element clears the flag, so text in elements such as
                            // Detail is not captured.
                            if (xmlReader.LocalName.Equals("Value") || xmlReader.LocalName.Equals("Text"))
                                soapFaultElementFound = true;
                            else
                                soapFaultElementFound = false;
                        }
                    }
                }
                // If the SOAP fault detect was NEVER set in the course of parsing then reset the soap fault since it wasn't present.
                if (!soapFaultDetectionFlag)
                    soapFault.Reset();
            }
            catch (Exception e)
            {
                // If there's big parsing problem, this will clue you in.
                soapFault.Reason = "Unrecoverable parsing error:\r\n" + e.Message;
                // Setting Reason here also marks the instance as a fault, even when no Fault
                // element was seen.
                if (e.InnerException != null)
                    soapFault.Reason    += "\r\n\r\nInnerException:\r\n" + e.InnerException.Message;
            }
            finally
            {
                xmlReader.Close();
            }

            return soapFault;
        }

        #endregion Public Static Methods

        #region Private Enumerations

        /// <summary>
        /// The elements of a Soap Fault to help with finding the Soap fault and parsing it correctly.
        /// </summary>
        enum SoapFaultElement
        {
            /// <summary>
            /// No element (must be first due to this being an enumeration)
            /// </summary>
            None,
            /// <summary>
            /// The code element
            /// </summary>
            Code,
            /// <summary>
            /// The subcode element (first subcode)
            /// </summary>
            Subcode1,
            /// <summary>
            /// The second subcode
            /// </summary>
            Subcode2,
            /// <summary>
            /// The reason element
            /// </summary>
            Reason
        }

        #endregion Private Enumerations
    }
}
