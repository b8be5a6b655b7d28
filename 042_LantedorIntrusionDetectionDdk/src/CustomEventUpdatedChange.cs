/*
 * Represents an update to a custom event as a change record that a change processor can consume.
 * It reuses the event-args base class for its data and exposes that data through explicit
 * interface members. Callers build instances through the static Create methods, which also stamp
 * the time, and Visit hands the instance to the processor.
 */
using System;
using System.Threading.Tasks;
using Lantedor.IntrusionDetection.Interfaces;

namespace Lantedor.IntrusionDetection.Ddk
{
    public class CustomEventUpdatedChange : CustomEventUpdatedEventArgs, ICustomEventUpdatedChange
    {
        #region Implementation of IChange

        #region Implementation of ICustomEventChange

        string ICustomEventChange.CustomEventName => CustomEventName;


        CustomEventTargetEntityType ICustomEventChange.CustomEventTargetEntityType => CustomEventTargetEntityType;

        Guid ICustomEventChange.CustomEventUniqueId => CustomEventUniqueId;

        /// <summary>
        /// This is the only interface member here with a setter, and writes go straight to the
        /// inherited property, so the interface view and the base class always hold the same value.
        /// </summary>
        string ICustomEventChange.IntrusionUnitIdentifier
        {
            get { return IntrusionUnitIdentifier; }
            set { IntrusionUnitIdentifier = value; }
        }

        DateTime ICustomEventChange.Timestamp => Timestamp;

        #endregion Implementation of ICustomEventChange

        #endregion Implementation of IChange

        #region Constructor

        /// <summary>
        /// The constructors are private so that callers go through Create, which is where Timestamp
        /// gets assigned.
        /// </summary>
        private CustomEventUpdatedChange(Guid customEventUniqueId
                                         , string customEventName
                                         , CustomEventTargetEntityType customEventTargetEntityType
                                         , string alarmPanelIdentifier = null)
            : base(customEventUniqueId, customEventName, customEventTargetEntityType, alarmPanelIdentifier)
        {
        }

        /// <summary>
        /// Constructor from <see cref="ICustomEvent"/>
        /// </summary>
        /// <param name="customEvent"></param>
        /// <param name="alarmPanelIdentifier"></param>
        private CustomEventUpdatedChange(ICustomEvent customEvent, string alarmPanelIdentifier = null)
            : base(customEvent, alarmPanelIdentifier)
        {
        }

        #endregion Constructor

        #region Factory

        public static CustomEventUpdatedChange Create(Guid customEventUniqueId
                                                      , string customEventName
                                                      , CustomEventTargetEntityType customEventTargetEntityType
                                                      , DateTime timestamp
                                                      , string alarmPanelIdentifier = null)
        {
            // The object initializer sets Timestamp after the base constructor has run, so any
            // value the base constructor placed there is replaced by the given timestamp.
            return new CustomEventUpdatedChange(customEventUniqueId, customEventName, customEventTargetEntityType, alarmPanelIdentifier) { Timestamp = timestamp };
        }

        public static CustomEventUpdatedChange Create(ICustomEvent customEvent, DateTime timestamp, string alarmPanelIdentifier = null)
        {
            return new CustomEventUpdatedChange(customEvent, alarmPanelIdentifier) { Timestamp = timestamp };
        }

        #endregion Factory

        #region Visitor

        /// <summary>
        /// Calls Process on the processor with this ICustomEventUpdatedChange instance
        /// </summary>
        /// <param name="processor">The processor to call</param>
        async Task IChange.Visit(IChangeProcessor processor)
        {
            // The cast makes overload resolution pick the processor's handler for updated custom
            // events, completing the visitor's double dispatch.
            await processor.Process((ICustomEventUpdatedChange)this);
        }

        #endregion Visitor
    }
}
