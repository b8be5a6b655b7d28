namespace OnSSIUnitDriver.OnSSIServiceReference {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="SessionType", Namespace="http://schemas.datacontract.org/2004/07/OcularisTranscoderServiceLibrary")]
    public enum SessionType : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        WebUser = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ChannelUser = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Channel = 2,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="OnSSIServiceReference.IChannelService")]
    public interface IChannelService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/Login", ReplyAction="http://tempuri.org/IChannelService/LoginResponse")]
        LoginResponse Login(LoginRequest credentials);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IChannelService/Login", ReplyAction="http://tempuri.org/IChannelService/LoginResponse")]
        System.IAsyncResult BeginLogin(LoginRequest credentials, System.AsyncCallback callback, object asyncState);
        
        LoginResponse EndLogin(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/Logout", ReplyAction="http://tempuri.org/IChannelService/LogoutResponse")]
        ServiceResponse Logout(string sessionToken);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IChannelService/Logout", ReplyAction="http://tempuri.org/IChannelService/LogoutResponse")]
        System.IAsyncResult BeginLogout(string sessionToken, System.AsyncCallback callback, object asyncState);
        
        ServiceResponse EndLogout(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/Heartbeat", ReplyAction="http://tempuri.org/IChannelService/HeartbeatResponse")]
        HeartbeatResponse Heartbeat(string sessionToken);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IChannelService/Heartbeat", ReplyAction="http://tempuri.org/IChannelService/HeartbeatResponse")]
        System.IAsyncResult BeginHeartbeat(string sessionToken, System.AsyncCallback callback, object asyncState);
        
        HeartbeatResponse EndHeartbeat(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/GetChannels", ReplyAction="http://tempuri.org/IChannelService/GetChannelsResponse")]
        GetChannelsResponse GetChannels(string sessionToken);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IChannelService/GetChannels", ReplyAction="http://tempuri.org/IChannelService/GetChannelsResponse")]
        System.IAsyncResult BeginGetChannels(string sessionToken, System.AsyncCallback callback, object asyncState);
        
        GetChannelsResponse EndGetChannels(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/SubscribeChannel", ReplyAction="http://tempuri.org/IChannelService/SubscribeChannelResponse")]
        SubscribeChannelResponse SubscribeChannel(ChannelRequest channelRequest);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IChannelService/SubscribeChannel", ReplyAction="http://tempuri.org/IChannelService/SubscribeChannelResponse")]
        System.IAsyncResult BeginSubscribeChannel(ChannelRequest channelRequest, System.AsyncCallback callback, object asyncState);
        
        SubscribeChannelResponse EndSubscribeChannel(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IChannelService/UnsubscribeChannel", ReplyAction="http://tempuri.org/IChannelService/UnsubscribeChannelResponse")]
        ServiceResponse UnsubscribeChannel(ChannelRequest channelRequest);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://tempuri.org/IChannelService/UnsubscribeChannel", ReplyAction="http://tempuri.org/IChannelService/UnsubscribeChannelResponse")]
        System.IAsyncResult BeginUnsubscribeChannel(ChannelRequest channelRequest, System.AsyncCallback callback, object asyncState);
        
        ServiceResponse EndUnsubscribeChannel(System.IAsyncResult result);
    }
}
