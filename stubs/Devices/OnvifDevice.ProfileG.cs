// Stand-in for an ONVIF camera, continued: the Profile G search and replay services (one recording
// with one video track, recorded from two hours to one hour ago) and, when asked, the capabilities
// GetServices lists for each service (and the media service's own GetServiceCapabilities), and the
// media profiles' multicast start and stop. Search and replay, and the capabilities, are on unless
// Recordings or ServiceCapabilities is cleared.
using System;
using System.Linq;
using System.Xml.Linq;

namespace Devices
{
    public sealed partial class OnvifDevice
    {
        public static readonly XNamespace Tse = "http://www.onvif.org/ver10/search/wsdl";
        public static readonly XNamespace Trp = "http://www.onvif.org/ver10/replay/wsdl";

        /// <summary>Serves Search and Replay (and lists them in GetServices); on by default.</summary>
        public bool Recordings = true;
        /// <summary>GetServices with IncludeCapability answers each service's Capabilities (as ONVIF asks; on by default).</summary>
        public bool ServiceCapabilities = true;
        /// <summary>SystemReboot requests taken.</summary>
        public int Reboots;
        public string RecordingToken = "rec0", TrackToken = "video0";
        public DateTime RecordingFrom = DateTime.UtcNow.AddHours(-2), RecordingUntil = DateTime.UtcNow.AddHours(-1);

        private XElement ProfileGServices(XElement response, XElement request)
        {
            if (Recordings)
                response.Add(Service(Tse.NamespaceName, "onvif/search_service", 2, 40), Service(Trp.NamespaceName, "onvif/replay_service", 2, 40));
            if (ServiceCapabilities && (string)request.Element(Tds + "IncludeCapability") == "true")
                foreach (var service in response.Elements(Tds + "Service"))
                {
                    XNamespace ns = (string)service.Element(Tds + "Namespace");
                    var capabilities = ns == Trt ? MediaServiceCapabilities() : new XElement(ns + "Capabilities");
                    service.Element(Tds + "XAddr").AddAfterSelf(new XElement(Tds + "Capabilities", capabilities));
                }
            return response;
        }

        /// <summary>The profiles multicasting now (Start/StopMulticastStreaming).</summary>
        public readonly System.Collections.Generic.HashSet<string> Multicasting = new System.Collections.Generic.HashSet<string>();

        private XElement Multicast(string op, XElement request)
        {
            var profile = (string)request.Element(Trt + "ProfileToken");
            // The profile token is not looked up, so an unknown or missing token still succeeds,
            // whereas an ONVIF device answers a NoProfile fault.
            if (op == "StartMulticastStreaming")
                Multicasting.Add(profile);
            else
                Multicasting.Remove(profile);
            return new XElement(Trt + op + "Response");
        }

        private static XElement MediaServiceCapabilities()
        {
            return new XElement(Trt + "Capabilities", new XElement(Trt + "ProfileCapabilities", new XAttribute("MaximumNumberOfProfiles", 4)),
                new XElement(Trt + "StreamingCapabilities", new XAttribute("RTP_TCP", true), new XAttribute("RTP_RTSP_TCP", true)));
        }

        private XElement RecordingOperation(string op, XElement request)
        {
            switch (op)
            {
                case "GetRecordingSummary":
                    return new XElement(Tse + "GetRecordingSummaryResponse", new XElement(Tse + "Summary",
                        new XElement(Tt + "DataFrom", XmlTime(RecordingFrom)), new XElement(Tt + "DataUntil", XmlTime(RecordingUntil)),
                        new XElement(Tt + "NumberRecordings", 1)));
                case "FindRecordings":
                case "FindEvents":
                    return new XElement(Tse + op + "Response", new XElement(Tse + "SearchToken", op == "FindEvents" ? "events0" : "search0"));
                case "GetRecordingSearchResults":
                    // The same completed result with the one recording comes back on every call,
                    // whatever the search token or scope, whereas an ONVIF device gives a search's
                    // results once and faults on a token it does not know.
                    return new XElement(Tse + "GetRecordingSearchResultsResponse", new XElement(Tse + "ResultList",
                        new XElement(Tt + "SearchState", "Completed"),
                        new XElement(Tt + "RecordingInformation", new XElement(Tt + "RecordingToken", RecordingToken),
                            new XElement(Tt + "EarliestRecording", XmlTime(RecordingFrom)), new XElement(Tt + "LatestRecording", XmlTime(RecordingUntil)),
                            new XElement(Tt + "Track", new XElement(Tt + "TrackToken", TrackToken),
                                new XElement(Tt + "DataFrom", XmlTime(RecordingFrom)), new XElement(Tt + "DataTo", XmlTime(RecordingUntil))),
                            new XElement(Tt + "RecordingStatus", "Stopped"))));
                case "GetEventSearchResults":
                    return new XElement(Tse + "GetEventSearchResultsResponse", new XElement(Tse + "ResultList",
                        new XElement(Tt + "SearchState", "Completed"), TrackEvent(RecordingFrom, true), TrackEvent(RecordingUntil, false)));
                case "EndSearch":
                    return new XElement(Tse + "EndSearchResponse", new XElement(Tse + "Endpoint", XmlTime(DateTime.UtcNow)));
                case "GetReplayUri":
                    return new XElement(Trp + "GetReplayUriResponse",
                        new XElement(Trp + "Uri", "rtsp://" + Address + ":" + Port + "/replay/" + (string)request.Element(Trp + "RecordingToken")));
            }
            throw new OnvifFault("Receiver", "ter:ActionNotSupported", null, "Unknown operation " + op);
        }

        /// <summary>A tns1:RecordingHistory/Track/State event of the track: data present (or not) from then on.</summary>
        private XElement TrackEvent(DateTime time, bool dataPresent)
        {
            return new XElement(Tt + "Result", new XElement(Tt + "RecordingToken", RecordingToken), new XElement(Tt + "TrackToken", TrackToken),
                new XElement(Tt + "Time", XmlTime(time)),
                new XElement(Tt + "Event", new XElement(Wsnt + "Topic", new XAttribute("Dialect", "http://docs.oasis-open.org/wsn/t-1/TopicExpression/Concrete"), "tns1:RecordingHistory/Track/State"),
                    new XElement(Wsnt + "Message", new XElement(Tt + "Message", new XAttribute("UtcTime", XmlTime(time)),
                        new XElement(Tt + "Source", new XElement(Tt + "SimpleItem", new XAttribute("Name", "Track"), new XAttribute("Value", TrackToken))),
                        new XElement(Tt + "Data", new XElement(Tt + "SimpleItem", new XAttribute("Name", "IsDataPresent"), new XAttribute("Value", dataPresent ? "true" : "false")))))),
                new XElement(Tt + "StartStateEvent", "false"));
        }
    }
}
