namespace Lantedor.Archiver
{
    using Lantedor.Archiver.Common.Interfaces;
    using Lantedor.Archiver.Entities;
    using Lantedor.Diagnostics.Common;
    using Lantedor.Platform.Security;
    using Lantedor.ServiceModel.Publishing;
    using Lantedor.VideoSurveillance.Archiver.Common.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// This is the test hook manager implementation
    /// </summary>
    class TestHookManager : LantedorService, ITestHook, IArchiverAgentService
    {
        IOmnicastArchiver m_omnicastArchiver;

        #region Properties

        /// <summary>
        /// AgentId property
        /// </summary>
        public Guid AgentId
        {
            get;
            private set;
        }

        /// <summary>
        /// We always return true for the validity of the test hook manager
        /// </summary>
        public bool IsValid
        {
            get { return true; }
        }

        /// <summary>
        /// Gx Test Hook property
        /// </summary>
        private GxTestHookClass GxTestHook
        {
            // Each access builds a new GxTestHookClass, so no hook state is held between calls
            // through this property.
            get { return new GxTestHookClass(); }
        }

        /// <summary>
        /// Implementation of IArchiverAgentService.WorkerThread
        /// </summary>
        public IArchiverAgentWorkerThread WorkerThread
        {
            get;
            set;
        }
        #endregion

        #region ITestHook Methods

        /// <summary>
        /// Returns the list of available commands for testing purposes.
        /// </summary>
        /// <returns>
        /// The list of available commands.
        /// </returns>
        public List<string> GetAvailableCommands()
        {
            // Splitting on Environment.NewLine with StringSplitOptions.None keeps empty entries,
            // so a trailing newline yields an empty last command; for example "A\r\nB\r\n" gives
            // "A", "B" and "".
            return GxTestHook.GetAvailableCommands().Split(new string[] { Environment.NewLine }, StringSplitOptions.None).ToList();
        }

        /// <summary>
        /// Single entry point for commands simulating errors for unit testing purposes.
        /// </summary>
        /// <param name="key">Key that identifies is the command controls memory error, archiver error or a generic ArchiverException.</param>
        /// <param name="id">Key identifying entity. e.g. Stream ID or Stream Provider ID.</param>
        /// <param name="cmd">The hook command to test.</param>
        /// <returns>Return true if the command is valid and on point.</returns>
        public bool Trigger(string key, string id, string cmd)
        {
            // The key, id and command are passed through unchanged; their validation happens in
            // the hook class.
            return GxTestHook.Trigger(key, id, cmd);
        }
        #endregion

        /// <summary>
        /// Sets the omnicast archiver reference and the agent id.
        /// </summary>
        /// <param name="agentId">The agent id.</param>
        /// <param name="omnicastArchiver">Omnicast Archiver reference.</param>
        internal void SetOmnicastArchiver(Guid agentId, IOmnicastArchiver omnicastArchiver)
        {
            AgentId = agentId;

            // The archiver reference is stored for the service but is not read by any member shown
            // here.
            m_omnicastArchiver = omnicastArchiver;
        }
    }
}
