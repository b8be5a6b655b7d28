using System;

namespace Lantedor.Synergis.Common.Interfaces.Actions
{
    /// <summary>Where an action is being chosen; the flags combine, and an action service lists the types each usage allows.</summary>
    [Flags]
    public enum ActionUsage
    {
        None = 0,
        /// <summary>The action is sent as soon as it is configured (a hot action).</summary>
        Immediate = 1,
        /// <summary>The action may name its recipient by a wildcard (the source of the triggering event).</summary>
        Wildcard = 2,
        /// <summary>The action runs when a threat level is set or cleared.</summary>
        ThreatLevel = 4,
        // Named by 054 (the video module's action editors and handlers).
        /// <summary>The action is configured in an event-to-action.</summary>
        Standard = 8,
        /// <summary>The action is run by a client action handler.</summary>
        ActionHandler = 16,
        All = Immediate | Wildcard | ThreatLevel | Standard | ActionHandler,
    }
}
