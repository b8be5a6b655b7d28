/*
 * Holds the code, two subcodes and reason of a SOAP fault, filled from an XML string by ParseXml.
 * Each property setter raises a flag that IsThereAFault reports, and Reset clears that flag and
 * blanks the fields. ParseXml reads the XML node by node and starts capturing at the first Fault
 * node. Each Code, Subcode or Reason element picks the target field, and text that follows a Value
 * or Text element is stored in it. A parse error becomes a Reason instead of being thrown.
 */
using System;
using System.Xml;
using System.Xml.Schema;

namespace ONVIFCommunicationLayer.ServiceWrappers
{
	/// <summary>
	/// Soap fault message with reason enum
	/// </summary>
	public class SoapFault
	{
		/// <summary>
		/// Set by every setter, even for an empty value, and cleared only by Reset.
		/// </summary>
		private bool m_setFault;
		private string m_code;
		private string m_subCode1;
		private string m_subCode2;
		private string m_reason;

		public string Code
		{
			get { return m_code; }
			set { m_code = value; m_setFault = true; }
		}
		public string Subcode1
		{
			get { return m_subCode1; }
			set { m_subCode1 = value; m_setFault = true; }
		}
		public string Subcode2
		{
			get { return m_subCode2; }
			set { m_subCode2 = value; m_setFault = true; }
		}
		public string Reason
		{
			get { return m_reason; }
			set { m_reason = value; m_setFault = true; }
		}

		public void Reset()
		{
			m_setFault = false;
			// After Reset the fields hold string.Empty, while a new instance holds null.
			m_code = m_subCode1 = m_subCode2 = m_reason = string.Empty;
		}

		public bool IsThereAFault()
		{
			return m_setFault;
		}

		public override string ToString()
		{
			return $"Soap fault code: {m_code} Subcode: {m_subCode1} Subcode 2: {m_subCode2}\r\nReason: {m_reason}\r\n";
		}

		/// <summary>
		/// Names the field that receives the next captured text node.
		/// </summary>
		private enum SoapFaultElement
		{
			None,
			Code,
			Subcode1,
			Subcode2,
			Reason
		}

		/// <summary>
		/// Parse xml and get all key values
		/// </summary>
		/// <param name="xmlMessage">Xml</param>
		/// <returns>SoapFault class</returns>
		public static SoapFault ParseXml(string xmlMessage)
		{
			var soapFault = new SoapFault();

			//use XmlTextReader which will skip all spaces (XmlValidatingReaderdid) 
			//and is a bit faster than the XmlValidatingReader
			XmlTextReader xmlTextReader = null;
			try
			{
				var nsmgr = new XmlNamespaceManager(new NameTable());
				var context = new XmlParserContext(null, nsmgr, null, XmlSpace.None);
				// XmlNodeType.Element parses the string as a fragment with an empty namespace
				// manager, and whitespace nodes are not reported.
				xmlTextReader = new XmlTextReader(xmlMessage, XmlNodeType.Element, context)
				{
					WhitespaceHandling = WhitespaceHandling.None
				};

				bool setReason = false;
				bool readContent = false;
				SoapFaultElement fieldToSet = SoapFaultElement.None;

				while (xmlTextReader.Read())
				{
					//we want to read only data of soap fault message
					if (xmlTextReader.LocalName.Equals("Fault"))
					{
						setReason = true;
					}

					if (setReason)
					{
						if (xmlTextReader.NodeType == XmlNodeType.Text && readContent)
						{
							//read reason
							switch (fieldToSet)
							{
								case SoapFaultElement.Code:
									soapFault.Code = xmlTextReader.Value;
									break;
								case SoapFaultElement.Subcode1:
									soapFault.Subcode1 = xmlTextReader.Value;
									break;
								case SoapFaultElement.Subcode2:
									soapFault.Subcode2 = xmlTextReader.Value;
									break;
								case SoapFaultElement.Reason:
									soapFault.Reason = xmlTextReader.Value;
									break;
							}
						}

						if (xmlTextReader.NodeType == XmlNodeType.Element)
						{
							if (xmlTextReader.LocalName.Equals("Code"))
								fieldToSet = SoapFaultElement.Code;
							else if (xmlTextReader.LocalName.Equals("Subcode") && fieldToSet != SoapFaultElement.Subcode1)
								fieldToSet = SoapFaultElement.Subcode1;
							else if (xmlTextReader.LocalName.Equals("Subcode") && fieldToSet == SoapFaultElement.Subcode1)
								fieldToSet = SoapFaultElement.Subcode2;
							else if (xmlTextReader.LocalName.Equals("Reason"))
								fieldToSet = SoapFaultElement.Reason;

							// Only text after a Value or Text start tag is stored, and any other
							// element start, Subcode included, stops capture until the next Value
							// or Text.
							if (xmlTextReader.LocalName.Equals("Value") || xmlTextReader.LocalName.Equals("Text"))
								readContent = true;
							else
								readContent = false;
						}
					}
				}

				// With no Fault node nothing was assigned, and Reset turns the null fields into
				// empty strings while IsThereAFault stays false.
				if (!setReason)
				{
					soapFault.Reset();
				}
			}
			catch (Exception e)
			{
				// Setting Reason raises the flag, so unparsable input reports as a fault and keeps
				// any fields read before the error.
				soapFault.Reason = "Unrecoverable parsing error:\r\n" + e.Message;
				if (e.InnerException != null)
					soapFault.Reason += "\r\n\r\nInnerException:\r\n" + e.InnerException.Message;
			}
			finally
			{
				// Runs on both the success and the error path.
				if (xmlTextReader != null)
					xmlTextReader.Close();
			}
			return soapFault;
		}
	}
}
