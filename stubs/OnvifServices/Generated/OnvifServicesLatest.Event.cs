// Stands in for the svcutil proxy generated from the ONVIF WSDLs (namespace OnvifServicesLatest.Event).
// Written by stubs/OnvifServices/gen/gen.py from what the callers use; do not edit by hand.
namespace OnvifServicesLatest.Event
{
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", ConfigurationName="OnvifServicesLatest.Event.CreatePullPoint")]
    public interface ICreatePullPoint
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://docs.oasis-open.org/wsn/bw-2/CreatePullPoint/CreatePullPoint", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        CreatePullPointResponse1 CreatePullPoint(CreatePullPointRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://docs.oasis-open.org/wsn/bw-2/CreatePullPoint/CreatePullPoint", ReplyAction="*")]
        System.IAsyncResult BeginCreatePullPoint(CreatePullPointRequest request, System.AsyncCallback callback, object asyncState);

        CreatePullPointResponse1 EndCreatePullPoint(System.IAsyncResult result);

    }

    public interface CreatePullPointChannel : ICreatePullPoint, System.ServiceModel.IClientChannel { }

    public partial class CreatePullPointClient : System.ServiceModel.ClientBase<ICreatePullPoint>, ICreatePullPoint
    {
        public CreatePullPointClient() { }
        public CreatePullPointClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) { }
        public CreatePullPointResponse1 CreatePullPoint(CreatePullPointRequest request) { return base.Channel.CreatePullPoint(request); }
        public System.IAsyncResult BeginCreatePullPoint(CreatePullPointRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginCreatePullPoint(request, callback, asyncState); }
        public CreatePullPointResponse1 EndCreatePullPoint(System.IAsyncResult result) { return base.Channel.EndCreatePullPoint(result); }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://docs.oasis-open.org/wsn/b-2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", IsNullable=false)]
    public partial class CreatePullPoint
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CreatePullPointRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CreatePullPoint", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public CreatePullPoint CreatePullPoint;

        public CreatePullPointRequest() { }
        public CreatePullPointRequest(CreatePullPoint CreatePullPoint) { this.CreatePullPoint = CreatePullPoint; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://docs.oasis-open.org/wsn/b-2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", IsNullable=false)]
    public partial class CreatePullPointResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CreatePullPointResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CreatePullPointResponse", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public CreatePullPointResponse CreatePullPointResponse;

        public CreatePullPointResponse1() { }
        public CreatePullPointResponse1(CreatePullPointResponse value) { this.CreatePullPointResponse = value; }
    }

    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.onvif.org/ver10/events/wsdl", ConfigurationName="OnvifServicesLatest.Event.EventPortType")]
    public interface EventPortType
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/events/wsdl/CreatePullPointSubscription", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        CreatePullPointSubscriptionResponse1 CreatePullPointSubscription(CreatePullPointSubscriptionRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/events/wsdl/CreatePullPointSubscription", ReplyAction="*")]
        System.IAsyncResult BeginCreatePullPointSubscription(CreatePullPointSubscriptionRequest request, System.AsyncCallback callback, object asyncState);

        CreatePullPointSubscriptionResponse1 EndCreatePullPointSubscription(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/events/wsdl/GetEventProperties", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetEventPropertiesResponse1 GetEventProperties(GetEventPropertiesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/events/wsdl/GetEventProperties", ReplyAction="*")]
        System.IAsyncResult BeginGetEventProperties(GetEventPropertiesRequest request, System.AsyncCallback callback, object asyncState);

        GetEventPropertiesResponse1 EndGetEventProperties(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/events/wsdl/GetServiceCapabilities", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetServiceCapabilitiesResponse1 GetServiceCapabilities(GetServiceCapabilitiesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/events/wsdl/GetServiceCapabilities", ReplyAction="*")]
        System.IAsyncResult BeginGetServiceCapabilities(GetServiceCapabilitiesRequest request, System.AsyncCallback callback, object asyncState);

        GetServiceCapabilitiesResponse1 EndGetServiceCapabilities(System.IAsyncResult result);

    }

    public interface EventPortTypeChannel : EventPortType, System.ServiceModel.IClientChannel { }

    public partial class EventPortTypeClient : System.ServiceModel.ClientBase<EventPortType>, EventPortType
    {
        public EventPortTypeClient() { }
        public EventPortTypeClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) { }
        public CreatePullPointSubscriptionResponse1 CreatePullPointSubscription(CreatePullPointSubscriptionRequest request) { return base.Channel.CreatePullPointSubscription(request); }
        public System.IAsyncResult BeginCreatePullPointSubscription(CreatePullPointSubscriptionRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginCreatePullPointSubscription(request, callback, asyncState); }
        public CreatePullPointSubscriptionResponse1 EndCreatePullPointSubscription(System.IAsyncResult result) { return base.Channel.EndCreatePullPointSubscription(result); }
        public GetEventPropertiesResponse1 GetEventProperties(GetEventPropertiesRequest request) { return base.Channel.GetEventProperties(request); }
        public System.IAsyncResult BeginGetEventProperties(GetEventPropertiesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetEventProperties(request, callback, asyncState); }
        public GetEventPropertiesResponse1 EndGetEventProperties(System.IAsyncResult result) { return base.Channel.EndGetEventProperties(result); }
        public GetServiceCapabilitiesResponse1 GetServiceCapabilities(GetServiceCapabilitiesRequest request) { return base.Channel.GetServiceCapabilities(request); }
        public System.IAsyncResult BeginGetServiceCapabilities(GetServiceCapabilitiesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetServiceCapabilities(request, callback, asyncState); }
        public GetServiceCapabilitiesResponse1 EndGetServiceCapabilities(System.IAsyncResult result) { return base.Channel.EndGetServiceCapabilities(result); }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/events/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/events/wsdl", IsNullable=false)]
    public partial class CreatePullPointSubscription
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CreatePullPointSubscriptionRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CreatePullPointSubscription", Namespace="http://www.onvif.org/ver10/events/wsdl", Order=0)]
        public CreatePullPointSubscription CreatePullPointSubscription;

        public CreatePullPointSubscriptionRequest() { }
        public CreatePullPointSubscriptionRequest(CreatePullPointSubscription CreatePullPointSubscription) { this.CreatePullPointSubscription = CreatePullPointSubscription; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/events/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/events/wsdl", IsNullable=false)]
    public partial class CreatePullPointSubscriptionResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class CreatePullPointSubscriptionResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="CreatePullPointSubscriptionResponse", Namespace="http://www.onvif.org/ver10/events/wsdl", Order=0)]
        public CreatePullPointSubscriptionResponse CreatePullPointSubscriptionResponse;

        public CreatePullPointSubscriptionResponse1() { }
        public CreatePullPointSubscriptionResponse1(CreatePullPointSubscriptionResponse value) { this.CreatePullPointSubscriptionResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/events/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/events/wsdl", IsNullable=false)]
    public partial class GetEventProperties
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetEventPropertiesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetEventProperties", Namespace="http://www.onvif.org/ver10/events/wsdl", Order=0)]
        public GetEventProperties GetEventProperties;

        public GetEventPropertiesRequest() { }
        public GetEventPropertiesRequest(GetEventProperties GetEventProperties) { this.GetEventProperties = GetEventProperties; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/events/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/events/wsdl", IsNullable=false)]
    public partial class GetEventPropertiesResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetEventPropertiesResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetEventPropertiesResponse", Namespace="http://www.onvif.org/ver10/events/wsdl", Order=0)]
        public GetEventPropertiesResponse GetEventPropertiesResponse;

        public GetEventPropertiesResponse1() { }
        public GetEventPropertiesResponse1(GetEventPropertiesResponse value) { this.GetEventPropertiesResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/events/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/events/wsdl", IsNullable=false)]
    public partial class GetServiceCapabilities
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetServiceCapabilitiesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetServiceCapabilities", Namespace="http://www.onvif.org/ver10/events/wsdl", Order=0)]
        public GetServiceCapabilities GetServiceCapabilities;

        public GetServiceCapabilitiesRequest() { }
        public GetServiceCapabilitiesRequest(GetServiceCapabilities GetServiceCapabilities) { this.GetServiceCapabilities = GetServiceCapabilities; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/events/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/events/wsdl", IsNullable=false)]
    public partial class GetServiceCapabilitiesResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetServiceCapabilitiesResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetServiceCapabilitiesResponse", Namespace="http://www.onvif.org/ver10/events/wsdl", Order=0)]
        public GetServiceCapabilitiesResponse GetServiceCapabilitiesResponse;

        public GetServiceCapabilitiesResponse1() { }
        public GetServiceCapabilitiesResponse1(GetServiceCapabilitiesResponse value) { this.GetServiceCapabilitiesResponse = value; }
    }

    [System.ServiceModel.ServiceContractAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", ConfigurationName="OnvifServicesLatest.Event.NotificationConsumer")]
    public interface NotificationConsumer
    {
        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, Action="http://docs.oasis-open.org/wsn/bw-2/NotificationConsumer/Notify")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        void Notify(Notify1 request);

        [System.ServiceModel.OperationContractAttribute(IsOneWay=true, AsyncPattern=true, Action="http://docs.oasis-open.org/wsn/bw-2/NotificationConsumer/Notify")]
        System.IAsyncResult BeginNotify(Notify1 request, System.AsyncCallback callback, object asyncState);

        void EndNotify(System.IAsyncResult result);

    }

    public interface NotificationConsumerChannel : NotificationConsumer, System.ServiceModel.IClientChannel { }

    public partial class NotificationConsumerClient : System.ServiceModel.ClientBase<NotificationConsumer>, NotificationConsumer
    {
        public NotificationConsumerClient() { }
        public NotificationConsumerClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) { }
        public void Notify(Notify1 request) { base.Channel.Notify(request); }
        public System.IAsyncResult BeginNotify(Notify1 request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginNotify(request, callback, asyncState); }
        public void EndNotify(System.IAsyncResult result) { base.Channel.EndNotify(result); }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://docs.oasis-open.org/wsn/b-2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", IsNullable=false)]
    public partial class Notify
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class Notify1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Notify", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public Notify Notify;

        public Notify1() { }
        public Notify1(Notify Notify) { this.Notify = Notify; }
    }

    [System.ServiceModel.ServiceContractAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", ConfigurationName="OnvifServicesLatest.Event.NotificationProducer")]
    public interface NotificationProducer
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://docs.oasis-open.org/wsn/bw-2/NotificationProducer/GetCurrentMessage", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetCurrentMessageResponse1 GetCurrentMessage(GetCurrentMessageRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://docs.oasis-open.org/wsn/bw-2/NotificationProducer/GetCurrentMessage", ReplyAction="*")]
        System.IAsyncResult BeginGetCurrentMessage(GetCurrentMessageRequest request, System.AsyncCallback callback, object asyncState);

        GetCurrentMessageResponse1 EndGetCurrentMessage(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://docs.oasis-open.org/wsn/bw-2/NotificationProducer/Subscribe", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SubscribeResponse1 Subscribe(SubscribeRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://docs.oasis-open.org/wsn/bw-2/NotificationProducer/Subscribe", ReplyAction="*")]
        System.IAsyncResult BeginSubscribe(SubscribeRequest request, System.AsyncCallback callback, object asyncState);

        SubscribeResponse1 EndSubscribe(System.IAsyncResult result);

    }

    public interface NotificationProducerChannel : NotificationProducer, System.ServiceModel.IClientChannel { }

    public partial class NotificationProducerClient : System.ServiceModel.ClientBase<NotificationProducer>, NotificationProducer
    {
        public NotificationProducerClient() { }
        public NotificationProducerClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) { }
        public GetCurrentMessageResponse1 GetCurrentMessage(GetCurrentMessageRequest request) { return base.Channel.GetCurrentMessage(request); }
        public System.IAsyncResult BeginGetCurrentMessage(GetCurrentMessageRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetCurrentMessage(request, callback, asyncState); }
        public GetCurrentMessageResponse1 EndGetCurrentMessage(System.IAsyncResult result) { return base.Channel.EndGetCurrentMessage(result); }
        public SubscribeResponse1 Subscribe(SubscribeRequest request) { return base.Channel.Subscribe(request); }
        public System.IAsyncResult BeginSubscribe(SubscribeRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSubscribe(request, callback, asyncState); }
        public SubscribeResponse1 EndSubscribe(System.IAsyncResult result) { return base.Channel.EndSubscribe(result); }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://docs.oasis-open.org/wsn/b-2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", IsNullable=false)]
    public partial class GetCurrentMessage
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetCurrentMessageRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCurrentMessage", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public GetCurrentMessage GetCurrentMessage;

        public GetCurrentMessageRequest() { }
        public GetCurrentMessageRequest(GetCurrentMessage GetCurrentMessage) { this.GetCurrentMessage = GetCurrentMessage; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://docs.oasis-open.org/wsn/b-2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", IsNullable=false)]
    public partial class GetCurrentMessageResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetCurrentMessageResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetCurrentMessageResponse", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public GetCurrentMessageResponse GetCurrentMessageResponse;

        public GetCurrentMessageResponse1() { }
        public GetCurrentMessageResponse1(GetCurrentMessageResponse value) { this.GetCurrentMessageResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://docs.oasis-open.org/wsn/b-2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", IsNullable=false)]
    public partial class Subscribe
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SubscribeRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Subscribe", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public Subscribe Subscribe;

        public SubscribeRequest() { }
        public SubscribeRequest(Subscribe Subscribe) { this.Subscribe = Subscribe; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://docs.oasis-open.org/wsn/b-2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", IsNullable=false)]
    public partial class SubscribeResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SubscribeResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SubscribeResponse", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public SubscribeResponse SubscribeResponse;

        public SubscribeResponse1() { }
        public SubscribeResponse1(SubscribeResponse value) { this.SubscribeResponse = value; }
    }

    [System.ServiceModel.ServiceContractAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", ConfigurationName="OnvifServicesLatest.Event.PausableSubscriptionManager")]
    public interface PausableSubscriptionManager
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://docs.oasis-open.org/wsn/bw-2/PausableSubscriptionManager/PauseSubscription", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        PauseSubscriptionResponse1 PauseSubscription(PauseSubscriptionRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://docs.oasis-open.org/wsn/bw-2/PausableSubscriptionManager/PauseSubscription", ReplyAction="*")]
        System.IAsyncResult BeginPauseSubscription(PauseSubscriptionRequest request, System.AsyncCallback callback, object asyncState);

        PauseSubscriptionResponse1 EndPauseSubscription(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://docs.oasis-open.org/wsn/bw-2/PausableSubscriptionManager/Renew", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RenewResponse1 Renew(RenewRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://docs.oasis-open.org/wsn/bw-2/PausableSubscriptionManager/Renew", ReplyAction="*")]
        System.IAsyncResult BeginRenew(RenewRequest request, System.AsyncCallback callback, object asyncState);

        RenewResponse1 EndRenew(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://docs.oasis-open.org/wsn/bw-2/PausableSubscriptionManager/ResumeSubscription", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        ResumeSubscriptionResponse1 ResumeSubscription(ResumeSubscriptionRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://docs.oasis-open.org/wsn/bw-2/PausableSubscriptionManager/ResumeSubscription", ReplyAction="*")]
        System.IAsyncResult BeginResumeSubscription(ResumeSubscriptionRequest request, System.AsyncCallback callback, object asyncState);

        ResumeSubscriptionResponse1 EndResumeSubscription(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://docs.oasis-open.org/wsn/bw-2/PausableSubscriptionManager/Unsubscribe", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        UnsubscribeResponse1 Unsubscribe(UnsubscribeRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://docs.oasis-open.org/wsn/bw-2/PausableSubscriptionManager/Unsubscribe", ReplyAction="*")]
        System.IAsyncResult BeginUnsubscribe(UnsubscribeRequest request, System.AsyncCallback callback, object asyncState);

        UnsubscribeResponse1 EndUnsubscribe(System.IAsyncResult result);

    }

    public interface PausableSubscriptionManagerChannel : PausableSubscriptionManager, System.ServiceModel.IClientChannel { }

    public partial class PausableSubscriptionManagerClient : System.ServiceModel.ClientBase<PausableSubscriptionManager>, PausableSubscriptionManager
    {
        public PausableSubscriptionManagerClient() { }
        public PausableSubscriptionManagerClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) { }
        public PauseSubscriptionResponse1 PauseSubscription(PauseSubscriptionRequest request) { return base.Channel.PauseSubscription(request); }
        public System.IAsyncResult BeginPauseSubscription(PauseSubscriptionRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginPauseSubscription(request, callback, asyncState); }
        public PauseSubscriptionResponse1 EndPauseSubscription(System.IAsyncResult result) { return base.Channel.EndPauseSubscription(result); }
        public RenewResponse1 Renew(RenewRequest request) { return base.Channel.Renew(request); }
        public System.IAsyncResult BeginRenew(RenewRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginRenew(request, callback, asyncState); }
        public RenewResponse1 EndRenew(System.IAsyncResult result) { return base.Channel.EndRenew(result); }
        public ResumeSubscriptionResponse1 ResumeSubscription(ResumeSubscriptionRequest request) { return base.Channel.ResumeSubscription(request); }
        public System.IAsyncResult BeginResumeSubscription(ResumeSubscriptionRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginResumeSubscription(request, callback, asyncState); }
        public ResumeSubscriptionResponse1 EndResumeSubscription(System.IAsyncResult result) { return base.Channel.EndResumeSubscription(result); }
        public UnsubscribeResponse1 Unsubscribe(UnsubscribeRequest request) { return base.Channel.Unsubscribe(request); }
        public System.IAsyncResult BeginUnsubscribe(UnsubscribeRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginUnsubscribe(request, callback, asyncState); }
        public UnsubscribeResponse1 EndUnsubscribe(System.IAsyncResult result) { return base.Channel.EndUnsubscribe(result); }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://docs.oasis-open.org/wsn/b-2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", IsNullable=false)]
    public partial class PauseSubscription
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class PauseSubscriptionRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="PauseSubscription", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public PauseSubscription PauseSubscription;

        public PauseSubscriptionRequest() { }
        public PauseSubscriptionRequest(PauseSubscription PauseSubscription) { this.PauseSubscription = PauseSubscription; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://docs.oasis-open.org/wsn/b-2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", IsNullable=false)]
    public partial class PauseSubscriptionResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class PauseSubscriptionResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="PauseSubscriptionResponse", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public PauseSubscriptionResponse PauseSubscriptionResponse;

        public PauseSubscriptionResponse1() { }
        public PauseSubscriptionResponse1(PauseSubscriptionResponse value) { this.PauseSubscriptionResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://docs.oasis-open.org/wsn/b-2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", IsNullable=false)]
    public partial class Renew
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class RenewRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Renew", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public Renew Renew;

        public RenewRequest() { }
        public RenewRequest(Renew Renew) { this.Renew = Renew; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://docs.oasis-open.org/wsn/b-2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", IsNullable=false)]
    public partial class RenewResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class RenewResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="RenewResponse", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public RenewResponse RenewResponse;

        public RenewResponse1() { }
        public RenewResponse1(RenewResponse value) { this.RenewResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://docs.oasis-open.org/wsn/b-2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", IsNullable=false)]
    public partial class ResumeSubscription
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ResumeSubscriptionRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ResumeSubscription", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public ResumeSubscription ResumeSubscription;

        public ResumeSubscriptionRequest() { }
        public ResumeSubscriptionRequest(ResumeSubscription ResumeSubscription) { this.ResumeSubscription = ResumeSubscription; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://docs.oasis-open.org/wsn/b-2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", IsNullable=false)]
    public partial class ResumeSubscriptionResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class ResumeSubscriptionResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="ResumeSubscriptionResponse", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public ResumeSubscriptionResponse ResumeSubscriptionResponse;

        public ResumeSubscriptionResponse1() { }
        public ResumeSubscriptionResponse1(ResumeSubscriptionResponse value) { this.ResumeSubscriptionResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://docs.oasis-open.org/wsn/b-2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", IsNullable=false)]
    public partial class Unsubscribe
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class UnsubscribeRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="Unsubscribe", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public Unsubscribe Unsubscribe;

        public UnsubscribeRequest() { }
        public UnsubscribeRequest(Unsubscribe Unsubscribe) { this.Unsubscribe = Unsubscribe; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://docs.oasis-open.org/wsn/b-2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", IsNullable=false)]
    public partial class UnsubscribeResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class UnsubscribeResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="UnsubscribeResponse", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public UnsubscribeResponse UnsubscribeResponse;

        public UnsubscribeResponse1() { }
        public UnsubscribeResponse1(UnsubscribeResponse value) { this.UnsubscribeResponse = value; }
    }

    [System.ServiceModel.ServiceContractAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", ConfigurationName="OnvifServicesLatest.Event.PullPoint")]
    public interface PullPoint
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://docs.oasis-open.org/wsn/bw-2/PullPoint/DestroyPullPoint", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        DestroyPullPointResponse1 DestroyPullPoint(DestroyPullPointRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://docs.oasis-open.org/wsn/bw-2/PullPoint/DestroyPullPoint", ReplyAction="*")]
        System.IAsyncResult BeginDestroyPullPoint(DestroyPullPointRequest request, System.AsyncCallback callback, object asyncState);

        DestroyPullPointResponse1 EndDestroyPullPoint(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://docs.oasis-open.org/wsn/bw-2/PullPoint/GetMessages", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetMessagesResponse1 GetMessages(GetMessagesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://docs.oasis-open.org/wsn/bw-2/PullPoint/GetMessages", ReplyAction="*")]
        System.IAsyncResult BeginGetMessages(GetMessagesRequest request, System.AsyncCallback callback, object asyncState);

        GetMessagesResponse1 EndGetMessages(System.IAsyncResult result);

    }

    public interface PullPointChannel : PullPoint, System.ServiceModel.IClientChannel { }

    public partial class PullPointClient : System.ServiceModel.ClientBase<PullPoint>, PullPoint
    {
        public PullPointClient() { }
        public PullPointClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) { }
        public DestroyPullPointResponse1 DestroyPullPoint(DestroyPullPointRequest request) { return base.Channel.DestroyPullPoint(request); }
        public System.IAsyncResult BeginDestroyPullPoint(DestroyPullPointRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginDestroyPullPoint(request, callback, asyncState); }
        public DestroyPullPointResponse1 EndDestroyPullPoint(System.IAsyncResult result) { return base.Channel.EndDestroyPullPoint(result); }
        public GetMessagesResponse1 GetMessages(GetMessagesRequest request) { return base.Channel.GetMessages(request); }
        public System.IAsyncResult BeginGetMessages(GetMessagesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetMessages(request, callback, asyncState); }
        public GetMessagesResponse1 EndGetMessages(System.IAsyncResult result) { return base.Channel.EndGetMessages(result); }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://docs.oasis-open.org/wsn/b-2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", IsNullable=false)]
    public partial class DestroyPullPoint
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DestroyPullPointRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DestroyPullPoint", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public DestroyPullPoint DestroyPullPoint;

        public DestroyPullPointRequest() { }
        public DestroyPullPointRequest(DestroyPullPoint DestroyPullPoint) { this.DestroyPullPoint = DestroyPullPoint; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://docs.oasis-open.org/wsn/b-2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", IsNullable=false)]
    public partial class DestroyPullPointResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DestroyPullPointResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="DestroyPullPointResponse", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public DestroyPullPointResponse DestroyPullPointResponse;

        public DestroyPullPointResponse1() { }
        public DestroyPullPointResponse1(DestroyPullPointResponse value) { this.DestroyPullPointResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://docs.oasis-open.org/wsn/b-2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", IsNullable=false)]
    public partial class GetMessages
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetMessagesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetMessages", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public GetMessages GetMessages;

        public GetMessagesRequest() { }
        public GetMessagesRequest(GetMessages GetMessages) { this.GetMessages = GetMessages; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://docs.oasis-open.org/wsn/b-2")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", IsNullable=false)]
    public partial class GetMessagesResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetMessagesResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetMessagesResponse", Namespace="http://docs.oasis-open.org/wsn/b-2", Order=0)]
        public GetMessagesResponse GetMessagesResponse;

        public GetMessagesResponse1() { }
        public GetMessagesResponse1(GetMessagesResponse value) { this.GetMessagesResponse = value; }
    }

    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.onvif.org/ver10/events/wsdl", ConfigurationName="OnvifServicesLatest.Event.PullPointSubscription")]
    public interface PullPointSubscription
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/events/wsdl/PullMessages", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        PullMessagesResponse1 PullMessages(PullMessagesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/events/wsdl/PullMessages", ReplyAction="*")]
        System.IAsyncResult BeginPullMessages(PullMessagesRequest request, System.AsyncCallback callback, object asyncState);

        PullMessagesResponse1 EndPullMessages(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/events/wsdl/SetSynchronizationPoint", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        SetSynchronizationPointResponse1 SetSynchronizationPoint(SetSynchronizationPointRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/events/wsdl/SetSynchronizationPoint", ReplyAction="*")]
        System.IAsyncResult BeginSetSynchronizationPoint(SetSynchronizationPointRequest request, System.AsyncCallback callback, object asyncState);

        SetSynchronizationPointResponse1 EndSetSynchronizationPoint(System.IAsyncResult result);

    }

    public interface PullPointSubscriptionChannel : PullPointSubscription, System.ServiceModel.IClientChannel { }

    public partial class PullPointSubscriptionClient : System.ServiceModel.ClientBase<PullPointSubscription>, PullPointSubscription
    {
        public PullPointSubscriptionClient() { }
        public PullPointSubscriptionClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) { }
        public PullMessagesResponse1 PullMessages(PullMessagesRequest request) { return base.Channel.PullMessages(request); }
        public System.IAsyncResult BeginPullMessages(PullMessagesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginPullMessages(request, callback, asyncState); }
        public PullMessagesResponse1 EndPullMessages(System.IAsyncResult result) { return base.Channel.EndPullMessages(result); }
        public SetSynchronizationPointResponse1 SetSynchronizationPoint(SetSynchronizationPointRequest request) { return base.Channel.SetSynchronizationPoint(request); }
        public System.IAsyncResult BeginSetSynchronizationPoint(SetSynchronizationPointRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginSetSynchronizationPoint(request, callback, asyncState); }
        public SetSynchronizationPointResponse1 EndSetSynchronizationPoint(System.IAsyncResult result) { return base.Channel.EndSetSynchronizationPoint(result); }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/events/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/events/wsdl", IsNullable=false)]
    public partial class PullMessages
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class PullMessagesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="PullMessages", Namespace="http://www.onvif.org/ver10/events/wsdl", Order=0)]
        public PullMessages PullMessages;

        public PullMessagesRequest() { }
        public PullMessagesRequest(PullMessages PullMessages) { this.PullMessages = PullMessages; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/events/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/events/wsdl", IsNullable=false)]
    public partial class PullMessagesResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class PullMessagesResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="PullMessagesResponse", Namespace="http://www.onvif.org/ver10/events/wsdl", Order=0)]
        public PullMessagesResponse PullMessagesResponse;

        public PullMessagesResponse1() { }
        public PullMessagesResponse1(PullMessagesResponse value) { this.PullMessagesResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/events/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/events/wsdl", IsNullable=false)]
    public partial class SetSynchronizationPoint
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetSynchronizationPointRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetSynchronizationPoint", Namespace="http://www.onvif.org/ver10/events/wsdl", Order=0)]
        public SetSynchronizationPoint SetSynchronizationPoint;

        public SetSynchronizationPointRequest() { }
        public SetSynchronizationPointRequest(SetSynchronizationPoint SetSynchronizationPoint) { this.SetSynchronizationPoint = SetSynchronizationPoint; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/events/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/events/wsdl", IsNullable=false)]
    public partial class SetSynchronizationPointResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class SetSynchronizationPointResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="SetSynchronizationPointResponse", Namespace="http://www.onvif.org/ver10/events/wsdl", Order=0)]
        public SetSynchronizationPointResponse SetSynchronizationPointResponse;

        public SetSynchronizationPointResponse1() { }
        public SetSynchronizationPointResponse1(SetSynchronizationPointResponse value) { this.SetSynchronizationPointResponse = value; }
    }

    [System.ServiceModel.ServiceContractAttribute(Namespace="http://docs.oasis-open.org/wsn/b-2", ConfigurationName="OnvifServicesLatest.Event.SubscriptionManager")]
    public interface SubscriptionManager
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://docs.oasis-open.org/wsn/bw-2/SubscriptionManager/Renew", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        RenewResponse1 Renew(RenewRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://docs.oasis-open.org/wsn/bw-2/SubscriptionManager/Renew", ReplyAction="*")]
        System.IAsyncResult BeginRenew(RenewRequest request, System.AsyncCallback callback, object asyncState);

        RenewResponse1 EndRenew(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://docs.oasis-open.org/wsn/bw-2/SubscriptionManager/Unsubscribe", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        UnsubscribeResponse1 Unsubscribe(UnsubscribeRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://docs.oasis-open.org/wsn/bw-2/SubscriptionManager/Unsubscribe", ReplyAction="*")]
        System.IAsyncResult BeginUnsubscribe(UnsubscribeRequest request, System.AsyncCallback callback, object asyncState);

        UnsubscribeResponse1 EndUnsubscribe(System.IAsyncResult result);

    }

    public interface SubscriptionManagerChannel : SubscriptionManager, System.ServiceModel.IClientChannel { }

    public partial class SubscriptionManagerClient : System.ServiceModel.ClientBase<SubscriptionManager>, SubscriptionManager
    {
        public SubscriptionManagerClient() { }
        public SubscriptionManagerClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) { }
        public RenewResponse1 Renew(RenewRequest request) { return base.Channel.Renew(request); }
        public System.IAsyncResult BeginRenew(RenewRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginRenew(request, callback, asyncState); }
        public RenewResponse1 EndRenew(System.IAsyncResult result) { return base.Channel.EndRenew(result); }
        public UnsubscribeResponse1 Unsubscribe(UnsubscribeRequest request) { return base.Channel.Unsubscribe(request); }
        public System.IAsyncResult BeginUnsubscribe(UnsubscribeRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginUnsubscribe(request, callback, asyncState); }
        public UnsubscribeResponse1 EndUnsubscribe(System.IAsyncResult result) { return base.Channel.EndUnsubscribe(result); }
    }

}
