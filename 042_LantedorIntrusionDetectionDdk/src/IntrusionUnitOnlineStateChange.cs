/*
 * Carries an intrusion unit's online-state transition and exposes the base event-args values
 * through explicit IIntrusionUnitChange and IIntrusionUnitOnlineStateChange members. Create sets
 * the current and previous states, both identifiers and the timestamp. AlarmPanel and
 * BoIntrusionUnit are left at their defaults and can be reached only through the interface. Visit
 * hands the object to the processor's Process overload for this type.
 */
using System;
using System.Threading.Tasks;
using Lantedor.Sdk.Intrusion;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.IntrusionDetection.Ddk
{
    public class IntrusionUnitOnlineStateChange : IntrusionUnitChangedEventArgs, IIntrusionUnitOnlineStateChange
    {
        /// <summary>
        /// Set by Create and read back through the interface as PreviousState. The base class's
        /// OnlineState supplies State.
        /// </summary>
        public AlarmPanelOnlineState m_previousState;

        /// <summary>
        /// These are explicit auto-properties, so they can be read or written only through an
        /// IIntrusionUnitChange reference. Create never assigns them.
        /// </summary>
        AlarmPanel IIntrusionUnitChange.AlarmPanel { get; set; }

        IBOIntrusionUnit IIntrusionUnitChange.BoIntrusionUnit { get; set; }

        string IIntrusionUnitChange.IntrusionUnitIdentifier => IntrusionUnitIdentifier;

        DateTime IIntrusionUnitChange.Timestamp => Timestamp;

        string IIntrusionUnitChange.UniqueId => UniqueId;

        AlarmPanelOnlineState IIntrusionUnitOnlineStateChange.PreviousState => m_previousState;

        AlarmPanelOnlineState IIntrusionUnitOnlineStateChange.State => OnlineState;

        public static IntrusionUnitOnlineStateChange Create(AlarmPanelOnlineState state,
                                                AlarmPanelOnlineState previousState,
                                                string intrusionUnitUniqueId,
                                                string intrusionUnitIdentifier,
                                                DateTime timestamp)
                                                    => new IntrusionUnitOnlineStateChange() {
                                                        IntrusionUnitIdentifier = intrusionUnitIdentifier,
                                                        OnlineState = state,
                                                        m_previousState = previousState,
                                                        Timestamp = timestamp,
                                                        UniqueId = intrusionUnitUniqueId
                                                    };

        /// <summary>
        /// Awaits the Process overload chosen for this type. The returned task completes when
        /// processing finishes and carries any exception that Process throws.
        /// </summary>
        async Task IChange.Visit(IChangeProcessor processor) => await processor.Process(this);
    }
}
