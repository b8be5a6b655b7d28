// Stands in, with Generated/, for the svcutil ONVIF proxy: the End of each search call as a
// method of its answer, which the search client hands to its call helper (written beside the
// generated partial classes).
namespace OnvifServicesLatest.Search
{
    public partial class EndSearchResponse1
    {
        public static EndSearchResponse1 Method(SearchPortChannel channel, System.IAsyncResult result) { return channel.EndEndSearch(result); }
    }

    public partial class FindEventsResponse1
    {
        public static FindEventsResponse1 Method(SearchPortChannel channel, System.IAsyncResult result) { return channel.EndFindEvents(result); }
    }

    public partial class FindMetadataResponse1
    {
        public static FindMetadataResponse1 Method(SearchPortChannel channel, System.IAsyncResult result) { return channel.EndFindMetadata(result); }
    }

    public partial class FindPTZPositionResponse1
    {
        public static FindPTZPositionResponse1 Method(SearchPortChannel channel, System.IAsyncResult result) { return channel.EndFindPTZPosition(result); }
    }

    public partial class FindRecordingsResponse1
    {
        public static FindRecordingsResponse1 Method(SearchPortChannel channel, System.IAsyncResult result) { return channel.EndFindRecordings(result); }
    }

    public partial class GetEventSearchResultsResponse1
    {
        public static GetEventSearchResultsResponse1 Method(SearchPortChannel channel, System.IAsyncResult result) { return channel.EndGetEventSearchResults(result); }
    }

    public partial class GetMediaAttributesResponse
    {
        public static GetMediaAttributesResponse Method(SearchPortChannel channel, System.IAsyncResult result) { return channel.EndGetMediaAttributes(result); }
    }

    public partial class GetMetadataSearchResultsResponse1
    {
        public static GetMetadataSearchResultsResponse1 Method(SearchPortChannel channel, System.IAsyncResult result) { return channel.EndGetMetadataSearchResults(result); }
    }

    public partial class GetPTZPositionSearchResultsResponse1
    {
        public static GetPTZPositionSearchResultsResponse1 Method(SearchPortChannel channel, System.IAsyncResult result) { return channel.EndGetPTZPositionSearchResults(result); }
    }

    public partial class GetRecordingInformationResponse1
    {
        public static GetRecordingInformationResponse1 Method(SearchPortChannel channel, System.IAsyncResult result) { return channel.EndGetRecordingInformation(result); }
    }

    public partial class GetRecordingSearchResultsResponse1
    {
        public static GetRecordingSearchResultsResponse1 Method(SearchPortChannel channel, System.IAsyncResult result) { return channel.EndGetRecordingSearchResults(result); }
    }

    public partial class GetRecordingSummaryResponse1
    {
        public static GetRecordingSummaryResponse1 Method(SearchPortChannel channel, System.IAsyncResult result) { return channel.EndGetRecordingSummary(result); }
    }

    public partial class GetSearchStateResponse1
    {
        public static GetSearchStateResponse1 Method(SearchPortChannel channel, System.IAsyncResult result) { return channel.EndGetSearchState(result); }
    }

    public partial class GetServiceCapabilitiesResponse1
    {
        public static GetServiceCapabilitiesResponse1 Method(SearchPortChannel channel, System.IAsyncResult result) { return channel.EndGetServiceCapabilities(result); }
    }

}
