namespace Lantedor.Platform.Windows.Controls.Filters
{
    using System;
    using System.Collections.Generic;
    using Lantedor.Synergis.Common.Config;
    using Lantedor.Synergis.Common.Enumerations;

    /// <summary>
    /// Configuration used to initialize a <see cref="EventTypeFilter"/>
    /// </summary>
    public abstract class EventFilterConfig
    {
        #region Properties
        /// <summary>
        /// Gets a list of entity type to display from least as top node to most as last node.
        /// Use a single type to display only the events related to that entity type
        /// Use multiple entity type to build a tree. All events related to the entity type will be left and the more specific node will be displayed left from them.
        /// If null, no event will be displayed except thoe specified by the exclusion
        /// </summary>
        /// <remarks>
        /// Most classes derived from EventFilterConfig won't need to specify any entity type. They will inherit from a more specfic
        /// Configuration class (isf such a class exits) and specify a list of EntityType to meet their needs.
        /// </remarks>
        public virtual IList<EntityType> EntityTypes
        {
            // Returning null means no entity-type events are shown; derived configurations
            // override this to pick types.
            get { return null; }
        }

        /// <summary>
        /// Gets a list of <see cref="EventTypeData"/> which must not be displayed
        /// </summary>
        public virtual IList<EventTypeData> Exclusions
        {
            // A new list is built on each get, so changes made by a caller are not kept.
            // UnknownEvent is excluded by default.
            get { return new List<EventTypeData> { new EventTypeData(Lantedor.Synergis.Common.Enumerations.EventType.UnknownEvent) }; }
        }

        /// <summary>
        /// Gets the role type filter
        /// If NOT EMPTY, will only display events which applies to the object of type having this roletype
        /// </summary>
        /// <remarks>
        /// If you use a role type which does not apply to one of the <seealso cref="EntityTypes"/> you will get nothing
        /// </remarks>
        public virtual Guid RoleType
        {
            // Guid.Empty means no role type restriction.
            get { return Guid.Empty; }
        }
        #endregion
    }
}
