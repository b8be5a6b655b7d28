// Stands in, with Generated/, for the svcutil ONVIF proxy: the Search and Replay data types and
// message members that 032 ONVIFProfileG reads and writes (onvif.xsd, search.wsdl, replay.wsdl),
// in the generated style.
namespace OnvifServicesLatest
{
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class RecordingSummary
    {
        [System.Xml.Serialization.XmlElementAttribute("DataFrom", Order=0)]
        public System.DateTime DataFrom { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DataUntil", Order=1)]
        public System.DateTime DataUntil { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("NumberRecordings", Order=2)]
        public int NumberRecordings { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class SourceReference
    {
        /// <summary>
        /// The schema's Type attribute is not declared here, so it is neither read nor written.
        /// That attribute names what kind of source the token refers to and has a default.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Token", Order=0)]
        public string Token { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class SearchScope
    {
        /// <summary>
        /// IncludedSources, the schema's first SearchScope element, is not declared, so a scope
        /// built from this stub can name recordings but not sources.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("IncludedRecordings", Order=0)]
        public string[] IncludedRecordings { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("RecordingInformationFilter", Order=1)]
        public string RecordingInformationFilter { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum SearchState
    {
        Queued,
        Searching,
        Completed,
        Unknown,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public enum RecordingStatus
    {
        Initiated,
        Recording,
        Stopped,
        Removing,
        Removed,
        Unknown,
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class TrackInformation
    {
        /// <summary>
        /// TrackType and Description are not declared, so a track's type cannot be read from a
        /// search result. The schema places both between TrackToken and DataFrom.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("TrackToken", Order=0)]
        public string TrackToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DataFrom", Order=1)]
        public System.DateTime DataFrom { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("DataTo", Order=2)]
        public System.DateTime DataTo { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class RecordingInformation
    {
        /// <summary>
        /// The schema's Source and Content elements of RecordingInformation are not declared here,
        /// so a search result gives neither the recording's source nor its content description.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("RecordingToken", Order=0)]
        public string RecordingToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("EarliestRecording", Order=1)]
        public System.DateTime EarliestRecording { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EarliestRecordingSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("LatestRecording", Order=2)]
        public System.DateTime LatestRecording { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LatestRecordingSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Track", Order=3)]
        public TrackInformation[] Track { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("RecordingStatus", Order=4)]
        public RecordingStatus RecordingStatus { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class FindRecordingResultList
    {
        [System.Xml.Serialization.XmlElementAttribute("SearchState", Order=0)]
        public SearchState SearchState { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("RecordingInformation", Order=1)]
        public RecordingInformation[] RecordingInformation { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class FindEventResult
    {
        [System.Xml.Serialization.XmlElementAttribute("RecordingToken", Order=0)]
        public string RecordingToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("TrackToken", Order=1)]
        public string TrackToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Time", Order=2)]
        public System.DateTime Time { get; set; }
        /// <summary>
        /// The schema's StartStateEvent flag that follows Event is not declared, so a start-state
        /// result asked for through IncludeStartState cannot be told apart from a recorded event.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Event", Order=3)]
        public NotificationMessageHolderType Event { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class FindEventResultList
    {
        [System.Xml.Serialization.XmlElementAttribute("SearchState", Order=0)]
        public SearchState SearchState { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Result", Order=1)]
        public FindEventResult[] Result { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class EventFilter : FilterType
    {
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class ItemListSimpleItem
    {
        [System.Xml.Serialization.XmlAttributeAttribute("Name")]
        public string Name { get; set; }
        [System.Xml.Serialization.XmlAttributeAttribute("Value")]
        public string Value { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.onvif.org/ver10/schema")]
    public partial class ItemList
    {
        /// <summary>
        /// Only SimpleItem entries are declared. The ElementItem entries that the schema also
        /// allows in an ItemList are dropped when a message is read.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("SimpleItem", Order=0)]
        public ItemListSimpleItem[] SimpleItem { get; set; }
    }

    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.onvif.org/ver10/schema")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.onvif.org/ver10/schema", IsNullable=false)]
    public partial class Message
    {
        /// <summary>
        /// The schema's UtcTime and PropertyOperation attributes of Message are not declared. An
        /// event read through this stub therefore carries neither its time nor whether it was
        /// initialized, changed or deleted.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("Source", Order=0)]
        public ItemList Source { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Key", Order=1)]
        public ItemList Key { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Data", Order=2)]
        public ItemList Data { get; set; }
    }
}

namespace OnvifServicesLatest.Search
{
    public partial class GetRecordingSummaryResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("Summary", Order=0)]
        public RecordingSummary Summary { get; set; }
    }

    public partial class FindRecordings
    {
        [System.Xml.Serialization.XmlElementAttribute("Scope", Order=0)]
        public SearchScope Scope { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("MaxMatches", Order=1)]
        public int MaxMatches { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaxMatchesSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("KeepAliveTime", Order=2)]
        public string KeepAliveTime { get; set; }
    }

    public partial class FindRecordingsResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("SearchToken", Order=0)]
        public string SearchToken { get; set; }
    }

    public partial class GetRecordingSearchResults
    {
        [System.Xml.Serialization.XmlElementAttribute("SearchToken", Order=0)]
        public string SearchToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("MinResults", Order=1)]
        public int MinResults { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MinResultsSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("MaxResults", Order=2)]
        public int MaxResults { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaxResultsSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("WaitTime", Order=3)]
        public string WaitTime { get; set; }
    }

    public partial class GetRecordingSearchResultsResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("ResultList", Order=0)]
        public FindRecordingResultList ResultList { get; set; }
    }

    public partial class FindEvents
    {
        [System.Xml.Serialization.XmlElementAttribute("StartPoint", Order=0)]
        public System.DateTime StartPoint { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("EndPoint", Order=1)]
        public System.DateTime EndPoint { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EndPointSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("Scope", Order=2)]
        public SearchScope Scope { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("SearchFilter", Order=3)]
        public EventFilter SearchFilter { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("IncludeStartState", Order=4)]
        public bool IncludeStartState { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("MaxMatches", Order=5)]
        public int MaxMatches { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaxMatchesSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("KeepAliveTime", Order=6)]
        public string KeepAliveTime { get; set; }
    }

    public partial class FindEventsResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("SearchToken", Order=0)]
        public string SearchToken { get; set; }
    }

    public partial class GetEventSearchResults
    {
        [System.Xml.Serialization.XmlElementAttribute("SearchToken", Order=0)]
        public string SearchToken { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("MinResults", Order=1)]
        public int MinResults { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MinResultsSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("MaxResults", Order=2)]
        public int MaxResults { get; set; }
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaxResultsSpecified { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("WaitTime", Order=3)]
        public string WaitTime { get; set; }
    }

    public partial class GetEventSearchResultsResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("ResultList", Order=0)]
        public FindEventResultList ResultList { get; set; }
    }

    public partial class EndSearch
    {
        [System.Xml.Serialization.XmlElementAttribute("SearchToken", Order=0)]
        public string SearchToken { get; set; }
    }
}

namespace OnvifServicesLatest.Replay
{
    public partial class GetReplayUri
    {
        [System.Xml.Serialization.XmlElementAttribute("StreamSetup", Order=0)]
        public StreamSetup StreamSetup { get; set; }
        [System.Xml.Serialization.XmlElementAttribute("RecordingToken", Order=1)]
        public string RecordingToken { get; set; }
    }

    public partial class GetReplayUriResponse
    {
        [System.Xml.Serialization.XmlElementAttribute("Uri", Order=0)]
        public string Uri { get; set; }
    }
}
