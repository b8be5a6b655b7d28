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
		
		[System.Xml.Serialization.XmlEnumAttribute("Unit Model Not Supported")]
		UnitModelNotSupported,
		
		[System.Xml.Serialization.XmlEnumAttribute("Unit Guid In Use")]
		UnitGuidInUse,
		
		[System.Xml.Serialization.XmlEnumAttribute("Unit Connection Failure")]
		UnitConnectionFailure,
		
		[System.Xml.Serialization.XmlEnumAttribute("Communication Failure")]
		CommunicationFailure,
		
		[System.Xml.Serialization.XmlEnumAttribute("Driver Internal Error")]
		DriverInternalError,
		
		[System.Xml.Serialization.XmlEnumAttribute("Not Installed")]
		NotInstalled,
		
		[System.Xml.Serialization.XmlEnumAttribute("Unsecure Connection Refused")]
		UnsecureConnectionRefused,
		
		[System.Xml.Serialization.XmlEnumAttribute("Path Not Found Or Access Denied")]
		PathNotFoundOrAccessDenied,
		
		[System.Xml.Serialization.XmlEnumAttribute("Not Connected")]
		StatusNotConnected,
		
		[System.Xml.Serialization.XmlEnumAttribute("Invalid Parameter")]
		InvalidParameter,
		
		[System.Xml.Serialization.XmlEnumAttribute("Value Out Of Range")]
		ValueOutOfRange,
		
		[System.Xml.Serialization.XmlEnumAttribute("Invalid Response From Unit")]
		InvalidResponseFromUnit,
		
		[System.Xml.Serialization.XmlEnumAttribute("Unit Error")]
		UnitError,
		
		[System.Xml.Serialization.XmlEnumAttribute("Unit Busy")]
		UnitBusy,
		
		[System.Xml.Serialization.XmlEnumAttribute("Cannot Get PTZ Lock")]
		CannotGetPTZLock,
		
		[System.Xml.Serialization.XmlEnumAttribute("Firmware Upgrade Error")]
		FirmwareUpgradeError,
		
		[System.Xml.Serialization.XmlEnumAttribute("No Data Available")]
		NoDataAvailable,
	}
}
