/*
 * Builds, for one device, a lookup from event topic path to a parser that turns that device's
 * ONVIF notification messages into internal event objects. The constructor reads the topic set the
 * device reports. It then walks the event definition entries for the generic Onvif manufacturer
 * and then for the device manufacturer, and for each supported topic keeps the first parser whose
 * message definition matches the device's MessageDescription. Parser lists are held in a static
 * cache keyed by manufacturer and topic, so every instance in the process shares them. Parse maps
 * an incoming notification's topic to its parser, or tries every registered parser when the
 * message carries no topic. Each event parser is built from small field parsers that find an
 * element in the message by name and read an index, token, on/off state or ranged value from it,
 * optionally through regular expressions.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using ONVIFUnitDriver.Events;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Text.RegularExpressions;
using OnvifServicesLatest;
using System.Xml;

namespace ONVIFUnitDriver.Events
{
    /// <summary>
    /// Class that contains the parsers for events from a matching manufacturer and offers methods to parse events from the device
    /// </summary>
    public class OnvifEventParser
    {
        /// <summary>
        /// Manufacturer of the Events parser in the events definition file
        /// </summary>
        public string Manufacturer
        {
            get { return m_manufacturer; }
        }

        /// <summary>
        /// Field that states if this parser is able to process events from the device
        /// </summary>
        public bool CanProcessEvents
        {
            // True only when the constructor registered at least one topic parser; it is false
            // both when no definition matched the device and when construction threw, since the
            // catch block sets the dictionary to null.
            get { return m_topicParsers != null && m_topicParsers.Count > 0; }
        }

        /// <summary>
        /// Indicates that all input pin events identify the input pin by token
        /// </summary>
        public bool InputEventsRequireToken { get; private set; }
        
        /// <summary>
        /// Method that parses motion topics and validates, that the device supports motion
        /// </summary>
        public bool SupportsMotion { get; private set; }

        /// <summary>
        /// Method that parses signal lost topics and validates, that the device supports signal lost events
        /// </summary>
        public bool SupportsSignalLost { get; private set; }
        
        /// <summary>
        /// Method that parses input pin topics and validates, that the device supports input pin opened/closed events
        /// </summary>
        public bool SupportsInputPin { get; private set; }
        
        /// <summary>
        /// Method that parses tampering topics and validates, that the device supports tampering events
        /// </summary>
        public bool SupportsTampering { get; private set; }

        /// <summary>
        /// Method that parses Object Left events
        /// </summary>
        public bool SupportsObjectLeft { get; private set; }

        /// <summary>
        /// Method that parses Object Removed events
        /// </summary>
        public bool SupportsObjectRemoved { get; private set; }

        /// <summary>
        /// Method that parses Face Detection events
        /// </summary>
        public bool SupportsFaceDetection { get; private set; }

        /// <summary>
        /// Method that parses Audio Alarm events
        /// </summary>
        public bool SupportsAudioAlarm { get; private set; }

        /// <summary>
        /// Method that parses Video Analytics events
        /// </summary>
        public bool SupportsVideoAnalytics { get; private set; }

		/// <summary>
		/// Combined input pin state type of all input pin event parsers
		/// </summary>
		public InputPinStateType SupportedInputPinStateType => m_supportedInputPinStateType;

        /// <summary>
        /// Shared by every instance and never cleared; the key is built by BuildCacheKey from
        /// manufacturer name and full topic, and the value is the list of parsers created from
        /// every definition entry with that topic. Once a key is filled, later instances reuse
        /// those parser objects even if they were given a different definition object.
        /// </summary>
        private static readonly ConcurrentDictionary<string, List<BaseEventParser>> s_topicParsersCache =
            new ConcurrentDictionary<string, List<BaseEventParser>>();


        #region Constants

        /// <summary>
        /// Name of the generic definition map; its topics are registered first so that the device
        /// manufacturer's map, processed second, can replace them topic by topic.
        /// </summary>
        private const string OnvifDefaultEventsManufacturer = "Onvif";
		/// <summary>
		/// Namespace used both to find MessageDescription nodes in the device topic set and to find
		/// the ElementSource child, such as Source or Data, inside a notification message.
		/// </summary>
		private const string OnvifEventNamespace = "http://www.onvif.org/ver10/schema";
        private const string OnvifMessageDescriptionName = "MessageDescription";
		/// <summary>
		/// Joins topic path segments; the same character is the separator that the device-topic
		/// regex in Parse relies on when it strips namespace prefixes segment by segment.
		/// </summary>
		private const string TopicSeparator = "/";

        #endregion

        private readonly string m_manufacturer;
        /// <summary>
        /// Keys are topic paths with any leading braced namespace removed, for example
        /// "VideoSource/MotionAlarm"; values are the single parser chosen for that topic. It is set
        /// to null if construction fails.
        /// </summary>
        private readonly Dictionary<string, BaseEventParser> m_topicParsers;
        /// <summary>
        /// Bitwise OR of the state types of all input pin parsers in the dictionary, written once
        /// per processed manufacturer map.
        /// </summary>
        private readonly InputPinStateType m_supportedInputPinStateType;

		/// <summary>
		/// Constructor of the OnvifEventParser class
		/// </summary>
		/// <param name="eventDefinitionXml">Parsed event definition XML</param>
		/// <param name="manufacturer">Manufacturer from DeviceInformation</param>
		/// <param name="topicSet">TopicSetType supported by the device</param>
		public OnvifEventParser(ManufacturerListType eventDefinitionXml, string manufacturer, TopicSetType topicSet)
        {
            try
            {
                m_manufacturer = manufacturer;

                // Order matters: the generic Onvif map runs first and the device manufacturer
                // second, so that for a topic both define, the manufacturer's parser overwrites
                // the generic one in the dictionary. If the device manufacturer is itself "Onvif",
                // the same map is processed twice and the cached parsers are simply assigned
                // again.
                var manufacturers = new[]
                {
                    OnvifDefaultEventsManufacturer,
                    m_manufacturer
                };

                m_topicParsers = new Dictionary<string, BaseEventParser>();

                //Defines which events are supported by the unit
                var unitSupportedTopics = GetUnitSupportedTopics(topicSet);

                // A manufacturer with no map in the definition file is skipped, so a device from
                // an unlisted manufacturer still gets the generic Onvif parsers.
                foreach (var manufacturerMap in manufacturers)
                {
                    var workEventType = manufacturerMap;
                    // Matching uses ordinary string equality, so the device information
                    // manufacturer must match the definition entry exactly, including case; only
                    // the first matching map is used.
                    var relevantEventsMap =
                        eventDefinitionXml.EventsMap.FirstOrDefault(elem => elem.Manufacturer == workEventType);
                    if (relevantEventsMap != null)
                    {
                        // The non-short-circuit | is needed: ParseEventTypeAndAddTopics must run
                        // on the second manufacturer pass even when the flag is already true,
                        // otherwise the manufacturer's parsers would never be registered. Each
                        // flag becomes true once any pass adds at least one topic of that kind.
                        SupportsMotion = SupportsMotion |
                                         ParseEventTypeAndAddTopics(relevantEventsMap.MotionEvent, workEventType,
                                             unitSupportedTopics, m_topicParsers, p => new MotionEventParser(p));

                        SupportsInputPin = SupportsInputPin |
                                           ParseEventTypeAndAddTopics(relevantEventsMap.InputPinEvent, workEventType,
                                               unitSupportedTopics, m_topicParsers, p => new InputPinEventParser(p));

                        SupportsSignalLost = SupportsSignalLost |
                                             ParseEventTypeAndAddTopics(relevantEventsMap.SignalLostEvent,
                                                 workEventType,
                                                 unitSupportedTopics, m_topicParsers, p => new SignalLostEventParser(p));

                        SupportsTampering = SupportsTampering |
                                            ParseEventTypeAndAddTopics(relevantEventsMap.TamperingEvent, workEventType,
                                                unitSupportedTopics, m_topicParsers, p => new TamperingEventParser(p));

                        SupportsObjectLeft = SupportsObjectLeft |
                                             ParseEventTypeAndAddTopics(relevantEventsMap.ObjectLeftEvent, workEventType,
                                                unitSupportedTopics, m_topicParsers, p => new ObjectLeftEventParser(p));

                        SupportsObjectRemoved = SupportsObjectRemoved |
                                                ParseEventTypeAndAddTopics(relevantEventsMap.ObjectRemovedEvent, workEventType,
                                                    unitSupportedTopics, m_topicParsers, p => new ObjectRemovedEventParser(p));

                        SupportsFaceDetection = SupportsFaceDetection |
                                                ParseEventTypeAndAddTopics(relevantEventsMap.FaceDetectionEvent, workEventType,
                                                    unitSupportedTopics, m_topicParsers, p => new FaceDetectionEventParser(p));

                        SupportsAudioAlarm = SupportsAudioAlarm |
                                                ParseEventTypeAndAddTopics(relevantEventsMap.AudioAlarmEvent, workEventType,
                                                    unitSupportedTopics, m_topicParsers, p => new AudioAlarmEventParser(p));

                        SupportsVideoAnalytics = SupportsVideoAnalytics |
                                                ParseEventTypeAndAddTopics(relevantEventsMap.VideoAnalyticsEvent, workEventType,
                                                    unitSupportedTopics, m_topicParsers, p => new VideoAnalyticsEventParser(p));

                        // Recomputed after each manufacturer pass over the whole dictionary, so
                        // the final value reflects every input pin parser left after the last
                        // pass, including overwritten topics.
                        m_supportedInputPinStateType = CombineInputPinStateTypes();
                        InputEventsRequireToken = AllInputEventsRequireToken();
                    }
                }

            }
            catch (Exception)
            {
                //Make all event types not available if an exception occurred
                m_topicParsers = null;

                // Clears every support flag so callers see no event support. The input pin state
                // type and the token flag keep whatever a completed pass already assigned.
                SupportsSignalLost = false;
                SupportsMotion = false;
                SupportsInputPin = false;
                SupportsTampering = false;
                SupportsObjectLeft = false;
                SupportsObjectRemoved = false;
                SupportsFaceDetection = false;
                SupportsAudioAlarm = false;
                SupportsVideoAnalytics = false;
            }
        }


		/// <returns>Combined value of all event parsers</returns>
        private InputPinStateType CombineInputPinStateTypes()
        {
			// Starts from Unknown and ORs in the state type of every input pin parser, ignoring
			// all other parser kinds; with no input pin parsers the result stays Unknown.
			if (m_topicParsers == null)
			{
				return InputPinStateType.Unknown;
			}

			InputPinStateType combined = InputPinStateType.Unknown;
			foreach (var parser in m_topicParsers)
			{
				var inputPinParser = parser.Value as InputPinEventParser;
				if (inputPinParser != null)
				{
					combined |= inputPinParser.InputPinStateType;
				}
			}
			return combined;
		}

        /// <returns>True if all event parsers have InputEventsRequireToken property true</returns>
        private bool AllInputEventsRequireToken()
        {
			if (m_topicParsers == null)
			{
				return false;
			}

			// Starts true and stops at the first input pin parser that is not token based. When
			// the dictionary holds no input pin parser at all, the method therefore returns true.
			bool allTokenBased = true;
			foreach (var parser in m_topicParsers)
			{
				var inputPinParser = parser.Value as InputPinEventParser;
				if (inputPinParser != null && !inputPinParser.IsTokenBased)
				{
					allTokenBased = false;
					break;
				}
			}
			return allTokenBased;
		}

        //getNewEventParser method parameter has been specified to add further type of EventParsers inheriting from the BaseEventParser
        private static bool ParseEventTypeAndAddTopics<T>(IEnumerable<T> eventList, string eventType, IDictionary<string, XElement> topicStrings,
                        IDictionary<string, BaseEventParser> topicParsers, Func<T, BaseEventParser> getNewEventParser) where T : BaseType
        {
            // A null or empty definition list registers nothing and reports the event kind as
            // unsupported. Count() enumerates the sequence once just for this check.
            if (eventList == null || eventList.Count() == 0)
                return false;

            var eventTypesWereAdded = false;

            //Retrieving grouped events as a single event may consist of several items.

            foreach (var genericEvent in eventList.Where(genericEvent => genericEvent != null && topicStrings.ContainsKey(genericEvent.Topic))
                .GroupBy(genericEvent => genericEvent.Topic))
            {
                List<BaseEventParser> eventParserList;
                // The eventType argument carries the manufacturer name, so the same topic gets
                // separate cache entries for "Onvif" and for the device manufacturer, for example
                // "Onvif<>{ns}VideoSource/MotionAlarm".
                var cacheKey = BuildCacheKey(eventType, genericEvent.Key);

                // On a cache miss, a parser is built for each entry in the group. GetOrAdd then
                // keeps whichever list another thread stored first, so concurrent constructors end
                // up sharing one list per key and may discard the freshly built one.
                if (!s_topicParsersCache.TryGetValue(cacheKey, out eventParserList))
                {
                    var freshEventParserList = new List<BaseEventParser>();

                    foreach (var innerEvent in genericEvent)
                    {
                        freshEventParserList.Add(getNewEventParser(innerEvent));
                    }

                    eventParserList = s_topicParsersCache.GetOrAdd(cacheKey, freshEventParserList);
                }

                // Selects the first parser that built without error and whose normalized message
                // definition deeply equals the MessageDescription node the device reported for
                // this topic. A parser without a message definition never matches.
                var eventParser = eventParserList.FirstOrDefault(t => t.CanProcessEvents && t.CanProcessMessage(topicStrings[genericEvent.Key]));

                if (eventParserList != null && eventParser != null)
                {
                    // Strips a leading braced namespace, so "{ns}VideoSource/MotionAlarm" becomes
                    // "VideoSource/MotionAlarm", matching the prefix-free form Parse derives from
                    // incoming topics. The .+ is greedy, so everything up to the last closing
                    // brace is removed when the match starts at the first character.
                    var filteredTopicEvent = Regex.Replace(genericEvent.Key, @"\A{.+}", "");

                    // The indexer assignment overwrites an existing entry, which is how the
                    // manufacturer pass replaces a generic Onvif parser registered for the same
                    // filtered topic.
                    topicParsers[filteredTopicEvent] = eventParser;
                    eventTypesWereAdded = true;
                }
            }

            // True when at least one topic of this event kind got a parser during this call;
            // entries only overwritten still count as added.
            return eventTypesWereAdded;
        }

        /// <summary>
        /// Method that validates that a given event topic is supported
        /// </summary>
        /// <param name="topic">Event topic to be validated</param>
        /// <returns>Bool value indicating if the event topic is supported</returns>
        public bool SupportsTopic(string topic)
        {
            // Accepts a topic with or without a leading braced namespace, since both reduce to the
            // same dictionary key.
            var filteredTopic = Regex.Replace(topic, @"\A{.+}", "");

            return m_topicParsers.ContainsKey(filteredTopic);
        }

        /// <summary>
        /// Method that parses an event message from the device
        /// </summary>
        /// <param name="message">Event message in XMLElement format</param>
        /// <returns>An ONVIF Event based on the information from the event definition file</returns>
        public OnvifInternalEvent Parse(NotificationMessageHolderType message)
        {
            // Returned unchanged when the message has topics but none of them has a registered
            // parser.
            var eventInfo = new OnvifInternalEvent();
            try
            {
                var hasTopic = false;
                // A non-null Topic with an empty Any list leaves hasTopic false, so such a message
                // falls through to the search by message content below.
                if (message.Topic != null)
                {
                    foreach (var topicString in message.Topic.Any)
                    {
                        hasTopic = true;
                        // Removes every namespace prefix up to and including its colon in each
                        // path segment, so "ns1:RuleEngine/ns2:MotionDetector/Motion" becomes
                        // "RuleEngine/MotionDetector/Motion". The character class excludes '/',
                        // which keeps the removal inside one segment.
                        var deviceTopic = Regex.Replace(topicString.Value, @"[^/]*:", "");

                        var eventParser = GetEventParser(deviceTopic);
                        if (eventParser != null)
                        {
                            // The first topic entry with a registered parser decides the result,
                            // and the loop stops there without trying the remaining topic entries.
                            eventInfo = eventParser.Parse(ToXElement(message.Message));
                            break;
                        }
                    }
                }

                //No topic, search by message
                if(!hasTopic)
                {
                    // Without a topic, every registered parser is tried on the same message in
                    // dictionary enumeration order. Each parser catches its own failures and
                    // returns an empty event, so the loop simply moves to the next parser.
                    var unitMessage = ToXElement(message.Message);

                    foreach (var topicParser in m_topicParsers)
                    {
                        var parser = topicParser.Value;
                        if (parser != null &&  parser.CanProcessEvents)
                        {
                            eventInfo = topicParser.Value.Parse(unitMessage);
                            // The first result whose InfoType is not Invalid is kept; if none
                            // qualifies, the result of the last parser tried is returned.
                            if(eventInfo.InfoType != OnvifInternalEvent.EventType.Invalid)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any failure outside a parser's own catch, such as converting a null message
                // element, yields null rather than an event, so callers must check for null.
                eventInfo = null;
            }

            return eventInfo;
        }

        /// <summary>
        /// Static method that parses TopicSetType objects into a Dictionary of topic - XML representation
        /// </summary>
        /// <param name="topicSet">TopicSetType object returned by GetEventProperties command</param>
        /// <returns>A dictionary with the EventTopic as the key and XElement as the value</returns>
        public static Dictionary<string, XElement> GetUnitSupportedTopics(TopicSetType topicSet)
        {
            var topics = new Dictionary<string, XElement>();
            // A null topic set or a null Any list yields an empty dictionary, which later leaves
            // every event kind unsupported.
            if (topicSet != null && topicSet.Any != null)
            {
                foreach (var element in topicSet.Any)
                {
                    if (element != null)
                    {
                        //Get the full XML representation of the event topic
                        var xmlTopicTree = ToXElement(element);
                        XNamespace ns = OnvifEventNamespace;

                        //Get all the nodes that have a MessageDescription
                        var nodes = xmlTopicTree.Descendants(ns + OnvifMessageDescriptionName);
                        var topicBuilder = new System.Text.StringBuilder();

                        //Get the path for each of the topics
                        foreach (var node in nodes)
                        {
                            // Each path is built backwards, starting at the MessageDescription's
                            // parent and walking up to the element from topicSet.Any, which has no
                            // parent because ToXElement detached it.
                            var parent = node.Parent;

                            //Go up in the path until we reach the root
                            do
                            {
                                //Ignore the prefix of the root node
                                //Every other node is one in the path
                                if (parent.Parent == null)
                                {
                                    // The root contributes its full XName, which prints as
                                    // "{namespace}LocalName" when it has a namespace, while deeper
                                    // nodes contribute only their local names. For a tree
                                    // VideoSource > MotionAlarm > MessageDescription the key is
                                    // "{ns}VideoSource/MotionAlarm".
                                    topicBuilder.Insert(0, parent.Name);
                                }
                                else
                                {
                                    // Inserting the name and then the separator at position 0 puts
                                    // "/Name" in front of the part already built, so after the
                                    // walk exactly one separator sits between each pair of
                                    // segments.
                                    topicBuilder.Insert(0, parent.Name.LocalName);
                                    topicBuilder.Insert(0, TopicSeparator);
                                }
                                parent = parent.Parent;
                            } while (parent != null);

                            //Insert the topic into the output dictionary
                            var key = topicBuilder.ToString();

                            // The first MessageDescription found for a path is kept; a duplicate
                            // path from another element is ignored rather than throwing.
                            if (!topics.ContainsKey(key))
                            {
                                topics.Add(key, node);
                            }
                            // The builder is reused for the next node, so it must be emptied here
                            // or the next path would be prefixed with this one.
                            topicBuilder.Clear();
                        }
                    }
                }
            }
            return topics;
        }

        internal static XElement ToXElement(XmlElement element)
        {
            // Round-trips through OuterXml to produce a standalone XElement whose root has no
            // parent, which the root test in GetUnitSupportedTopics relies on.
            return XElement.Parse(element.OuterXml);
        }

        /// <summary>
        /// Method that retrieves the approppriate event parser by the event topic
        /// </summary>
        /// <param name="topic">Event Topic's local name</param>
        /// <returns>The event parser for the Parse method, or null if not found</returns>
        private BaseEventParser GetEventParser(string topic)
        {
            BaseEventParser eventParser;

            // Lookup is exact on the prefix-free topic; an unknown topic returns null, which Parse
            // treats as "try the next topic entry".
            if (!m_topicParsers.TryGetValue(topic, out eventParser))
            {
                eventParser = null;
            }

            return eventParser;
        }

        private static string BuildCacheKey(string manufacturer, string topic)
        {
            // The "<>" separator sits between manufacturer and topic; the two values are used
            // exactly as passed, without any normalization.
            return $"{manufacturer}<>{topic}";
        }

        /// <summary>
        /// Base for all event parsers. Subclasses set MessageDefinition from the definition file
        /// and implement Parse to build one kind of event info from a message; CanProcessMessage is
        /// what ParseEventTypeAndAddTopics uses to pick a parser for a device topic.
        /// </summary>
        internal abstract class BaseEventParser
        {
            private XElement m_messageDefinition;

            protected XElement MessageDefinition
            {
                get
                {
                    return m_messageDefinition;
                }
                set
                {
                    // The definition is stored already normalized, so each comparison in
                    // CanProcessMessage normalizes only the device side.
                    m_messageDefinition = OnvifEventHelpers.XmlNormalizer.NormalizeElement(value, false);
                }
            }

            public abstract OnvifInternalEvent Parse(XElement message);
            public abstract bool CanProcessEvents { get; }


            /// <summary>
            /// Compares this parser's stored definition with a MessageDescription from the device
            /// topic set after both are normalized by the same helper. Without a stored definition
            /// the answer is always false.
            /// </summary>
            public bool CanProcessMessage(XElement messageDefinition)
            {
                var canProcess = false;

                if (m_messageDefinition != null)
                {

                    OnvifEventHelpers.NormalizeMessageDefinition(messageDefinition);
                    canProcess = XNode.DeepEquals(m_messageDefinition, OnvifEventHelpers.XmlNormalizer.NormalizeElement(messageDefinition, false));
                }

                return canProcess;
                //topic is not checked here, because the topic is in the events definition file
            }
        }

        /// <summary>
        /// Reads video stream index, region index, motion on/off state and motion level from a
        /// motion message. Each field parser is optional and dropped when its definition is
        /// incomplete.
        /// </summary>
        internal class MotionEventParser : BaseEventParser
        {

            private readonly bool m_canProcessEvents;
            private readonly IndexParser m_videoInputParser;
            private readonly IndexParser m_roiParser;
            private readonly OnOffParser m_onOffParser;
            private readonly IntRangeParser m_levelParser;


            /// <summary>
            /// Any exception, for example malformed definition XML or a field parser constructor
            /// failing on a missing element, marks the parser unusable instead of failing the whole
            /// OnvifEventParser.
            /// </summary>
            public MotionEventParser(MotionEventType motionDefinition)
            {
                try
                {
                    if (motionDefinition.MessageDefinition != null)
                    {
                        MessageDefinition = XElement.Parse(motionDefinition.MessageDefinition);
                    }

                    if (motionDefinition.VideoStreamIndex != null)
                    {
                        m_videoInputParser = new IndexParser(motionDefinition.VideoStreamIndex);

                        //make the parser null on invalid
                        if (!m_videoInputParser.IsValid)
                        {
                            m_videoInputParser = null;
                        }
                    }

                    if (motionDefinition.RoiIndex != null)
                    {
                        m_roiParser = new IndexParser(motionDefinition.RoiIndex);

                        //make the parser null on invalid
                        if (!m_roiParser.IsValid)
                        {
                            m_roiParser = null;
                        }
                    }

                    if (motionDefinition.MotionState != null)
                    {
                        m_onOffParser = new OnOffParser(motionDefinition.MotionState);

                        //make the parser null on invalid
                        if (!m_onOffParser.IsValid)
                        {
                            m_onOffParser = null;
                        }
                    }

                    if (motionDefinition.MotionLevel != null)
                    {
                        m_levelParser = new IntRangeParser(motionDefinition.MotionLevel);

                        //make the parser null on invalid
                        if (!m_levelParser.IsValid)
                        {
                            m_levelParser = null;
                        }
                    }

                    //no Stream, State of LevelParser needed
                    m_canProcessEvents = true;
                }
                catch (Exception)
                {
                    // With this false, ParseEventTypeAndAddTopics never selects the parser, and
                    // the no-topic search in Parse skips it.
                    m_canProcessEvents = false;
                }
            }

            public override bool CanProcessEvents
            {
                get { return m_canProcessEvents; }
            }

            /// <summary>
            /// Field parsers throw when an element is missing or a value does not match; the catch
            /// turns that into an empty event with no event info, so one bad message never escapes
            /// as an exception.
            /// </summary>
            public override OnvifInternalEvent Parse(XElement message)
            {
                var eventInfo = new OnvifInternalEvent();
                try
                {
                    var motionEventInfo = new OnvifInternalMotionEventInfo();
                    if (m_videoInputParser != null)
                    {
                        motionEventInfo.VideoStream = m_videoInputParser.GetIndexValue(message);
                    }
                    if (m_roiParser != null)
                    {
                        motionEventInfo.Roi = m_roiParser.GetIndexValue(message);
                    }

                    //Defaults to state on if no State Element was found
                    motionEventInfo.MotionOn = true;
                    if (m_onOffParser != null)
                    {
                        motionEventInfo.MotionOn = m_onOffParser.GetOnOffValue(message);
                    }

                    // With no level parser, the level follows the state: 100 when motion is on, 0
                    // when it is off.
                    motionEventInfo.MotionLevel = motionEventInfo.MotionOn ? 100 : 0;
                    if (m_levelParser != null)
                    {
                        // When a level parser exists it replaces the state-derived level even if
                        // motion is off. For example, with range 0 to 255 and a value of 128, the
                        // normalized level is 50.
                        motionEventInfo.MotionLevel = m_levelParser.GetNormalizedValue(message);
                    }

                    eventInfo.EventInfo = motionEventInfo;
                }
                catch (Exception)
                {
                    eventInfo = new OnvifInternalEvent();
                }

                return eventInfo;
            }
        }

        /// <summary>
        /// Reads video stream index and signal lost state. The state defaults to on when no state
        /// parser exists, so a matching message alone reports signal loss.
        /// </summary>
        internal class SignalLostEventParser : BaseEventParser
        {

            private readonly bool m_canProcessEvents;
            private readonly IndexParser m_indexParser;
            private readonly OnOffParser m_videoStateParser;


            public SignalLostEventParser(SignalLostEventType signalLostDefinition)
            {
                try
                {
                    if (signalLostDefinition.MessageDefinition != null)
                    {
                        MessageDefinition = XElement.Parse(signalLostDefinition.MessageDefinition);
                    }

                    if (signalLostDefinition.VideoStreamIndex != null)
                    {
                        m_indexParser = new IndexParser(signalLostDefinition.VideoStreamIndex);

                        //make the parser null on invalid
                        if (!m_indexParser.IsValid)
                        {
                            m_indexParser = null;
                        }
                    }

                    if (signalLostDefinition.SignalLostState != null)
                    {
                        m_videoStateParser = new OnOffParser(signalLostDefinition.SignalLostState);

                        //make the parser null on invalid
                        if (!m_videoStateParser.IsValid)
                        {
                            m_videoStateParser = null;
                        }
                    }

                    //no Stream and no State needed -> can process
                    m_canProcessEvents = true;
                }
                catch (Exception)
                {
                    m_canProcessEvents = false;
                }
            }

            public override bool CanProcessEvents
            {
                get { return m_canProcessEvents; }
            }

            /// <summary>
            /// As with the other event parsers, a field that cannot be read makes the whole result
            /// an empty event rather than a partial one.
            /// </summary>
            public override OnvifInternalEvent Parse(XElement message)
            {
                var eventInfo = new OnvifInternalEvent();
                try
                {
                    var signalLostEventInfo = new OnvifInternalSignalLostEventInfo();
                    if (m_indexParser != null)
                    {
                        signalLostEventInfo.VideoStream = m_indexParser.GetIndexValue(message);
                    }

                    //Defaults to state on if no State Element was found
                    signalLostEventInfo.SignalLostOn = true;
                    if (m_videoStateParser != null)
                    {
                        signalLostEventInfo.SignalLostOn = m_videoStateParser.GetOnOffValue(message);
                    }

                    eventInfo.EventInfo = signalLostEventInfo;
                }
                catch (Exception)
                {
                    eventInfo = new OnvifInternalEvent();
                }

                return eventInfo;
            }
        }

        /// <summary>
        /// Reads input pin identity and state. How the on/off value is turned into Open/Closed or
        /// Active/Normal depends on the state type named in the definition file.
        /// </summary>
        internal class InputPinEventParser : BaseEventParser
        {

            private readonly bool m_canProcessEvents;
            private readonly IndexParser m_indexParser;
            private readonly OnOffParser m_inputStateParser;
            private readonly InputPinStateType m_inputPinStateType;

            /// <returns>True if event message contains input pin index as Tokens</returns>
            public bool IsTokenBased
            {
                // False when the definition has no valid index element, which makes
                // AllInputEventsRequireToken false for the whole device.
                get { return m_indexParser?.IsTokenBased ?? false; }
            }

            public override bool CanProcessEvents
            {
                get { return m_canProcessEvents; }
            }

            public InputPinStateType InputPinStateType
            {
                get
                {
                    return m_inputPinStateType;
                }
            }


            public InputPinEventParser(InputPinEventType inputDefinition)
            {
                try
                {
                    if (inputDefinition.MessageDefinition != null)
                    {
                        MessageDefinition = XElement.Parse(inputDefinition.MessageDefinition);
                    }

                    if (inputDefinition.InputPinIndex != null)
                    {
                        m_indexParser = new IndexParser(inputDefinition.InputPinIndex);

                        //make the parser null on invalid
                        if (!m_indexParser.IsValid)
                        {
                            m_indexParser = null;
                        }
                    }

                    if (inputDefinition.InputState != null)
                    {
                        m_inputStateParser = new OnOffParser(inputDefinition.InputState);

                        //make the parser null on invalid
                        if (!m_inputStateParser.IsValid)
                        {
                            m_inputStateParser = null;
                        }
                    }

                    if (inputDefinition.StateType != null)
                    {
                        InputPinStateType pinStateType;
                        // Enum.TryParse here is case-sensitive, so only exact member names are
                        // accepted and anything else becomes Unknown. When StateType is null, the
                        // field keeps its default value.
                        if (!Enum.TryParse(inputDefinition.StateType, out pinStateType))
                        {
                            m_inputPinStateType = InputPinStateType.Unknown;
                        }
                        else
                        {
                            m_inputPinStateType = pinStateType;
                        }
                    }

                    m_canProcessEvents = true;
                }
                catch (Exception)
                {
                    m_canProcessEvents = false;
                }
            }

            public override OnvifInternalEvent Parse(XElement message)
            {
                var eventInfo = new OnvifInternalEvent();
                try
                {
                    var inputEventInfo = new OnvifInternalInputPinEventInfo();
                    if (m_indexParser != null)
                    {
                        inputEventInfo.InputPin = m_indexParser.GetIndexValue(message);
                    }

                    // Only the two named state types set a state; for any other value, such as
                    // Unknown, the event carries the pin identity with State left at its default.
                    if (m_inputPinStateType == InputPinStateType.OpenClose)
                    {
                        //Defaults to open state if no State Element was found
                        inputEventInfo.State = OnvifInternalInputPinEventInfo.InputPinState.Open;
                        if (m_inputStateParser != null)
                        {
                            // An "on" match means Closed. For example, with OnMatch "true" and an
                            // element value "true", the pin is reported Closed.
                            inputEventInfo.State = m_inputStateParser.GetOnOffValue(message)
                                ? OnvifInternalInputPinEventInfo.InputPinState.Closed
                                : OnvifInternalInputPinEventInfo.InputPinState.Open;
                        }
                    }
                    else if (m_inputPinStateType == InputPinStateType.ActiveNormal)
                    {
                        //Defaults to normal state if no State Element was found
                        inputEventInfo.State = OnvifInternalInputPinEventInfo.InputPinState.Normal;
                        if (m_inputStateParser != null)
                        {
                            inputEventInfo.State = m_inputStateParser.GetOnOffValue(message)
                                ? OnvifInternalInputPinEventInfo.InputPinState.Active
                                : OnvifInternalInputPinEventInfo.InputPinState.Normal;
                        }
                    }

                    eventInfo.EventInfo = inputEventInfo;
                }
                catch (Exception)
                {
                    eventInfo = new OnvifInternalEvent();
                }

                return eventInfo;
            }
        }

        /// <summary>
        /// Reads video stream index and tampering state from the message. The reason is a fixed
        /// string from the definition entry, not a value read from the message.
        /// </summary>
        internal class TamperingEventParser : BaseEventParser
        {

            private readonly bool m_canProcessEvents;
            private readonly IndexParser m_indexParser;
            private readonly OnOffParser m_tamperingStateParser;
            private readonly string m_tamperingReason;


            public TamperingEventParser(TamperingEventType TamperingDefinition)
            {
                try
                {
                    if (TamperingDefinition.MessageDefinition != null)
                    {
                        MessageDefinition = XElement.Parse(TamperingDefinition.MessageDefinition);
                    }

                    if (TamperingDefinition.VideoStreamIndex != null)
                    {
                        m_indexParser = new IndexParser(TamperingDefinition.VideoStreamIndex);

                        //make the parser null on invalid
                        if (!m_indexParser.IsValid)
                        {
                            m_indexParser = null;
                        }
                    }

                    if (TamperingDefinition.TamperingState != null)
                    {
                        m_tamperingStateParser = new OnOffParser(TamperingDefinition.TamperingState);

                        //make the parser null on invalid
                        if (!m_tamperingStateParser.IsValid)
                        {
                            m_tamperingStateParser = null;
                        }
                    }

                    // Copied as given, possibly null; Parse attaches it unchanged to every event
                    // this parser produces.
                    m_tamperingReason = TamperingDefinition.TamperingReason;
                    m_canProcessEvents = true;
                }
                catch (Exception)
                {
                    m_canProcessEvents = false;
                }
            }

            public override bool CanProcessEvents
            {
                get { return m_canProcessEvents; }
            }

            public override OnvifInternalEvent Parse(XElement message)
            {
                var eventInfo = new OnvifInternalEvent();
                try
                {
                    var tamperingEventInfo = new OnvifInternalTamperingEventInfo();
                    if (m_indexParser != null)
                    {
                        tamperingEventInfo.VideoStream = m_indexParser.GetIndexValue(message);
                    }

                    //Defaults to tampering state on if no State Element was found
                    tamperingEventInfo.VideoTamperingOn = true;
                    if (m_tamperingStateParser != null)
                    {
                        tamperingEventInfo.VideoTamperingOn = m_tamperingStateParser.GetOnOffValue(message);
                    }

                    tamperingEventInfo.TamperingReason = m_tamperingReason;

                    eventInfo.EventInfo = tamperingEventInfo;
                }
                catch (Exception)
                {
                    eventInfo = new OnvifInternalEvent();
                }

                return eventInfo;
            }
        }

        /// <summary>
        /// Reads video stream, detection zone and object-left state. Both the stream and the zone
        /// use IndexParser, so each may be a one-based index or a token.
        /// </summary>
        internal class ObjectLeftEventParser : BaseEventParser
        {

            private readonly bool m_canProcessEvents;
            private readonly IndexParser m_indexParser;
            private readonly IndexParser m_zoneParser;
            private readonly OnOffParser m_objectLeftStateParser;


            public ObjectLeftEventParser(ObjectLeftEventType objectLeftDefinition)
            {
                try
                {
                    if (objectLeftDefinition.MessageDefinition != null)
                    {
                        MessageDefinition = XElement.Parse(objectLeftDefinition.MessageDefinition);
                    }

                    if (objectLeftDefinition.VideoStreamIndex != null)
                    {
                        m_indexParser = new IndexParser(objectLeftDefinition.VideoStreamIndex);

                        //make the parser null on invalid
                        if (!m_indexParser.IsValid)
                        {
                            m_indexParser = null;
                        }
                    }

                    if (objectLeftDefinition.DetectionZone != null)
                    {
                        m_zoneParser = new IndexParser(objectLeftDefinition.DetectionZone);

                        //make the parser null on invalid
                        if (!m_zoneParser.IsValid)
                        {
                            m_zoneParser = null;
                        }
                    }

                    if (objectLeftDefinition.ObjectLeftState != null)
                    {
                        m_objectLeftStateParser = new OnOffParser(objectLeftDefinition.ObjectLeftState);

                        //make the parser null on invalid
                        if (!m_objectLeftStateParser.IsValid)
                        {
                            m_objectLeftStateParser = null;
                        }
                    }

                    m_canProcessEvents = true;
                }
                catch (Exception)
                {
                    m_canProcessEvents = false;
                }
            }

            public override bool CanProcessEvents
            {
                get { return m_canProcessEvents; }
            }

            /// <summary>
            /// The state defaults to on, so a matching message without a readable state parser
            /// still reports an object left.
            /// </summary>
            public override OnvifInternalEvent Parse(XElement message)
            {
                var eventInfo = new OnvifInternalEvent();
                try
                {
                    var objectLeftEventInfo = new OnvifInternalObjectLeftEventInfo();
                    if (m_indexParser != null) 
                    {
                        objectLeftEventInfo.VideoStream = m_indexParser.GetIndexValue(message);
                    }

                    if (m_zoneParser != null) 
                    {
                        objectLeftEventInfo.AnalyticsZone = m_zoneParser.GetIndexValue(message);
                    }

                    //Defaults to objectLeft state on if no State Element was found
                    objectLeftEventInfo.ObjectLeftOn = true;
                    if (m_objectLeftStateParser != null)
                    {
                        objectLeftEventInfo.ObjectLeftOn = m_objectLeftStateParser.GetOnOffValue(message);
                    }

                    eventInfo.EventInfo = objectLeftEventInfo;
                }
                catch (Exception)
                {
                    eventInfo = new OnvifInternalEvent();
                }

                return eventInfo;
            }
        }

        /// <summary>
        /// Same layout as the object-left parser: stream and zone identifiers plus an on/off state
        /// that defaults to on.
        /// </summary>
        internal class ObjectRemovedEventParser : BaseEventParser
        {

            private readonly bool m_canProcessEvents;
            private readonly IndexParser m_indexParser;
            private readonly IndexParser m_zoneParser;
            private readonly OnOffParser m_objectRemovedStateParser;


            public ObjectRemovedEventParser(ObjectRemovedEventType objectRemovedDefinition)
            {
                try
                {
                    if (objectRemovedDefinition.MessageDefinition != null)
                    {
                        MessageDefinition = XElement.Parse(objectRemovedDefinition.MessageDefinition);
                    }

                    if (objectRemovedDefinition.VideoStreamIndex != null)
                    {
                        m_indexParser = new IndexParser(objectRemovedDefinition.VideoStreamIndex);

                        //make the parser null on invalid
                        if (!m_indexParser.IsValid)
                        {
                            m_indexParser = null;
                        }
                    }

                    if (objectRemovedDefinition.DetectionZone != null)
                    {
                        m_zoneParser = new IndexParser(objectRemovedDefinition.DetectionZone);

                        //make the parser null on invalid
                        if (!m_zoneParser.IsValid)
                        {
                            m_zoneParser = null;
                        }
                    }

                    if (objectRemovedDefinition.ObjectRemovedState != null)
                    {
                        m_objectRemovedStateParser = new OnOffParser(objectRemovedDefinition.ObjectRemovedState);

                        //make the parser null on invalid
                        if (!m_objectRemovedStateParser.IsValid)
                        {
                            m_objectRemovedStateParser = null;
                        }
                    }

                    m_canProcessEvents = true;
                }
                catch (Exception)
                {
                    m_canProcessEvents = false;
                }
            }

            public override bool CanProcessEvents
            {
                get { return m_canProcessEvents; }
            }

            public override OnvifInternalEvent Parse(XElement message)
            {
                var eventInfo = new OnvifInternalEvent();
                try
                {
                    var objectRemovedEventInfo = new OnvifInternalObjectRemovedEventInfo();

                    if (m_indexParser != null) 
                    {
                        objectRemovedEventInfo.VideoStream = m_indexParser.GetIndexValue(message);
                    }

                    if (m_zoneParser != null) 
                    {
                        objectRemovedEventInfo.AnalyticsZone = m_zoneParser.GetIndexValue(message);
                    }

                    //Defaults to objectRemoved state on if no State Element was found
                    objectRemovedEventInfo.ObjectRemovedOn = true;
                    if (m_objectRemovedStateParser != null)
                    {
                        objectRemovedEventInfo.ObjectRemovedOn = m_objectRemovedStateParser.GetOnOffValue(message);
                    }

                    eventInfo.EventInfo = objectRemovedEventInfo;
                }
                catch (Exception)
                {
                    eventInfo = new OnvifInternalEvent();
                }

                return eventInfo;
            }
        }

        /// <summary>
        /// Reads the video stream and a face detected on/off value. Unlike the motion parser, no
        /// default state is set, so without a face parser FaceDetected keeps its type's default.
        /// </summary>
        internal class FaceDetectionEventParser : BaseEventParser
        {
            private bool m_canProcess;
            private readonly IndexParser m_indexParser;
            private readonly OnOffParser m_faceParser;


            public FaceDetectionEventParser(FaceDetectionEventType faceDetectionEventType)
            {
                try
                {
                    if (faceDetectionEventType.MessageDefinition != null)
                    {
                        MessageDefinition = XElement.Parse(faceDetectionEventType.MessageDefinition);
                    }

                    if (faceDetectionEventType.VideoStreamIndex != null)
                    {
                        m_indexParser = new IndexParser(faceDetectionEventType.VideoStreamIndex);

                        //make the parser null on invalid
                        if (!m_indexParser.IsValid)
                        {
                            m_indexParser = null;
                        }
                    }

                    if (faceDetectionEventType.FaceDetected != null)
                    {
                        m_faceParser = new OnOffParser(faceDetectionEventType.FaceDetected);

                        //make the parser null on invalid
                        if (!m_faceParser.IsValid)
                        {
                            m_faceParser = null;
                        }
                    }

                    m_canProcess = true;
                }
                catch
                {
                    m_canProcess = false;
                }
            }

            /// <summary>
            /// A missing stream or state element throws inside a field parser and results in an
            /// empty event.
            /// </summary>
            public override OnvifInternalEvent Parse(XElement message)
            {
                var eventInfo = new OnvifInternalEvent();
                try
                {
                    var faceDetectionEventInfo = new OnvifInternalFaceDetectionEventInfo();

                    if (m_indexParser != null)
                    {
                        faceDetectionEventInfo.VideoStream = m_indexParser.GetIndexValue(message);
                    }

                    if (m_faceParser != null)
                    {
                        faceDetectionEventInfo.FaceDetected = m_faceParser.GetOnOffValue(message);
                    }

                    eventInfo.EventInfo = faceDetectionEventInfo;
                }
                catch (Exception)
                {
                    eventInfo = new OnvifInternalEvent();
                }

                return eventInfo;
            }

            public override bool CanProcessEvents
            {
                get { return m_canProcess; }
            }
        }


        /// <summary>
        /// Reads the audio source and an audio detected on/off value. The source goes through
        /// IndexParser, so it is a token or a one-based index depending on ValueTypeIsToken in the
        /// definition.
        /// </summary>
        internal class AudioAlarmEventParser : BaseEventParser
        {
            private bool m_canProcess;
            private readonly IndexParser m_indexParser;
            private readonly OnOffParser m_audioParser;


            public AudioAlarmEventParser(AudioAlarmEventType audioAlarmEventType)
            {
                try
                {
                    if (audioAlarmEventType.MessageDefinition != null)
                    {
                        MessageDefinition = XElement.Parse(audioAlarmEventType.MessageDefinition);
                    }

                    if (audioAlarmEventType.AudioSourceToken != null)
                    {
                        m_indexParser = new IndexParser(audioAlarmEventType.AudioSourceToken);

                        //make the parser null on invalid
                        if (!m_indexParser.IsValid)
                        {
                            m_indexParser = null;
                        }
                    }

                    if (audioAlarmEventType.AudioDetected != null)
                    {
                        m_audioParser = new OnOffParser(audioAlarmEventType.AudioDetected);

                        //make the parser null on invalid
                        if (!m_audioParser.IsValid)
                        {
                            m_audioParser = null;
                        }
                    }

                    m_canProcess = true;
                }
                catch
                {
                    m_canProcess = false;
                }
            }

            /// <summary>
            /// AudioDetected is only set when a valid on/off parser exists; otherwise it keeps its
            /// type's default.
            /// </summary>
            public override OnvifInternalEvent Parse(XElement message)
            {
                var eventInfo = new OnvifInternalEvent();
                try
                {
                    var audioAlarmEventInfo = new OnvifInternalAudioAlarmEventInfo();

                    if (m_indexParser != null)
                    {
                        audioAlarmEventInfo.AudioSource = m_indexParser.GetIndexValue(message);
                    }

                    if (m_audioParser != null)
                    {
                        audioAlarmEventInfo.AudioDetected = m_audioParser.GetOnOffValue(message);
                    }

                    eventInfo.EventInfo = audioAlarmEventInfo;
                }
                catch (Exception)
                {
                    eventInfo = new OnvifInternalEvent();
                }

                return eventInfo;
            }

            public override bool CanProcessEvents
            {
                get { return m_canProcess; }
            }
        }

        /// <summary>
        /// Reads the video source, an on/off state and an action text that selects the analytics
        /// event type.
        /// </summary>
        internal class VideoAnalyticsEventParser : BaseEventParser
        {
            private readonly bool m_canProcess;
            private readonly IndexParser m_indexParser;
            private readonly OnOffParser m_stateParser;
            private readonly ManufacturerElementOnlyParser m_actionParser;

            public VideoAnalyticsEventParser(VideoAnalyticsEventType videoAnalyticsEventType)
            {
                try
                {
                    if (videoAnalyticsEventType.MessageDefinition != null)
                    {
                        MessageDefinition = XElement.Parse(videoAnalyticsEventType.MessageDefinition);
                    }


                    if (videoAnalyticsEventType.VideoStreamIndex != null)
                    {
                        m_indexParser = new IndexParser(videoAnalyticsEventType.VideoStreamIndex);

                        //make the parser null on invalid
                        if (!m_indexParser.IsValid)
                        {
                            m_indexParser = null;
                        }
                    }

                    if (videoAnalyticsEventType.State != null)
                    {
                        m_stateParser = new OnOffParser(videoAnalyticsEventType.State);

                        //make the parser null on invalid
                        if (!m_stateParser.IsValid)
                        {
                            m_stateParser = null;
                        }
                    }

                    if (videoAnalyticsEventType.Action != null)
                    {
                        m_actionParser = new ManufacturerElementOnlyParser(videoAnalyticsEventType.Action);

                        //make the parser null on invalid
                        if (!m_actionParser.IsValid)
                        {
                            m_actionParser = null;
                        }
                    }

                    m_canProcess = true;
                }
                catch
                {
                    m_canProcess = false;
                }
            }

            public override OnvifInternalEvent Parse(XElement message)
            {
                var eventInfo = new OnvifInternalEvent();
                try
                {
                    var videoAnalyticsEventInfo = new OnvifInternalVideoAnalyticsEventInfo();

                    // The action parser is optional; any exception here
                    // turns the whole result into an empty event.
                    var actionText = m_actionParser?.GetValue(message);
                    if (!String.IsNullOrEmpty(actionText))
                    {
                        // Matching is case-insensitive through ToLowerInvariant, so "Enter" and
                        // "ENTER" both map to ObjectEntered.
                        switch (actionText.ToLowerInvariant())
                        {
                            case "appear/disappear":
                                videoAnalyticsEventInfo.Type = VideoAnalyticsEventTypeEnum.ObjectAppearDisappear;
                                break;
                            case "enter":
                                videoAnalyticsEventInfo.Type = VideoAnalyticsEventTypeEnum.ObjectEntered;
                                break;
                            case "exit":
                                videoAnalyticsEventInfo.Type = VideoAnalyticsEventTypeEnum.ObjectExited;
                                break;
                            case "left":
                            // All three direction words count as a line crossing; the direction
                            // itself is not kept.
                            case "right":
                            case "crossed":
                                videoAnalyticsEventInfo.Type = VideoAnalyticsEventTypeEnum.LineCrossed;
                                break;
                            case "intrusion":
                                videoAnalyticsEventInfo.Type = VideoAnalyticsEventTypeEnum.Intrusion;
                                break;
                            case "loitering":
                                videoAnalyticsEventInfo.Type = VideoAnalyticsEventTypeEnum.Loitering;
                                break;
                            // An unrecognized action leaves Type at its default, and the event is
                            // still returned with its source and state.
                            default:
                                break;
                        }
                    }

                    if (m_indexParser != null)
                    {
                        videoAnalyticsEventInfo.VideoSource = m_indexParser.GetIndexValue(message);
                    }

                    if (m_stateParser != null)
                    {
                        videoAnalyticsEventInfo.State = m_stateParser.GetOnOffValue(message);
                    }

                    eventInfo.EventInfo = videoAnalyticsEventInfo;
                }
                catch (Exception)
                {
                    eventInfo = new OnvifInternalEvent();
                }

                return eventInfo;
            }

            public override bool CanProcessEvents
            {
                get { return m_canProcess; }
            }
        }

        /// <summary>
        /// Reads a number from a named element and scales it to 0–100 using the minimum and maximum
        /// from the definition.
        /// </summary>
        private class IntRangeParser
        {
            private ElementNameParser m_elementName;
            private RegexParser m_regex;
            private readonly int m_valueMin;
            private readonly int m_valueMax;

            public bool IsValid
            {
                // Validity depends only on the element name; a missing or empty value regex just
                // means the element text is parsed directly as an integer.
                get { return m_elementName != null && m_elementName.IsValid; }
            }

            public IntRangeParser(IntRangeParserType intRangeElement)
            {
                if (intRangeElement.ManufacturerElement != null)
                {
                    m_elementName = new ElementNameParser(intRangeElement.ManufacturerElement);

                    if (!m_elementName.IsValid)
                    {
                        m_elementName = null;
                    }
                }

                if (intRangeElement.ValueMatch != null)
                {
                    m_regex = new RegexParser(intRangeElement.ValueMatch);

                    //make the parser null on invalid
                    if (!m_regex.IsValid)
                    {
                        m_regex = null;
                    }
                }

                // A missing or non-numeric minimum falls back to 0 and a missing or non-numeric
                // maximum to 100, so by default values pass through unscaled.
                if (!int.TryParse(intRangeElement.MinValue, out m_valueMin))
                {
                    m_valueMin = 0;
                }

                if (!int.TryParse(intRangeElement.MaxValue, out m_valueMax))
                {
                    m_valueMax = 100;
                }
            }

            public int GetNormalizedValue(XElement message)
            {
                // Every failure, including a missing element, a regex that does not match or
                // non-numeric text, throws here and is caught by the calling event parser.
                var element = m_elementName.GetElement(message);

                int value;

                if (m_regex != null)
                {
                    value = m_regex.GetIntValue(element);
                }
                else
                {
                    value = int.Parse(element);
                }

                //normalize value to 0-100 range from parseable
                return (int)((value - m_valueMin) / (float)(m_valueMax - m_valueMin) * 100);
            }
        }

        /// <summary>
        /// Reads an identifier from a named element, either as a raw or regex-extracted token
        /// string or as a number turned into a one-based index.
        /// </summary>
        private class IndexParser
        {
            private readonly ElementNameParser m_elementName;
            private readonly RegexParser m_regex;
            private readonly bool m_isToken;
            private readonly int m_indexBase;

            /// <returns>True if event message contains input pin index as Tokens</returns>
            public bool IsTokenBased
            {
                get { return m_isToken; }
            }

            public bool IsValid
            {
                get { return m_elementName != null && m_elementName.IsValid; }
            }                
                
            public IndexParser(IndexParserType indexElement)
            {
                if (indexElement.ManufacturerElement != null)
                {
                    m_elementName = new ElementNameParser(indexElement.ManufacturerElement);

                    //make the parser null on invalid
                    if (!m_elementName.IsValid)
                    {
                        m_elementName = null;
                    }
                }

                if (indexElement.ValueMatch != null)
                {
                    m_regex = new RegexParser(indexElement.ValueMatch);

                    //make the parser null on invalid
                    if (!m_regex.IsValid)
                    {
                        m_regex = null;
                    }
                }

                // Fixes the mode for every message: in token mode the text is never parsed as a
                // number, and Index is left unset.
                m_isToken = indexElement.ValueTypeIsToken;

                // The definition's index base is the number the device uses for its first item; a
                // missing or non-numeric base means 0.
                if (!Int32.TryParse(indexElement.IndexBase, out m_indexBase))
                {
                    m_indexBase = 0;
                }
            }

            public OnvifInternalEventId GetIndexValue(XElement message)
            {
                var eventId = new OnvifInternalEventId();               
                
				// Throws when the element or its group is missing; the caller's catch turns that
				// into an empty event.
				var element = m_elementName.GetElement(message);
                eventId.IsToken = m_isToken;
                if (m_isToken)
                {
                    if (m_regex != null)
                    {
                        // In token mode, a regex can pick out part of the element text, for
                        // example pattern "(\w+)$" with group 1 and capture 0 takes the last word.
                        eventId.Token = m_regex.GetValue(element);
                    }
                    else
                    {
                        eventId.Token = element;
                    }
                }
                else
                {
                    int index;

                    if (m_regex != null)
                    {
                        index = m_regex.GetIntValue(element);
                    }
                    else
                    {
                        index = Int32.Parse(element);
                    }

                    //subtract the index base and add 1 for a one-based index system
                    eventId.Index = index - m_indexBase + 1;
                }

                return eventId;
            }
        }

        /// <summary>
        /// Turns an element's text into a boolean using optional OnMatch and OffMatch regular
        /// expressions and a default state.
        /// </summary>
        private class OnOffParser
        {
            private readonly ElementNameParser m_elementName;
            private readonly string m_onRegex;
            private readonly string m_offRegex;
            private readonly bool m_onOffdefault;

            public bool IsValid
            {
                get
                {
                    //OnMatch and OffMatch are allowed to be null
                    return m_elementName != null && m_elementName.IsValid;
                }
            }

            public OnOffParser(OnOffParserType onOffElement)
            {
                if (onOffElement.ManufacturerElement != null)
                {
                    m_elementName = new ElementNameParser(onOffElement.ManufacturerElement);

                    //make the parser null on invalid
                    if (!m_elementName.IsValid)
                    {
                        m_elementName = null;
                    }
                }

                // Only the exact string "OFF" makes the default off; null, "off" or any other
                // value leaves it on.
                m_onOffdefault = !(onOffElement.DefaultState == "OFF");

                m_onRegex = onOffElement.OnMatch;
                m_offRegex = onOffElement.OffMatch;
            }

            public bool GetOnOffValue(XElement message)
            {
                // The default is returned when neither pattern matches, so a parser with no
                // patterns always reports its default state.
                bool state = m_onOffdefault;

                var element = m_elementName.GetElement(message);
                
                // Both patterns are tested in turn, and because the off test runs last, a value
                // matching both reports off. A null element value makes Regex.IsMatch throw, which
                // the calling event parser catches.
                if (!String.IsNullOrEmpty(m_onRegex) && Regex.IsMatch(element, m_onRegex))
                {
                    state = true;
                }
                if (!String.IsNullOrEmpty(m_offRegex) && Regex.IsMatch(element, m_offRegex))
                {
                    state = false;
                }

                return state;
            }
        }

        /// <summary>
        /// Only locates an element by name and returns its text or attribute unchanged; used for
        /// the video analytics action.
        /// </summary>
        private class ManufacturerElementOnlyParser
        {
            private readonly ElementNameParser m_elementName;

            public bool IsValid
            {
                get
                {
                    return m_elementName != null && m_elementName.IsValid;
                }
            }

            public ManufacturerElementOnlyParser(ManufacturerElementOnlyType manufacturerElementOnlyType)
            {
                if (manufacturerElementOnlyType.ManufacturerElement != null)
                {
                    m_elementName = new ElementNameParser(manufacturerElementOnlyType.ManufacturerElement);

                    //make the parser null on invalid
                    if (!m_elementName.IsValid)
                    {
                        m_elementName = null;
                    }
                }
            }

            public string GetValue(XElement message)
            {
                // Returns the value that ElementNameParser found, with no further conversion.
                return m_elementName.GetElement(message);
            }
        }

        /// <summary>
        /// Locates the text to read in a message from the definition's element name, optional
        /// source group, SimpleItem flag, optional sub-element and optional attribute. The index,
        /// range, on/off and element-only parsers all rely on it.
        /// </summary>
        private class ElementNameParser
        {
            private readonly string m_elementName;
            private readonly string m_nameGroup;
            private readonly bool m_isSimpleItem;
            private readonly string m_subElementName;
            private readonly string m_attrName;

            public bool IsValid
            {
                // Only the element name is required; all other settings are optional and change
                // how the value is reached.
                get { return !String.IsNullOrEmpty(m_elementName); }
            }

            public ElementNameParser(ManufacturerElementType nameElement)
            {
                m_elementName = nameElement.Value;
                m_nameGroup = nameElement.ElementSource;
                m_isSimpleItem = nameElement.IsSimpleItem;
                m_subElementName = nameElement.SubElementName;
                m_attrName = nameElement.AttributeFromSubElement;
            }

            public string GetElement(XElement message)
            {
                XNamespace ns = OnvifEventNamespace;
                // Without a group, every descendant of the message is searched. With a group, only
                // descendants of the direct child with that local name in the ONVIF schema
                // namespace are searched, for example Source or Data; a missing child throws.
                var ownElements = String.IsNullOrEmpty(m_nameGroup) ? message.Descendants() : message.Element(ns + m_nameGroup).Descendants();

                string value;
                if (m_isSimpleItem)
                {
                    // SimpleItem mode returns the Value attribute of the first descendant whose
                    // Name attribute equals the configured name; First throws when there is none,
                    // and a missing Value attribute yields null.
                    value = (string)ownElements.Where(element => (string)element.Attribute("Name") == m_elementName)
                        .Select(element => element.Attribute("Value")).First();
                }
                else
                {
                    // Otherwise the first element whose Name attribute matches, typically an
                    // ElementItem, is the starting point for the sub-element and attribute lookups
                    // below.
                    var element = ownElements.Where(e => (string)e.Attribute("Name") == m_elementName).First();
                    if (!String.IsNullOrEmpty(m_subElementName))
                    {
                        // The string converts to an XName without namespace, so a namespaced
                        // sub-element only matches if the configured name is written in
                        // "{namespace}local" form.
                        element = element.Descendants().Where(x => x.Name == m_subElementName).First();
                    }

                    if (!String.IsNullOrEmpty(m_attrName))
                    {
                        value = (string)element.Attribute(m_attrName);
                    }
                    else
                    {
                        // Without an attribute name, the value is the element's full text content,
                        // which joins the text of all its descendants.
                        value = (string)element;
                    }
                }

                return value;
            }
        }

        /// <summary>
        /// Extracts one capture of one group from the first regex match in the element text.
        /// </summary>
        private class RegexParser
        {
            private readonly string m_regex;
            private readonly int m_group;
            private readonly int m_occurence;

            public bool IsValid
            {
                get { return !String.IsNullOrEmpty(m_regex); }
            }

            public RegexParser(RegexMatchType regexInfo)
            {
                m_regex = regexInfo.Value;
                // Group and Capture come from the definition as numbers and are cast to int; both
                // are zero-based positions in the .NET match. Group 0 is the whole match.
                m_group = (int)regexInfo.Group;
                m_occurence = (int)regexInfo.Capture;
            }

            public int GetIntValue(string originalFormat)
            {
                // For example, pattern "_(\d+)$" with group 1 and capture 0 on "VideoSource_3"
                // yields "3", and then 3. A failed match has no captures, so indexing throws and
                // the calling event parser catches it.
                var matchedString = Regex.Match(originalFormat, m_regex).Groups[m_group].Captures[m_occurence].Value;

                return Convert.ToInt32(matchedString);
            }

            public string GetValue(string originalFormat)
            {
                // Same extraction as GetIntValue but without the number conversion, used for token
                // identifiers.
                return Regex.Match(originalFormat, m_regex).Groups[m_group].Captures[m_occurence].Value;
            }
        }
    }
}
