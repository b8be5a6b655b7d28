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
        /// <summary>The action is configured as a reaction to an event (event-to-action).</summary>
        Standard = 8,
        Reaction = Standard,
        /// <summary>The action is run by a client action handler.</summary>
        ActionHandler = 16,
        /// <summary>The action is configured as a shortcut (hot action) a user runs.</summary>
        Shortcut = 32,
        /// <summary>Every usage.</summary>
        All = Immediate | Wildcard | ThreatLevel | Standard | ActionHandler | Shortcut,
        Any = All,
        // Named by 039 (its action editors): an action configured in an event-to-action, a scheduled task, a rule
        // watcher, or offered on kiosks only.
        TriggerFromEvent = 64,
        TriggerFromTask = 128,
        TriggerFromRuleWatcher = 256,
        KiosksOnly = 512,
    }
}
