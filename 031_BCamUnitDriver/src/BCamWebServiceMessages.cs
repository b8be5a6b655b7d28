// The message contracts of BCamWebServiceSoap and IFileUploadService (BCamWebServiceSoap.cs), which
// the generated file names but does not hold: only the members the services and the docks use.
using System;

[System.ServiceModel.MessageContractAttribute(WrapperName="AddMapFile", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
public partial class AddMapFileRequest
{
}

[System.ServiceModel.MessageContractAttribute(WrapperName="AddMapFileResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
public partial class AddMapFileResponse
{
    /// <summary>
    /// The AddMapFileResponse wrapper holds this one child element. Because IsWrapped is set, the
    /// serializer finds it by this field name inside that wrapper.
    /// </summary>
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
    public MapStatusEnum AddMapFileResult;
}

[System.ServiceModel.MessageContractAttribute(WrapperName="AddNote", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
public partial class AddNoteRequest
{
}

[System.ServiceModel.MessageContractAttribute(WrapperName="AddNoteResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
public partial class AddNoteResponse
{
    /// <summary>
    /// This field is the sole child of the AddNoteResponse wrapper. The constructors below are the
    /// only code that sets it.
    /// </summary>
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
    public FileNoteStatusEnum AddNoteResult;

    /// <summary>
    /// The serializer needs this parameterless constructor to create an empty instance before it
    /// fills AddNoteResult. Declaring the second constructor removes the implicit one, so removing
    /// this one would leave the type without it.
    /// </summary>
    public AddNoteResponse()
    {
    }

    /// <summary>
    /// Lets a service build its reply in one step, as in new AddNoteResponse(result), with result
    /// copied straight into the body member.
    /// </summary>
    public AddNoteResponse(FileNoteStatusEnum addNoteResult)
    {
        this.AddNoteResult = addNoteResult;
    }
}

[System.ServiceModel.MessageContractAttribute(WrapperName="GetToken", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
public partial class GetTokenRequest
{
    /// <summary>
    /// Order numbers each contract's body parts from 0 and fixes their sequence inside the wrapper,
    /// so a token request carries just this one element.
    /// </summary>
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
    public string Password;
}

[System.ServiceModel.MessageContractAttribute(WrapperName="GetTokenResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
public partial class GetTokenResponse
{
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
    public string GetTokenResult;
}

[System.ServiceModel.MessageContractAttribute(WrapperName="GetTransferSettings", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
public partial class GetTransferSettingsRequest
{
    /// <summary>
    /// Token at Order 0 and DeviceID at Order 1 open this request. RegisterDevice, RegisterFile,
    /// SyncLogFile and Upload requests begin with the same pair.
    /// </summary>
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
    public string Token;

    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
    public string DeviceID;
}

[System.ServiceModel.MessageContractAttribute(WrapperName="GetTransferSettingsResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
public partial class GetTransferSettingsResponse
{
    /// <summary>
    /// The outcome comes first at Order 0 and the settings follow at Order 1, so one reply carries
    /// both.
    /// </summary>
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
    public DeviceStatusEnum GetTransferSettingsResult;

    /// <summary>
    /// This is a reference-type part and stays null unless the reply carries the element, so check
    /// the status and null before reading it.
    /// </summary>
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
    public TransferSettings ReturnTransferSettings;
}

[System.ServiceModel.MessageContractAttribute(WrapperName="LoginUser", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
public partial class LoginUserRequest
{
}

[System.ServiceModel.MessageContractAttribute(WrapperName="LoginUserResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
public partial class LoginUserResponse
{
}

[System.ServiceModel.MessageContractAttribute(WrapperName="RecordEmail", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
public partial class RecordEmailRequest
{
}

[System.ServiceModel.MessageContractAttribute(WrapperName="RecordEmailResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
public partial class RecordEmailResponse
{
}

[System.ServiceModel.MessageContractAttribute(WrapperName="RegisterDevice", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
public partial class RegisterDeviceRequest
{
    /// <summary>
    /// Four strings are sent in Order 0 to 3: token, device ID, firmware, then device type.
    /// </summary>
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
    public string Token;

    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
    public string DeviceID;

    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
    public string Firmware;

    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=3)]
    public string DeviceType;
}

[System.ServiceModel.MessageContractAttribute(WrapperName="RegisterDeviceResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
public partial class RegisterDeviceResponse
{
    /// <summary>
    /// The result and the registered Device record come back together.
    /// </summary>
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
    public DeviceStatusEnum RegisterDeviceResult;

    /// <summary>
    /// ReturnDevice stays null when the reply holds no such element.
    /// </summary>
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
    public Device ReturnDevice;
}

[System.ServiceModel.MessageContractAttribute(WrapperName="RegisterFile", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
public partial class RegisterFileRequest
{
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
    public string Token;

    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
    public string DeviceID;

    /// <summary>
    /// The DeviceFile record follows the token and device ID as the third part.
    /// </summary>
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
    public DeviceFile File;
}

[System.ServiceModel.MessageContractAttribute(WrapperName="RegisterFileResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
public partial class RegisterFileResponse
{
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
    public FileStatusEnum RegisterFileResult;

    /// <summary>
    /// The reply sends a DeviceFile back under the same name, File, after the FileStatusEnum at
    /// Order 0.
    /// </summary>
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
    public DeviceFile File;
}

[System.ServiceModel.MessageContractAttribute(WrapperName="SyncLogFile", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
public partial class SyncLogFileRequest
{
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
    public string Token;

    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
    public string DeviceID;
}

[System.ServiceModel.MessageContractAttribute(WrapperName="SyncLogFileResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
public partial class SyncLogFileResponse
{
    /// <summary>
    /// The SyncLogFile exchange returns only this status; no other data comes back.
    /// </summary>
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
    public DeviceStatusEnum SyncLogFileResult;
}

[System.ServiceModel.MessageContractAttribute(WrapperName="UpdateDeviceSettings", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
public partial class UpdateDeviceSettingsRequest
{
}

[System.ServiceModel.MessageContractAttribute(WrapperName="UpdateDeviceSettingsResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
public partial class UpdateDeviceSettingsResponse
{
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
    public DeviceStatusEnum UpdateDeviceSettingsResult;

    /// <summary>
    /// The serializer uses this parameterless constructor. As with AddNoteResponse, it must stay
    /// alongside the one-argument form.
    /// </summary>
    public UpdateDeviceSettingsResponse()
    {
    }

    /// <summary>
    /// Builds the reply in one step by copying the status into the body member.
    /// </summary>
    public UpdateDeviceSettingsResponse(DeviceStatusEnum updateDeviceSettingsResult)
    {
        this.UpdateDeviceSettingsResult = updateDeviceSettingsResult;
    }
}

[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
public partial class TransferSettings
{
    /// <summary>
    /// XmlSerializer writes this class's public read/write properties as child elements named after
    /// each property, in declaration order. The interval arrives as three separate integers rather
    /// than one span.
    /// </summary>
    public DateTime Start { get; set; }

    public int IntervalHours { get; set; }

    public int IntervalMinutes { get; set; }

    public int IntervalSeconds { get; set; }

    public string URL { get; set; }
}

[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
public partial class Device
{
    /// <summary>
    /// The type holds a numeric key next to string identifiers, and nothing here ties PrimaryKeyID
    /// to UniqueID or DeviceID.
    /// </summary>
    public int PrimaryKeyID { get; set; }

    public string UniqueID { get; set; }

    public string DeviceID { get; set; }

    public string DeviceType { get; set; }

    public string Firmware { get; set; }

    /// <summary>
    /// StatusEnum has only Active, which is also its value 0, so a Device that is never set reads
    /// as Active.
    /// </summary>
    public StatusEnum Status { get; set; }

    public DateTime CreationDate { get; set; }

    public DateTime LastUpdatedDate { get; set; }

    public DateTime LogFileSyncDate { get; set; }

    public string LocationName { get; set; }

    public string LocationUniqueID { get; set; }

    public string UserName { get; set; }

    public string UserUniqueID { get; set; }

    /// <summary>
    /// SyncHour is a plain int, and no range is enforced here.
    /// </summary>
    public int SyncHour { get; set; }

    public RecordingModeEnum RecordingMode { get; set; }

    public PreRecordingModeEnum PreRecordingMode { get; set; }

    public IRModeEnum IRMode { get; set; }

    public SilentModeEnum SilentMode { get; set; }

    public StandByModeEnum StandByMode { get; set; }
}

[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
public partial class DeviceFile
{
    public string UniqueID { get; set; }

    public DateTime CreationDate { get; set; }

    public string FileExtension { get; set; }

    public FileTypeEnum FileType { get; set; }

    public bool Master { get; set; }

    /// <summary>
    /// Holding the size as a long lets values above 2,147,483,647 bytes fit. Progress below is a
    /// plain int with no range enforced.
    /// </summary>
    public long TransferredFileSize { get; set; }

    public int Progress { get; set; }

    public StatusEnum Status { get; set; }

    /// <summary>
    /// The hash is an opaque string that this type neither computes nor checks.
    /// </summary>
    public string Hash { get; set; }
}

/// <summary>
/// XmlSerializer writes enum members by name, so Active goes on the wire as "Active", not 0.
/// </summary>
[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
public enum StatusEnum
{
    /// <summary>
    /// Active is the only member and has value 0. A reply carrying any other name cannot be read
    /// into this type.
    /// </summary>
    Active,
}

[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
public enum SilentModeEnum
{
    /// <summary>
    /// None is value 0, which makes it the default of an unset SilentMode. On is 1 and Off is 2,
    /// but only the names are serialized.
    /// </summary>
    None,
    On,
    Off,
}

[System.SerializableAttribute()]
[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
public enum StandByModeEnum
{
    /// <summary>
    /// None (value 0) is the default, and Normal is 1.
    /// </summary>
    None,
    Normal,
}

/// <summary>
/// An upload: the token, device and file name, then the file as the base64 body part
/// "Stream". The operation is XmlSerializer-formatted, and that serializer cannot carry a Stream
/// member (Mono's WCF deserializes the whole contract with it), so the part is bytes and the
/// service reads them through Stream.
/// </summary>
[System.ServiceModel.MessageContractAttribute(WrapperName="UploadRequest", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
public partial class UploadRequest
{
    /// <summary>
    /// Token, DeviceID and FileUniqueID take Orders 0 to 2, so the file bytes always come last in
    /// the wrapper.
    /// </summary>
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
    public string Token;

    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=1)]
    public string DeviceID;

    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=2)]
    public string FileUniqueID;

    /// <summary>
    /// Name="Stream" makes the wire element Stream while the field is called Data. Renaming the
    /// field leaves the contract unchanged, but changing Name breaks it for senders.
    /// </summary>
    [System.ServiceModel.MessageBodyMemberAttribute(Name="Stream", Namespace="http://tempuri.org/", Order=3)]
    public byte[] Data;

    /// <summary>
    /// This field has no body-member attribute, so it is not part of the message and only caches
    /// what the getter builds.
    /// </summary>
    private System.IO.Stream m_stream;

    /// <summary>The file, read once from the start (the same stream on every call).</summary>
    public System.IO.Stream Stream
    {
        // The first call wraps Data, or an empty array when Data is null, in a read-only
        // MemoryStream and caches it. Later calls return that same object, so position carries
        // over: after a full read, another read gets 0 bytes. Assigning a new array to Data after
        // the first call is not seen.
        get { return m_stream ?? (m_stream = new System.IO.MemoryStream(Data ?? new byte[0], false)); }
    }
}

[System.ServiceModel.MessageContractAttribute(WrapperName="UploadResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
public partial class UploadResponse
{
    /// <summary>
    /// Only this bool comes back. Its default is false, so a reply lacking the element reads as an
    /// upload that did not succeed.
    /// </summary>
    [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
    public bool UploadSucceeded;
}
