// Written from their callers in 049 (entity search and the entity type filter).
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.Common.Config.Define
{
    /// <summary>How the client treats an entity type.</summary>
    public class EntityTypeDefinition
    {
        public EntityTypeDefinition(bool isDisplayed, int nameResourceId, int pluralNameUpperCaseResourceId)
        {
            IsDisplayed = isDisplayed;
            NameResourceID = nameResourceId;
            PluralNameUpperCaseResourceID = pluralNameUpperCaseResourceId;
        }

        /// <summary>The number of the translated name of the type ("camera").</summary>
        public int NameResourceID { get; private set; }

        /// <summary>The number of the translated plural title of the type ("Cameras").</summary>
        public int PluralNameUpperCaseResourceID { get; private set; }

        /// <summary>The number of the translated plural name in a sentence ("cameras"); the title's number until set.</summary>
        public int PluralNameLowerCaseResourceID
        {
            get { return m_pluralNameLowerCaseResourceId ?? PluralNameUpperCaseResourceID; }
            set { m_pluralNameLowerCaseResourceId = value; }
        }

        private int? m_pluralNameLowerCaseResourceId;

        /// <summary>False for the types the user never sees listed (internal and placeholder types).</summary>
        public bool IsDisplayed { get; private set; }
    }

    /// <summary>How the client names a kind of access point.</summary>
    public class AccessPointTypeDefinition
    {
        public AccessPointTypeDefinition(int nameResourceId)
        {
            NameResourceID = nameResourceId;
        }

        /// <summary>The number of the translated name.</summary>
        public int NameResourceID { get; private set; }
    }

    /// <summary>How the client names a kind of external system (the system a role connects to).</summary>
    public class ExternalSystemTypeDefinition
    {
        public ExternalSystemTypeDefinition(int nameResourceId)
        {
            NameResourceID = nameResourceId;
        }

        /// <summary>The number of the translated name.</summary>
        public int NameResourceID { get; private set; }
    }
}

namespace Lantedor.Synergis.Routables.Events
{
    using System;
    using Lantedor.Synergis.Common.Config;

    /// <summary>Describes events by their type.</summary>
    public static class EventBuilder
    {
        /// <summary>The number of the translated name of the event type (its [Enumeration] text); 0 when it has none.</summary>
        public static int GetName(EventTypeData eventTypeData)
        {
            if (eventTypeData == null)
            {
                return 0;
            }

            EnumerationAttribute attribute = eventTypeData.EventType.GetEnumerationAttribute();
            return attribute != null ? attribute.ResourceId : 0;
        }

        /// <summary>The number of the translated name of the event type (039's I/O zone page lists custom events by it).</summary>
        public static int GetName(Lantedor.Synergis.Common.Enumerations.EventType eventType)
        {
            return GetName(new EventTypeData(eventType));
        }

        /// <summary>A new event of the type, with no source yet; stamped now when <paramref name="timestamped"/>.</summary>
        public static Event Build(EventType eventType, bool timestamped)
        {
            return new TypedEvent { Type = eventType, Timestamp = timestamped ? DateTime.UtcNow : default(DateTime) };
        }

        /// <summary>An event known only by its type (the source of a manual action).</summary>
        private sealed class TypedEvent : Event
        {
        }

        /// <summary>False for an event type whose [Enumeration] hides it from lists (039's event tiles show no such event).</summary>
        public static bool IsVisible(EventType eventType)
        {
            EnumerationAttribute attribute = eventType.GetEnumerationAttribute();
            return attribute == null || attribute.Visible;
        }
    }
}
