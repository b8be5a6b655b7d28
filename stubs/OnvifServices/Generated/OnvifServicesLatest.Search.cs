// Stands in for the svcutil proxy generated from the ONVIF WSDLs (namespace OnvifServicesLatest.Search).
// Written by stubs/OnvifServices/gen/gen.py from what the callers use; do not edit by hand.
namespace OnvifServicesLatest.Search
{
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.onvif.org/ver10/search/wsdl", ConfigurationName="OnvifServicesLatest.Search.SearchPort")]
    public interface SearchPort
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/search/wsdl/EndSearch", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        EndSearchResponse1 EndSearch(EndSearchRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/search/wsdl/EndSearch", ReplyAction="*")]
        System.IAsyncResult BeginEndSearch(EndSearchRequest request, System.AsyncCallback callback, object asyncState);

        EndSearchResponse1 EndEndSearch(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/search/wsdl/FindEvents", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        FindEventsResponse1 FindEvents(FindEventsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/search/wsdl/FindEvents", ReplyAction="*")]
        System.IAsyncResult BeginFindEvents(FindEventsRequest request, System.AsyncCallback callback, object asyncState);

        FindEventsResponse1 EndFindEvents(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/search/wsdl/FindMetadata", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        FindMetadataResponse1 FindMetadata(FindMetadataRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/search/wsdl/FindMetadata", ReplyAction="*")]
        System.IAsyncResult BeginFindMetadata(FindMetadataRequest request, System.AsyncCallback callback, object asyncState);

        FindMetadataResponse1 EndFindMetadata(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/search/wsdl/FindPTZPosition", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        FindPTZPositionResponse1 FindPTZPosition(FindPTZPositionRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/search/wsdl/FindPTZPosition", ReplyAction="*")]
        System.IAsyncResult BeginFindPTZPosition(FindPTZPositionRequest request, System.AsyncCallback callback, object asyncState);

        FindPTZPositionResponse1 EndFindPTZPosition(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/search/wsdl/FindRecordings", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        FindRecordingsResponse1 FindRecordings(FindRecordingsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/search/wsdl/FindRecordings", ReplyAction="*")]
        System.IAsyncResult BeginFindRecordings(FindRecordingsRequest request, System.AsyncCallback callback, object asyncState);

        FindRecordingsResponse1 EndFindRecordings(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/search/wsdl/GetEventSearchResults", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetEventSearchResultsResponse1 GetEventSearchResults(GetEventSearchResultsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/search/wsdl/GetEventSearchResults", ReplyAction="*")]
        System.IAsyncResult BeginGetEventSearchResults(GetEventSearchResultsRequest request, System.AsyncCallback callback, object asyncState);

        GetEventSearchResultsResponse1 EndGetEventSearchResults(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/search/wsdl/GetMediaAttributes", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetMediaAttributesResponse GetMediaAttributes(GetMediaAttributesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/search/wsdl/GetMediaAttributes", ReplyAction="*")]
        System.IAsyncResult BeginGetMediaAttributes(GetMediaAttributesRequest request, System.AsyncCallback callback, object asyncState);

        GetMediaAttributesResponse EndGetMediaAttributes(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/search/wsdl/GetMetadataSearchResults", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetMetadataSearchResultsResponse1 GetMetadataSearchResults(GetMetadataSearchResultsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/search/wsdl/GetMetadataSearchResults", ReplyAction="*")]
        System.IAsyncResult BeginGetMetadataSearchResults(GetMetadataSearchResultsRequest request, System.AsyncCallback callback, object asyncState);

        GetMetadataSearchResultsResponse1 EndGetMetadataSearchResults(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/search/wsdl/GetPTZPositionSearchResults", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetPTZPositionSearchResultsResponse1 GetPTZPositionSearchResults(GetPTZPositionSearchResultsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/search/wsdl/GetPTZPositionSearchResults", ReplyAction="*")]
        System.IAsyncResult BeginGetPTZPositionSearchResults(GetPTZPositionSearchResultsRequest request, System.AsyncCallback callback, object asyncState);

        GetPTZPositionSearchResultsResponse1 EndGetPTZPositionSearchResults(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/search/wsdl/GetRecordingInformation", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetRecordingInformationResponse1 GetRecordingInformation(GetRecordingInformationRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/search/wsdl/GetRecordingInformation", ReplyAction="*")]
        System.IAsyncResult BeginGetRecordingInformation(GetRecordingInformationRequest request, System.AsyncCallback callback, object asyncState);

        GetRecordingInformationResponse1 EndGetRecordingInformation(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/search/wsdl/GetRecordingSearchResults", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetRecordingSearchResultsResponse1 GetRecordingSearchResults(GetRecordingSearchResultsRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/search/wsdl/GetRecordingSearchResults", ReplyAction="*")]
        System.IAsyncResult BeginGetRecordingSearchResults(GetRecordingSearchResultsRequest request, System.AsyncCallback callback, object asyncState);

        GetRecordingSearchResultsResponse1 EndGetRecordingSearchResults(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/search/wsdl/GetRecordingSummary", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetRecordingSummaryResponse1 GetRecordingSummary(GetRecordingSummaryRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/search/wsdl/GetRecordingSummary", ReplyAction="*")]
        System.IAsyncResult BeginGetRecordingSummary(GetRecordingSummaryRequest request, System.AsyncCallback callback, object asyncState);

        GetRecordingSummaryResponse1 EndGetRecordingSummary(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/search/wsdl/GetSearchState", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetSearchStateResponse1 GetSearchState(GetSearchStateRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/search/wsdl/GetSearchState", ReplyAction="*")]
        System.IAsyncResult BeginGetSearchState(GetSearchStateRequest request, System.AsyncCallback callback, object asyncState);

        GetSearchStateResponse1 EndGetSearchState(System.IAsyncResult result);

        [System.ServiceModel.OperationContractAttribute(Action="http://www.onvif.org/ver10/search/wsdl/GetServiceCapabilities", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        GetServiceCapabilitiesResponse1 GetServiceCapabilities(GetServiceCapabilitiesRequest request);

        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://www.onvif.org/ver10/search/wsdl/GetServiceCapabilities", ReplyAction="*")]
        System.IAsyncResult BeginGetServiceCapabilities(GetServiceCapabilitiesRequest request, System.AsyncCallback callback, object asyncState);

        GetServiceCapabilitiesResponse1 EndGetServiceCapabilities(System.IAsyncResult result);

    }

    public interface SearchPortChannel : SearchPort, System.ServiceModel.IClientChannel { }

    public partial class SearchPortClient : System.ServiceModel.ClientBase<SearchPort>, SearchPort
    {
        public SearchPortClient() { }
        public SearchPortClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress) { }
        public EndSearchResponse1 EndSearch(EndSearchRequest request) { return base.Channel.EndSearch(request); }
        public System.IAsyncResult BeginEndSearch(EndSearchRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginEndSearch(request, callback, asyncState); }
        public EndSearchResponse1 EndEndSearch(System.IAsyncResult result) { return base.Channel.EndEndSearch(result); }
        public FindEventsResponse1 FindEvents(FindEventsRequest request) { return base.Channel.FindEvents(request); }
        public System.IAsyncResult BeginFindEvents(FindEventsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginFindEvents(request, callback, asyncState); }
        public FindEventsResponse1 EndFindEvents(System.IAsyncResult result) { return base.Channel.EndFindEvents(result); }
        public FindMetadataResponse1 FindMetadata(FindMetadataRequest request) { return base.Channel.FindMetadata(request); }
        public System.IAsyncResult BeginFindMetadata(FindMetadataRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginFindMetadata(request, callback, asyncState); }
        public FindMetadataResponse1 EndFindMetadata(System.IAsyncResult result) { return base.Channel.EndFindMetadata(result); }
        public FindPTZPositionResponse1 FindPTZPosition(FindPTZPositionRequest request) { return base.Channel.FindPTZPosition(request); }
        public System.IAsyncResult BeginFindPTZPosition(FindPTZPositionRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginFindPTZPosition(request, callback, asyncState); }
        public FindPTZPositionResponse1 EndFindPTZPosition(System.IAsyncResult result) { return base.Channel.EndFindPTZPosition(result); }
        public FindRecordingsResponse1 FindRecordings(FindRecordingsRequest request) { return base.Channel.FindRecordings(request); }
        public System.IAsyncResult BeginFindRecordings(FindRecordingsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginFindRecordings(request, callback, asyncState); }
        public FindRecordingsResponse1 EndFindRecordings(System.IAsyncResult result) { return base.Channel.EndFindRecordings(result); }
        public GetEventSearchResultsResponse1 GetEventSearchResults(GetEventSearchResultsRequest request) { return base.Channel.GetEventSearchResults(request); }
        public System.IAsyncResult BeginGetEventSearchResults(GetEventSearchResultsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetEventSearchResults(request, callback, asyncState); }
        public GetEventSearchResultsResponse1 EndGetEventSearchResults(System.IAsyncResult result) { return base.Channel.EndGetEventSearchResults(result); }
        public GetMediaAttributesResponse GetMediaAttributes(GetMediaAttributesRequest request) { return base.Channel.GetMediaAttributes(request); }
        public System.IAsyncResult BeginGetMediaAttributes(GetMediaAttributesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetMediaAttributes(request, callback, asyncState); }
        public GetMediaAttributesResponse EndGetMediaAttributes(System.IAsyncResult result) { return base.Channel.EndGetMediaAttributes(result); }
        public GetMetadataSearchResultsResponse1 GetMetadataSearchResults(GetMetadataSearchResultsRequest request) { return base.Channel.GetMetadataSearchResults(request); }
        public System.IAsyncResult BeginGetMetadataSearchResults(GetMetadataSearchResultsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetMetadataSearchResults(request, callback, asyncState); }
        public GetMetadataSearchResultsResponse1 EndGetMetadataSearchResults(System.IAsyncResult result) { return base.Channel.EndGetMetadataSearchResults(result); }
        public GetPTZPositionSearchResultsResponse1 GetPTZPositionSearchResults(GetPTZPositionSearchResultsRequest request) { return base.Channel.GetPTZPositionSearchResults(request); }
        public System.IAsyncResult BeginGetPTZPositionSearchResults(GetPTZPositionSearchResultsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetPTZPositionSearchResults(request, callback, asyncState); }
        public GetPTZPositionSearchResultsResponse1 EndGetPTZPositionSearchResults(System.IAsyncResult result) { return base.Channel.EndGetPTZPositionSearchResults(result); }
        public GetRecordingInformationResponse1 GetRecordingInformation(GetRecordingInformationRequest request) { return base.Channel.GetRecordingInformation(request); }
        public System.IAsyncResult BeginGetRecordingInformation(GetRecordingInformationRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetRecordingInformation(request, callback, asyncState); }
        public GetRecordingInformationResponse1 EndGetRecordingInformation(System.IAsyncResult result) { return base.Channel.EndGetRecordingInformation(result); }
        public GetRecordingSearchResultsResponse1 GetRecordingSearchResults(GetRecordingSearchResultsRequest request) { return base.Channel.GetRecordingSearchResults(request); }
        public System.IAsyncResult BeginGetRecordingSearchResults(GetRecordingSearchResultsRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetRecordingSearchResults(request, callback, asyncState); }
        public GetRecordingSearchResultsResponse1 EndGetRecordingSearchResults(System.IAsyncResult result) { return base.Channel.EndGetRecordingSearchResults(result); }
        public GetRecordingSummaryResponse1 GetRecordingSummary(GetRecordingSummaryRequest request) { return base.Channel.GetRecordingSummary(request); }
        public System.IAsyncResult BeginGetRecordingSummary(GetRecordingSummaryRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetRecordingSummary(request, callback, asyncState); }
        public GetRecordingSummaryResponse1 EndGetRecordingSummary(System.IAsyncResult result) { return base.Channel.EndGetRecordingSummary(result); }
        public GetSearchStateResponse1 GetSearchState(GetSearchStateRequest request) { return base.Channel.GetSearchState(request); }
        public System.IAsyncResult BeginGetSearchState(GetSearchStateRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetSearchState(request, callback, asyncState); }
        public GetSearchStateResponse1 EndGetSearchState(System.IAsyncResult result) { return base.Channel.EndGetSearchState(result); }
        public GetServiceCapabilitiesResponse1 GetServiceCapabilities(GetServiceCapabilitiesRequest request) { return base.Channel.GetServiceCapabilities(request); }
        public System.IAsyncResult BeginGetServiceCapabilities(GetServiceCapabilitiesRequest request, System.AsyncCallback callback, object asyncState) { return base.Channel.BeginGetServiceCapabilities(request, callback, asyncState); }
        public GetServiceCapabilitiesResponse1 EndGetServiceCapabilities(System.IAsyncResult result) { return base.Channel.EndGetServiceCapabilities(result); }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/search/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/search/wsdl", IsNullable=false)]
    public partial class EndSearch
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class EndSearchRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="EndSearch", Namespace="http://www.onvif.org/ver10/search/wsdl", Order=0)]
        public EndSearch EndSearch;

        public EndSearchRequest() { }
        public EndSearchRequest(EndSearch EndSearch) { this.EndSearch = EndSearch; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/search/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/search/wsdl", IsNullable=false)]
    public partial class EndSearchResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class EndSearchResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="EndSearchResponse", Namespace="http://www.onvif.org/ver10/search/wsdl", Order=0)]
        public EndSearchResponse EndSearchResponse;

        public EndSearchResponse1() { }
        public EndSearchResponse1(EndSearchResponse value) { this.EndSearchResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/search/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/search/wsdl", IsNullable=false)]
    public partial class FindEvents
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class FindEventsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FindEvents", Namespace="http://www.onvif.org/ver10/search/wsdl", Order=0)]
        public FindEvents FindEvents;

        public FindEventsRequest() { }
        public FindEventsRequest(FindEvents FindEvents) { this.FindEvents = FindEvents; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/search/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/search/wsdl", IsNullable=false)]
    public partial class FindEventsResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class FindEventsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FindEventsResponse", Namespace="http://www.onvif.org/ver10/search/wsdl", Order=0)]
        public FindEventsResponse FindEventsResponse;

        public FindEventsResponse1() { }
        public FindEventsResponse1(FindEventsResponse value) { this.FindEventsResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/search/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/search/wsdl", IsNullable=false)]
    public partial class FindMetadata
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class FindMetadataRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FindMetadata", Namespace="http://www.onvif.org/ver10/search/wsdl", Order=0)]
        public FindMetadata FindMetadata;

        public FindMetadataRequest() { }
        public FindMetadataRequest(FindMetadata FindMetadata) { this.FindMetadata = FindMetadata; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/search/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/search/wsdl", IsNullable=false)]
    public partial class FindMetadataResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class FindMetadataResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FindMetadataResponse", Namespace="http://www.onvif.org/ver10/search/wsdl", Order=0)]
        public FindMetadataResponse FindMetadataResponse;

        public FindMetadataResponse1() { }
        public FindMetadataResponse1(FindMetadataResponse value) { this.FindMetadataResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/search/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/search/wsdl", IsNullable=false)]
    public partial class FindPTZPosition
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class FindPTZPositionRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FindPTZPosition", Namespace="http://www.onvif.org/ver10/search/wsdl", Order=0)]
        public FindPTZPosition FindPTZPosition;

        public FindPTZPositionRequest() { }
        public FindPTZPositionRequest(FindPTZPosition FindPTZPosition) { this.FindPTZPosition = FindPTZPosition; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/search/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/search/wsdl", IsNullable=false)]
    public partial class FindPTZPositionResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class FindPTZPositionResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FindPTZPositionResponse", Namespace="http://www.onvif.org/ver10/search/wsdl", Order=0)]
        public FindPTZPositionResponse FindPTZPositionResponse;

        public FindPTZPositionResponse1() { }
        public FindPTZPositionResponse1(FindPTZPositionResponse value) { this.FindPTZPositionResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/search/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/search/wsdl", IsNullable=false)]
    public partial class FindRecordings
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class FindRecordingsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FindRecordings", Namespace="http://www.onvif.org/ver10/search/wsdl", Order=0)]
        public FindRecordings FindRecordings;

        public FindRecordingsRequest() { }
        public FindRecordingsRequest(FindRecordings FindRecordings) { this.FindRecordings = FindRecordings; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/search/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/search/wsdl", IsNullable=false)]
    public partial class FindRecordingsResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class FindRecordingsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="FindRecordingsResponse", Namespace="http://www.onvif.org/ver10/search/wsdl", Order=0)]
        public FindRecordingsResponse FindRecordingsResponse;

        public FindRecordingsResponse1() { }
        public FindRecordingsResponse1(FindRecordingsResponse value) { this.FindRecordingsResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/search/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/search/wsdl", IsNullable=false)]
    public partial class GetEventSearchResults
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetEventSearchResultsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetEventSearchResults", Namespace="http://www.onvif.org/ver10/search/wsdl", Order=0)]
        public GetEventSearchResults GetEventSearchResults;

        public GetEventSearchResultsRequest() { }
        public GetEventSearchResultsRequest(GetEventSearchResults GetEventSearchResults) { this.GetEventSearchResults = GetEventSearchResults; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/search/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/search/wsdl", IsNullable=false)]
    public partial class GetEventSearchResultsResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetEventSearchResultsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetEventSearchResultsResponse", Namespace="http://www.onvif.org/ver10/search/wsdl", Order=0)]
        public GetEventSearchResultsResponse GetEventSearchResultsResponse;

        public GetEventSearchResultsResponse1() { }
        public GetEventSearchResultsResponse1(GetEventSearchResultsResponse value) { this.GetEventSearchResultsResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/search/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/search/wsdl", IsNullable=false)]
    public partial class GetMediaAttributes
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetMediaAttributesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetMediaAttributes", Namespace="http://www.onvif.org/ver10/search/wsdl", Order=0)]
        public GetMediaAttributes GetMediaAttributes;

        public GetMediaAttributesRequest() { }
        public GetMediaAttributesRequest(GetMediaAttributes GetMediaAttributes) { this.GetMediaAttributes = GetMediaAttributes; }
    }

    [System.ServiceModel.MessageContractAttribute(WrapperName="GetMediaAttributesResponse", WrapperNamespace="http://www.onvif.org/ver10/search/wsdl", IsWrapped=true)]
    public partial class GetMediaAttributesResponse
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="MediaAttributes", Namespace="http://www.onvif.org/ver10/search/wsdl", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("MediaAttributes")]
        public MediaAttributes[] GetMediaAttributesResponse1;
        public GetMediaAttributesResponse() { }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/search/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/search/wsdl", IsNullable=false)]
    public partial class GetMetadataSearchResults
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetMetadataSearchResultsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetMetadataSearchResults", Namespace="http://www.onvif.org/ver10/search/wsdl", Order=0)]
        public GetMetadataSearchResults GetMetadataSearchResults;

        public GetMetadataSearchResultsRequest() { }
        public GetMetadataSearchResultsRequest(GetMetadataSearchResults GetMetadataSearchResults) { this.GetMetadataSearchResults = GetMetadataSearchResults; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/search/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/search/wsdl", IsNullable=false)]
    public partial class GetMetadataSearchResultsResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetMetadataSearchResultsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetMetadataSearchResultsResponse", Namespace="http://www.onvif.org/ver10/search/wsdl", Order=0)]
        public GetMetadataSearchResultsResponse GetMetadataSearchResultsResponse;

        public GetMetadataSearchResultsResponse1() { }
        public GetMetadataSearchResultsResponse1(GetMetadataSearchResultsResponse value) { this.GetMetadataSearchResultsResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/search/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/search/wsdl", IsNullable=false)]
    public partial class GetPTZPositionSearchResults
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetPTZPositionSearchResultsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetPTZPositionSearchResults", Namespace="http://www.onvif.org/ver10/search/wsdl", Order=0)]
        public GetPTZPositionSearchResults GetPTZPositionSearchResults;

        public GetPTZPositionSearchResultsRequest() { }
        public GetPTZPositionSearchResultsRequest(GetPTZPositionSearchResults GetPTZPositionSearchResults) { this.GetPTZPositionSearchResults = GetPTZPositionSearchResults; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/search/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/search/wsdl", IsNullable=false)]
    public partial class GetPTZPositionSearchResultsResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetPTZPositionSearchResultsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetPTZPositionSearchResultsResponse", Namespace="http://www.onvif.org/ver10/search/wsdl", Order=0)]
        public GetPTZPositionSearchResultsResponse GetPTZPositionSearchResultsResponse;

        public GetPTZPositionSearchResultsResponse1() { }
        public GetPTZPositionSearchResultsResponse1(GetPTZPositionSearchResultsResponse value) { this.GetPTZPositionSearchResultsResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/search/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/search/wsdl", IsNullable=false)]
    public partial class GetRecordingInformation
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetRecordingInformationRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetRecordingInformation", Namespace="http://www.onvif.org/ver10/search/wsdl", Order=0)]
        public GetRecordingInformation GetRecordingInformation;

        public GetRecordingInformationRequest() { }
        public GetRecordingInformationRequest(GetRecordingInformation GetRecordingInformation) { this.GetRecordingInformation = GetRecordingInformation; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/search/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/search/wsdl", IsNullable=false)]
    public partial class GetRecordingInformationResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetRecordingInformationResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetRecordingInformationResponse", Namespace="http://www.onvif.org/ver10/search/wsdl", Order=0)]
        public GetRecordingInformationResponse GetRecordingInformationResponse;

        public GetRecordingInformationResponse1() { }
        public GetRecordingInformationResponse1(GetRecordingInformationResponse value) { this.GetRecordingInformationResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/search/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/search/wsdl", IsNullable=false)]
    public partial class GetRecordingSearchResults
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetRecordingSearchResultsRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetRecordingSearchResults", Namespace="http://www.onvif.org/ver10/search/wsdl", Order=0)]
        public GetRecordingSearchResults GetRecordingSearchResults;

        public GetRecordingSearchResultsRequest() { }
        public GetRecordingSearchResultsRequest(GetRecordingSearchResults GetRecordingSearchResults) { this.GetRecordingSearchResults = GetRecordingSearchResults; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/search/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/search/wsdl", IsNullable=false)]
    public partial class GetRecordingSearchResultsResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetRecordingSearchResultsResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetRecordingSearchResultsResponse", Namespace="http://www.onvif.org/ver10/search/wsdl", Order=0)]
        public GetRecordingSearchResultsResponse GetRecordingSearchResultsResponse;

        public GetRecordingSearchResultsResponse1() { }
        public GetRecordingSearchResultsResponse1(GetRecordingSearchResultsResponse value) { this.GetRecordingSearchResultsResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/search/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/search/wsdl", IsNullable=false)]
    public partial class GetRecordingSummary
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetRecordingSummaryRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetRecordingSummary", Namespace="http://www.onvif.org/ver10/search/wsdl", Order=0)]
        public GetRecordingSummary GetRecordingSummary;

        public GetRecordingSummaryRequest() { }
        public GetRecordingSummaryRequest(GetRecordingSummary GetRecordingSummary) { this.GetRecordingSummary = GetRecordingSummary; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/search/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/search/wsdl", IsNullable=false)]
    public partial class GetRecordingSummaryResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetRecordingSummaryResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetRecordingSummaryResponse", Namespace="http://www.onvif.org/ver10/search/wsdl", Order=0)]
        public GetRecordingSummaryResponse GetRecordingSummaryResponse;

        public GetRecordingSummaryResponse1() { }
        public GetRecordingSummaryResponse1(GetRecordingSummaryResponse value) { this.GetRecordingSummaryResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/search/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/search/wsdl", IsNullable=false)]
    public partial class GetSearchState
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetSearchStateRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetSearchState", Namespace="http://www.onvif.org/ver10/search/wsdl", Order=0)]
        public GetSearchState GetSearchState;

        public GetSearchStateRequest() { }
        public GetSearchStateRequest(GetSearchState GetSearchState) { this.GetSearchState = GetSearchState; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/search/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/search/wsdl", IsNullable=false)]
    public partial class GetSearchStateResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetSearchStateResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetSearchStateResponse", Namespace="http://www.onvif.org/ver10/search/wsdl", Order=0)]
        public GetSearchStateResponse GetSearchStateResponse;

        public GetSearchStateResponse1() { }
        public GetSearchStateResponse1(GetSearchStateResponse value) { this.GetSearchStateResponse = value; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/search/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/search/wsdl", IsNullable=false)]
    public partial class GetServiceCapabilities
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetServiceCapabilitiesRequest
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetServiceCapabilities", Namespace="http://www.onvif.org/ver10/search/wsdl", Order=0)]
        public GetServiceCapabilities GetServiceCapabilities;

        public GetServiceCapabilitiesRequest() { }
        public GetServiceCapabilitiesRequest(GetServiceCapabilities GetServiceCapabilities) { this.GetServiceCapabilities = GetServiceCapabilities; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/search/wsdl")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/search/wsdl", IsNullable=false)]
    public partial class GetServiceCapabilitiesResponse
    {
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class GetServiceCapabilitiesResponse1
    {
        [System.ServiceModel.MessageBodyMemberAttribute(Name="GetServiceCapabilitiesResponse", Namespace="http://www.onvif.org/ver10/search/wsdl", Order=0)]
        public GetServiceCapabilitiesResponse GetServiceCapabilitiesResponse;

        public GetServiceCapabilitiesResponse1() { }
        public GetServiceCapabilitiesResponse1(GetServiceCapabilitiesResponse value) { this.GetServiceCapabilitiesResponse = value; }
    }

}
