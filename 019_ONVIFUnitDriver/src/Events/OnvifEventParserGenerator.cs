namespace ONVIFUnitDriver.Events
{
    /// <summary>
    /// Makes the event parser of a unit from the event definitions of the driver configuration
    /// (set once by the driver) and the topics the unit advertises.
    /// </summary>
    public sealed class OnvifEventParserGenerator
    {
        private static readonly OnvifEventParserGenerator s_instance = new OnvifEventParserGenerator();
        private ManufacturerListType m_eventDefinitions;

        public static OnvifEventParserGenerator Instance { get { return s_instance; } }

        public void Initialize(ManufacturerListType eventDefinitions)
        {
            m_eventDefinitions = eventDefinitions;
        }

        /// <summary>Null when no definitions are loaded or none of the unit's topics can be parsed.</summary>
        public OnvifEventParser GetParser(string manufacturer, OnvifServicesLatest.TopicSetType topicSet)
        {
            if (m_eventDefinitions == null)
                return null;
            var parser = new OnvifEventParser(m_eventDefinitions, manufacturer, topicSet);
            return parser.CanProcessEvents ? parser : null;
        }
    }
}
