using Lantedor.IntrusionDetection.Common.Enumerations;
using System;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>
    /// Specific event arguments for the <see cref="IntrusionArea"/>.AlarmRaised event.
    /// </summary>
    /// <remarks>
    /// This API only applies to <c>IDS</c> v3.0 or greater.
    /// </remarks>
    public class IntrusionAreaAlarmRaisedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets a value indicating if the alarm was triggered by one or more input.
        /// </summary>
        public bool IsInputInvolved { get; private set; }

        /// <summary>
        /// Gets the name of the input(s) that triggered the alarm.
        /// </summary>
        public string TriggeringInput { get; private set; }

        /// <summary>
        /// <see cref="IntrusionAreaAlarmRaisedEventArgs"/> constructor.
        /// </summary>
        public IntrusionAreaAlarmRaisedEventArgs() : this(string.Empty)
        {
        }

        /// <summary>
        /// <see cref="IntrusionAreaAlarmRaisedEventArgs"/> constructor.
        /// </summary>
        /// <param name="triggeringInput">The name of the input(s) that triggered the alarm.</param>
        public IntrusionAreaAlarmRaisedEventArgs(string triggeringInput)
        {
            // The name is stored as given, so a null argument stays null here rather than being
            // turned into an empty string.
            TriggeringInput = triggeringInput;
            // Derived from the name alone: null or empty means no input is involved, so the
            // parameterless constructor always yields false, and any non-empty name, even
            // whitespace, yields true.
            IsInputInvolved = !string.IsNullOrEmpty(triggeringInput);
        }
    }

    /// <summary>
    /// Specific event arguments for the <see cref="IntrusionArea"/>.BypassStateUpdated event
    /// </summary>
    /// <remarks>
    /// This API only applies to <c>IDS</c> v3.0 or greater.
    /// </remarks>
    public class IntrusionAreaBypassStateUpdatedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the current bypassed state of the intrusion area.
        /// </summary>
        public BypassedState CurrentState { get; private set; }

        /// <summary>
        /// Gets the previous bypassed state of the intrusion area.
        /// </summary>
        public BypassedState PreviousState { get; private set; }

        /// <summary>
        /// <see cref="IntrusionAreaBypassStateUpdatedEventArgs"/> constructor.
        /// </summary>
        /// <param name="previousState">Previous bypassed state.</param>
        /// <param name="currentState">Current bypassed State.</param>
        public IntrusionAreaBypassStateUpdatedEventArgs(BypassedState previousState, BypassedState currentState)
        {
            // Both states are stored as passed, with no check that they differ, so subscribers may
            // receive an update where previous and current are the same.
            PreviousState = previousState;
            CurrentState = currentState;
        }
    }

    /// <summary>
    /// Specific event arguments for the <see cref="IntrusionArea"/>.StateUpdated event.
    /// </summary>
    /// <remarks>
    /// This API only applies to <c>IDS</c> v3.0 or greater.
    /// </remarks>
    public class IntrusionAreaStateUpdatedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the current state of the intrusion area.
        /// </summary>
        public IntrusionAreaState CurrentState { get; private set; }

        /// <summary>
        /// Gets the previous state of the intrusion area.
        /// </summary>
        public IntrusionAreaState PreviousState { get; private set; }

        /// <summary>
        /// <see cref="IntrusionAreaStateUpdatedEventArgs"/> constructor.
        /// </summary>
        /// <param name="previousState">Previous intrusion area state.</param>
        /// <param name="currentState">Current intrusion area state.</param>
        public IntrusionAreaStateUpdatedEventArgs(IntrusionAreaState previousState, IntrusionAreaState currentState)
        {
            // The pair is kept exactly as given; nothing here validates that the transition from
            // previous to current is one the area can actually make.
            PreviousState = previousState;
            CurrentState = currentState;
        }
    }

    /// <summary>
    /// Specific event arguments for the <see cref="Input"/>.BypassStateUpdated event.
    /// </summary>
    /// <remarks>
    /// This API only applies to <c>IDS</c> v3.0 or greater.
    /// </remarks>
    public class InputBypassStateUpdatedEventArgs : EventArgs
    {
        #region Properties

        /// <summary>
        /// Gets the bypassed state of the input.
        /// </summary>
        public BypassedState CurrentState { get; private set; }

        /// <summary>
        /// Gets the previous bypassed state of the input.
        /// </summary>
        public BypassedState PreviousState { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// <see cref="InputBypassStateUpdatedEventArgs"/> constructor.
        /// </summary>
        /// <param name="previousState">Previous bypassed state.</param>
        /// <param name="currentState">Current bypassed State.</param>
        public InputBypassStateUpdatedEventArgs(BypassedState previousState, BypassedState currentState)
        {
            // The order of the parameters is previous then current, the reverse of the property
            // declarations, so callers passing positionally must keep that order.
            PreviousState = previousState;
            CurrentState = currentState;
        }

        #endregion
    }

    /// <summary>
    /// Specific event arguments for the <see cref="Input"/>.StateUpdated event.
    /// </summary>
    /// <remarks>
    /// This API only applies to <c>IDS</c> v3.0 or greater.
    /// </remarks>
    public class InputStateUpdatedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the current state of the input.
        /// </summary>
        public InputState CurrentState { get; private set; }

        /// <summary>
        /// Gets the previous state of the input.
        /// </summary>
        public InputState PreviousState { get; private set; }

        /// <summary>
        /// <see cref="InputStateUpdatedEventArgs"/> constructor.
        /// </summary>
        /// <param name="previousState">Previous input state.</param>
        /// <param name="currentState">Current input state.</param>
        public InputStateUpdatedEventArgs(InputState previousState, InputState currentState)
        {
            // Like the other state events, the values are captured once at construction and the
            // private setters keep them fixed for every subscriber.
            PreviousState = previousState;
            CurrentState = currentState;
        }
    }
}
