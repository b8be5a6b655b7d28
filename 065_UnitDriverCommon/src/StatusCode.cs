using System.Diagnostics.CodeAnalysis;
using System.Xml.Serialization;

namespace UnitDriverCommon
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/GenericPlusUnitDriver")]
	public enum StatusCode {
		
		[System.Xml.Serialization.XmlEnumAttribute("Ok")]
		OK,
		
		[System.Xml.Serialization.XmlEnumAttribute("Keep Transaction Alive")]
		KeepTransactionAlive,
		
		[System.Xml.Serialization.XmlEnumAttribute("Warning")]
		Warning,
		
		[System.Xml.Serialization.XmlEnumAttribute("Unauthorized")]
		Unauthorized,
		
		[System.Xml.Serialization.XmlEnumAttribute("Unknown Error")]
		UnknownError,
		
		[System.Xml.Serialization.XmlEnumAttribute("Request Timeout")]
		RequestTimeout,
		
		[System.Xml.Serialization.XmlEnumAttribute("Not Implemented")]
		NotImplemented,
		
		[System.Xml.Serialization.XmlEnumAttribute("Unit Already Connected")]
		UnitAlreadyConnected,
		
		[System.Xml.Serialization.XmlEnumAttribute("Entity Not Found")]
		EntityNotFound,
		
		[System.Xml.Serialization.XmlEnumAttribute("Unrecognized Unit")]
		UnrecognizedUnit,
		
		[System.Xml.Serialization.XmlEnumAttribute("Unrecognized Parameter")]
		UnrecognizedParameter,
		
		[System.Xml.Serialization.XmlEnumAttribute("Invalid Config")]
		InvalidConfig,
		
		[System.Xml.Serialization.XmlEnumAttribute("Unit Needs Reconnection")]
		UnitNeedsReconnection,
		
		[System.Xml.Serialization.XmlEnumAttribute("Information")]
		Info,
		
		[System.Xml.Serialization.XmlEnumAttribute("Unit Needs Reboot")]
		UnitNeedsReboot,
		
		[System.Xml.Serialization.XmlEnumAttribute("Unit Needs To Stop")]
		UnitNeedsToStop,
		
		[System.Xml.Serialization.XmlEnumAttribute("Forbidden authentication scheme")]
		ForbiddenAuthScheme,
	}
}
