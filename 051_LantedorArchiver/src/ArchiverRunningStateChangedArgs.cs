namespace Lantedor.Archiver
{
    using System;
    using System.Runtime.Serialization;
    using Lantedor.Archiver.Entities;

    /// <summary>
    /// Args for the event fired by ArchiverAgent when ArchiverLibrary reports a change ins the runnning state
    /// </summary>
    [DataContract]
    public class ArchiverRunningStateChangedArgs : EventArgs
    {
        #region Public constructors

        /// <summary>
        /// Constructor of an archiver running state changed event args.
        /// </summary>
        /// <param name="agentId">The archiver agent id.</param>
        /// <param name="runningState">The running state.</param>
        /// <param name="e">The exception causing the running state to change.</param>
        public ArchiverRunningStateChangedArgs(Guid agentId, ArchiverRunningState runningState, Exception e)
        {
            AgentId = agentId;
            RunningState = runningState;
            // Only the exception text is kept, so the args stay serializable; with no exception
            // the Exception property remains null.
            if (e != null)
            {
                // ToString includes the type, message, inner exceptions and stack trace, not just
                // the message.
                Exception = e.ToString();
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// The archiver agent identifier.
        /// </summary>
        [DataMember]
        public Guid AgentId { get; set; }

        /// <summary>
        /// The running state.
        /// </summary>
        [DataMember]
        public ArchiverRunningState RunningState { get; set; }

        /// <summary>
        /// The exception causing the state to change.
        /// </summary>
        [DataMember]
        public string Exception { get; set; }

        #endregion
    }
}
