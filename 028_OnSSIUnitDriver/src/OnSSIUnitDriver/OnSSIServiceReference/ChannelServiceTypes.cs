// The data contracts of the channel service that Reference.cs names but does not hold, in the
// generated style of that file: the members the driver reads and sends, in the service's data
// contract namespace.
namespace OnSSIUnitDriver.OnSSIServiceReference {
    using System.Runtime.Serialization;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="LoginRequest", Namespace="http://schemas.datacontract.org/2004/07/OcularisTranscoderServiceLibrary")]
    public partial class LoginRequest : object, IExtensibleDataObject {
        public ExtensionDataObject ExtensionData { get; set; }
        [DataMemberAttribute()] public int Cols { get; set; }
        [DataMemberAttribute()] public int Height { get; set; }
        [DataMemberAttribute()] public string OcularisIp { get; set; }
        [DataMemberAttribute()] public string Password { get; set; }
        [DataMemberAttribute()] public string Protocol { get; set; }
        [DataMemberAttribute()] public int Rows { get; set; }
        [DataMemberAttribute()] public SessionType SessionType { get; set; }
        [DataMemberAttribute()] public string Username { get; set; }
        [DataMemberAttribute()] public int Width { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="ChannelRequest", Namespace="http://schemas.datacontract.org/2004/07/OcularisTranscoderServiceLibrary")]
    public partial class ChannelRequest : object, IExtensibleDataObject {
        public ExtensionDataObject ExtensionData { get; set; }
        [DataMemberAttribute()] public string ChannelName { get; set; }
        [DataMemberAttribute()] public string SessionToken { get; set; }
    }
    
    /// <summary>The reply of every operation: Response is "Ok" or the reason of the failure.</summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="ServiceResponse", Namespace="http://schemas.datacontract.org/2004/07/OcularisTranscoderServiceLibrary")]
    [KnownTypeAttribute(typeof(LoginResponse))]
    [KnownTypeAttribute(typeof(HeartbeatResponse))]
    [KnownTypeAttribute(typeof(GetChannelsResponse))]
    [KnownTypeAttribute(typeof(SubscribeChannelResponse))]
    public partial class ServiceResponse : object, IExtensibleDataObject {
        public ExtensionDataObject ExtensionData { get; set; }
        [DataMemberAttribute()] public string Response { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="LoginResponse", Namespace="http://schemas.datacontract.org/2004/07/OcularisTranscoderServiceLibrary")]
    public partial class LoginResponse : ServiceResponse {
        [DataMemberAttribute()] public string SessionToken { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="HeartbeatResponse", Namespace="http://schemas.datacontract.org/2004/07/OcularisTranscoderServiceLibrary")]
    public partial class HeartbeatResponse : ServiceResponse {
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="GetChannelsResponse", Namespace="http://schemas.datacontract.org/2004/07/OcularisTranscoderServiceLibrary")]
    public partial class GetChannelsResponse : ServiceResponse {
        [DataMemberAttribute()] public System.Collections.Generic.List<ChannelData> Channels { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="SubscribeChannelResponse", Namespace="http://schemas.datacontract.org/2004/07/OcularisTranscoderServiceLibrary")]
    public partial class SubscribeChannelResponse : ServiceResponse {
        [DataMemberAttribute()] public string VideoUrl { get; set; }
    }
    
    /// <summary>A channel of the server: its name and the view (layout of cameras) it shows.</summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="ChannelData", Namespace="http://schemas.datacontract.org/2004/07/OcularisTranscoderServiceLibrary")]
    public partial class ChannelData : object, IExtensibleDataObject {
        public ExtensionDataObject ExtensionData { get; set; }
        [DataMemberAttribute()] public string Name { get; set; }
        [DataMemberAttribute()] public ViewData View { get; set; }
    }
    
    /// <summary>The cameras of a view, by camera id.</summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="ViewData", Namespace="http://schemas.datacontract.org/2004/07/OcularisTranscoderServiceLibrary")]
    public partial class ViewData : object, IExtensibleDataObject {
        public ExtensionDataObject ExtensionData { get; set; }
        [DataMemberAttribute()] public System.Collections.Generic.Dictionary<string, CameraData> Cameras { get; set; }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContractAttribute(Name="CameraData", Namespace="http://schemas.datacontract.org/2004/07/OcularisTranscoderServiceLibrary")]
    public partial class CameraData : object, IExtensibleDataObject {
        public ExtensionDataObject ExtensionData { get; set; }
        [DataMemberAttribute()] public string Id { get; set; }
        [DataMemberAttribute()] public string Name { get; set; }
    }
}
