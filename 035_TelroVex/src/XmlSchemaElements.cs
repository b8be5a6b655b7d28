// The element types of the DrasaNo ("Mango") XML pages that XmlSchemaSources.cs,
// AnalogVideoSettings.cs and DrasaNoVirtualSerialClient.cs (Channel) name: each element carries its
// setting in a "value" attribute, a check box in a "checked" attribute.

namespace TelroVex
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute( "xsd", "2.0.50727.3038" )]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute( AnonymousType = true )]
	public class NetworkSettingsMAC_Address
	{
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string @value { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute( "xsd", "2.0.50727.3038" )]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute( AnonymousType = true )]
	public class NetworkSettingsHostName
	{
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string @value { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute( "xsd", "2.0.50727.3038" )]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute( AnonymousType = true )]
	public class NetworkSettingsDomainName
	{
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string @value { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute( "xsd", "2.0.50727.3038" )]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute( AnonymousType = true )]
	public class NetworkSettingsIPAddress
	{
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string @value { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute( "xsd", "2.0.50727.3038" )]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute( AnonymousType = true )]
	public class NetworkSettingsSubnetMask
	{
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string @value { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute( "xsd", "2.0.50727.3038" )]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute( AnonymousType = true )]
	public class NetworkSettingsDefaultGateway
	{
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string @value { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute( "xsd", "2.0.50727.3038" )]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute( AnonymousType = true )]
	public class NetworkSettingsDNS_Server
	{
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string @value { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute( "xsd", "2.0.50727.3038" )]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute( AnonymousType = true )]
	public class NetworkSettingsUserMessages
	{
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string @value { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute( "xsd", "2.0.50727.3038" )]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute( AnonymousType = true )]
	public class NetworkSettingsUseDHCP
	{
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool @checked { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute( "xsd", "2.0.50727.3038" )]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute( AnonymousType = true )]
	public class TTL_StatusTTL_Status
	{
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string @value { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute( "xsd", "2.0.50727.3038" )]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute( AnonymousType = true )]
	public class VideoAnalyticsEventManagerTCPServer
	{
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool @checked { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute( "xsd", "2.0.50727.3038" )]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute( AnonymousType = true )]
	public class VideoAnalyticsEventManagerRoverBroadcast
	{
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool @checked { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute( "xsd", "2.0.50727.3038" )]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute( AnonymousType = true )]
	public class VideoAnalyticsEventManagerPort
	{
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public ushort @value { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute( "xsd", "2.0.50727.3038" )]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute( AnonymousType = true )]
	public class VideoAnalyticsEventManagerPostEventURI
	{
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string @value { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute( "xsd", "2.0.50727.3038" )]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute( AnonymousType = true )]
	public class VideoAnalyticsEventManagerPostCameraStatusURI
	{
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string @value { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute( "xsd", "2.0.50727.3038" )]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute( AnonymousType = true )]
	public class VideoAnalyticsEventManagerPostEvent1
	{
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool @checked { get; set; }
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string @value { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute( "xsd", "2.0.50727.3038" )]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute( AnonymousType = true )]
	public class VideoAnalyticsEventManagerPostEvent2
	{
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool @checked { get; set; }
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string @value { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute( "xsd", "2.0.50727.3038" )]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute( AnonymousType = true )]
	public class VideoAnalyticsEventManagerPostCameraStatus1
	{
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool @checked { get; set; }
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string @value { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute( "xsd", "2.0.50727.3038" )]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute( AnonymousType = true )]
	public class VideoAnalyticsEventManagerPostCameraStatus2
	{
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool @checked { get; set; }
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string @value { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute( "xsd", "2.0.50727.3038" )]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute( AnonymousType = true )]
	public class VideoAnalyticsEventManagerPostStatusPeriod
	{
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string @value { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute( "xsd", "2.0.50727.3038" )]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute( AnonymousType = true )]
	public class VideoAnalyticsEventManagerIncludeImages
	{
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public bool @checked { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute( "xsd", "2.0.50727.3038" )]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute( AnonymousType = true )]
	public class VideoAnalyticsEventManagerUserMessages
	{
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string @value { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute( "xsd", "2.0.50727.3038" )]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute( AnonymousType = true )]
	public class VideoStandard
	{
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public VideoStandardValue @value { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute( "xsd", "2.0.50727.3038" )]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute( AnonymousType = true )]
	public class ConnectionType
	{
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string @value { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute( "xsd", "2.0.50727.3038" )]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute( AnonymousType = true )]
	public class InputConnector
	{
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string @value { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute( "xsd", "2.0.50727.3038" )]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute( AnonymousType = true )]
	public class VideoOut
	{
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string @value { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute( "xsd", "2.0.50727.3038" )]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute( AnonymousType = true )]
	public class Loopback
	{
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string @value { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute( "xsd", "2.0.50727.3038" )]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute( AnonymousType = true )]
	public class Brightness
	{
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string @value { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute( "xsd", "2.0.50727.3038" )]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute( AnonymousType = true )]
	public class Contrast
	{
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string @value { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute( "xsd", "2.0.50727.3038" )]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute( AnonymousType = true )]
	public class Color
	{
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string @value { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute( "xsd", "2.0.50727.3038" )]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute( AnonymousType = true )]
	public class Hue
	{
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string @value { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute( "xsd", "2.0.50727.3038" )]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute( AnonymousType = true )]
	public class DeInterlace
	{
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string @value { get; set; }
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute( "xsd", "2.0.50727.3038" )]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute( AnonymousType = true )]
	public class Denoise
	{
		[System.Xml.Serialization.XmlAttributeAttribute()]
		public string @value { get; set; }
	}

	/// <summary>The video standards a channel of the unit reports; every one but the NTSC two is taken as PAL.</summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute( "xsd", "2.0.50727.3038" )]
	[System.SerializableAttribute()]
	public enum VideoStandardValue
	{
		NTSC,
		NTSCVGA,
		PAL,
	}
}
