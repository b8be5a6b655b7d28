/*
 * Builds a POST that sends a message object to the device as ISO-8859-1 XML. The constructor
 * serializes the object once and stores the bytes in ContentData. The target is
 * /user/{CgiName}.cgi on the IPv4 address and control port. Through MangoXmlObjectToGet, the reply
 * is deserialized into the same type as the object that was sent.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

using UnitDriverBase;
using UnitDriverCommon;

namespace TelroVex
{
	internal class DrasaNoXmlSetRequestMsg : HttpPostRequestMsg, DrasaNoXmlRequestMsgIFace
	{
		private Xml_Messages.IDrasaNoXmlMessage m_xmlObject;
		/// <summary>
		/// A static field, so every instance writes its body with this one encoding.
		/// </summary>
		private static Encoding m_Encoding = Encoding.GetEncoding( "iso-8859-1" );


		public DrasaNoXmlSetRequestMsg( ConnectParams connectParams, Xml_Messages.IDrasaNoXmlMessage xmlObject )
		{
			m_connectParams = connectParams;
			m_xmlObject = xmlObject;

			// Serialization happens only here, so changes made to the object after construction
			// are not reflected in the body.
			using( MemoryStream memoryStream = new MemoryStream() )
			{
				XmlSerializer xmlSewrializer = new XmlSerializer( xmlObject.GetType() );
				XmlWriterSettings settings = new XmlWriterSettings();
				settings.Encoding = m_Encoding;
				settings.Indent = true;
				settings.CheckCharacters = true;
				XmlWriter xmlWriter = XmlWriter.Create( memoryStream, settings );
				XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
				// Registering an empty prefix and namespace keeps XmlSerializer from adding its
				// default xsi and xsd namespace declarations to the root element.
				ns.Add( "", "" );
				xmlSewrializer.Serialize( xmlWriter, xmlObject, ns );

				ContentData = memoryStream.ToArray();
			}
		}

		public override Uri Uri
		{
			get
			{
				return BuildRequestUri();
			}
		}

		private Uri BuildRequestUri()
		{
			string relativePath = string.Format( "/user/{0}.cgi", m_xmlObject.CgiName );
			UriBuilder uriBuilder = new UriBuilder( Schema, m_connectParams.IPv4, (int)m_connectParams.ControlPort, relativePath );
			return uriBuilder.Uri;
		}

		public override string ContentType
		{
			get
			{
				return "application/xml";
			}
		}

		public Type MangoXmlObjectToGet
		{
			get
			{
				// The reply is expected to have the same shape as the object that was posted.
				return m_xmlObject.GetType();
			}
		}

	}

}
