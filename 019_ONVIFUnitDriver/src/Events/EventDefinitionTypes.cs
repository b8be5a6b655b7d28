/*
 * Declares the classes XmlSerializer fills from the event definition XML. The XML holds a list of
 * per-manufacturer maps, and each map holds, for every event kind it covers, definitions that say
 * how to pick indexes, states and levels out of a notification message. A property without an
 * attribute maps to a child element of the same name. XmlElement arrays take repeated elements
 * with no wrapper, and XmlAttribute or XmlText properties take a node's attributes or its text.
 */
using System.Xml.Serialization;

namespace ONVIFUnitDriver.Events
{
    // The event definition file, read as EventDefinitions of ONVIFDriverConfiguration.xml: per
    // manufacturer, how each event type's topic and message items are read (see OnvifEventParser).

    public class ManufacturerListType
    {
        [XmlElement("EventsMap")] public EventsMapType[] EventsMap { get; set; }
    }

    public class EventsMapType
    {
        /// <summary>
        /// This attribute is matched to select the map.
        /// </summary>
        [XmlAttribute] public string Manufacturer { get; set; }
        /// <summary>
        /// Each event element may repeat, giving one manufacturer several definitions of the same
        /// kind.
        /// </summary>
        [XmlElement("MotionEvent")] public MotionEventType[] MotionEvent { get; set; }
        [XmlElement("InputPinEvent")] public InputPinEventType[] InputPinEvent { get; set; }
        [XmlElement("SignalLostEvent")] public SignalLostEventType[] SignalLostEvent { get; set; }
        [XmlElement("TamperingEvent")] public TamperingEventType[] TamperingEvent { get; set; }
        [XmlElement("ObjectLeftEvent")] public ObjectLeftEventType[] ObjectLeftEvent { get; set; }
        [XmlElement("ObjectRemovedEvent")] public ObjectRemovedEventType[] ObjectRemovedEvent { get; set; }
        [XmlElement("FaceDetectionEvent")] public FaceDetectionEventType[] FaceDetectionEvent { get; set; }
        [XmlElement("AudioAlarmEvent")] public AudioAlarmEventType[] AudioAlarmEvent { get; set; }
        [XmlElement("VideoAnalyticsEvent")] public VideoAnalyticsEventType[] VideoAnalyticsEvent { get; set; }
    }

    /// <summary>Topic of the event and the MessageDescription (as XML text) it must match.</summary>
    public class BaseType
    {
        public string Topic { get; set; }
        /// <summary>
        /// Kept as plain string content, not as parsed XML elements.
        /// </summary>
        public string MessageDefinition { get; set; }
    }

    public class MotionEventType : BaseType
    {
        public IndexParserType VideoStreamIndex { get; set; }
        public IndexParserType RoiIndex { get; set; }
        public OnOffParserType MotionState { get; set; }
        public IntRangeParserType MotionLevel { get; set; }
    }

    public class SignalLostEventType : BaseType
    {
        public IndexParserType VideoStreamIndex { get; set; }
        public OnOffParserType SignalLostState { get; set; }
    }

    public class InputPinEventType : BaseType
    {
        public IndexParserType InputPinIndex { get; set; }
        public OnOffParserType InputState { get; set; }
        /// <summary>
        /// Kept as text and not checked against InputPinState here.
        /// </summary>
        public string StateType { get; set; }
    }

    public class TamperingEventType : BaseType
    {
        public IndexParserType VideoStreamIndex { get; set; }
        public OnOffParserType TamperingState { get; set; }
        /// <summary>
        /// A fixed reason string, kept as text.
        /// </summary>
        public string TamperingReason { get; set; }
    }

    public class ObjectLeftEventType : BaseType
    {
        public IndexParserType VideoStreamIndex { get; set; }
        public IndexParserType DetectionZone { get; set; }
        public OnOffParserType ObjectLeftState { get; set; }
    }

    public class ObjectRemovedEventType : BaseType
    {
        public IndexParserType VideoStreamIndex { get; set; }
        public IndexParserType DetectionZone { get; set; }
        public OnOffParserType ObjectRemovedState { get; set; }
    }

    public class FaceDetectionEventType : BaseType
    {
        public IndexParserType VideoStreamIndex { get; set; }
        public OnOffParserType FaceDetected { get; set; }
    }

    public class AudioAlarmEventType : BaseType
    {
        public IndexParserType AudioSourceToken { get; set; }
        public OnOffParserType AudioDetected { get; set; }
    }

    public class VideoAnalyticsEventType : BaseType
    {
        public IndexParserType VideoStreamIndex { get; set; }
        public OnOffParserType State { get; set; }
        /// <summary>
        /// Reuses the element-only type, so it names only where the item is read from, with no
        /// match rules.
        /// </summary>
        public ManufacturerElementOnlyType Action { get; set; }
    }

    public class ManufacturerElementOnlyType
    {
        public ManufacturerElementType ManufacturerElement { get; set; }
    }

    public class IndexParserType : ManufacturerElementOnlyType
    {
        public RegexMatchType ValueMatch { get; set; }
        /// <summary>
        /// Must be boolean text such as true or false. An absent element leaves it false.
        /// </summary>
        public bool ValueTypeIsToken { get; set; }
        /// <summary>
        /// Read as text, not converted to a number here.
        /// </summary>
        public string IndexBase { get; set; }
    }

    public class IntRangeParserType : ManufacturerElementOnlyType
    {
        public RegexMatchType ValueMatch { get; set; }
        /// <summary>
        /// Both bounds are strings and are not parsed or checked against each other here.
        /// </summary>
        public string MinValue { get; set; }
        public string MaxValue { get; set; }
    }

    public class OnOffParserType : ManufacturerElementOnlyType
    {
        public string DefaultState { get; set; }
        public string OnMatch { get; set; }
        public string OffMatch { get; set; }
    }

    /// <summary>The item's Name (text); ElementSource is the message part searched (Source, Data).</summary>
    public class ManufacturerElementType
    {
        /// <summary>
        /// The element's text is the item name. An absent IsSimpleItem attribute leaves false, and
        /// absent string attributes stay null.
        /// </summary>
        [XmlText] public string Value { get; set; }
        [XmlAttribute] public string ElementSource { get; set; }
        [XmlAttribute] public bool IsSimpleItem { get; set; }
        [XmlAttribute] public string SubElementName { get; set; }
        [XmlAttribute] public string AttributeFromSubElement { get; set; }
    }

    public class RegexMatchType
    {
        [XmlText] public string Value { get; set; }
        /// <summary>
        /// Group and Capture are unsigned attributes that stay 0 when absent. Text that is not an
        /// unsigned number makes deserialization fail.
        /// </summary>
        [XmlAttribute] public uint Group { get; set; }
        [XmlAttribute] public uint Capture { get; set; }
    }
}
