/*
 * Keeps a cached set of LantedorServer rows through the DataAccessObjectCached base and answers
 * subnet, proxy, availability and agent-support queries over that set with GetWhere predicates.
 * Every add, delete and update raised by the base becomes one LantedorServerModified event, after
 * the cache size is logged. When LantedorServerAvailabilityGetter is set, the subnet and agent
 * queries also drop servers it reports as unavailable.
 */
using Lantedor.Diagnostics;
using Lantedor.Diagnostics.Logging;
using Lantedor.Network;
using Lantedor.Net.Streaming;
using Lantedor.Security;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.Interfaces;
using Lantedor.Sentinel.Common.XmlBusinessObjects;
using Lantedor.StreamManagement.Common;
using Lantedor.StreamManagement.DataLayer.Helpers;
using Lantedor.StreamManagement.Role.DataLayer.Helpers;
using Lantedor.StreamManagement.Role.Interfaces;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;
using Lantedor.VideoSurveillance;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace Lantedor.StreamManagement.Role.DataLayer
{
    public class LantedorServerDataAccess : DataAccessObjectCached<LantedorServer, Guid>
    {
        #region Properties

        public ILantedorServerAvailabilityGetter LantedorServerAvailabilityGetter { get; set; }

        #endregion

        #region Events

        /// <summary>
        /// Raised when a LantedorServer cache is modified
        /// </summary>
        public event EventHandler<System.EventArgs> LantedorServerModified;

        #endregion

        #region Constructors

        public LantedorServerDataAccess(DataAccessContext dataAccessContext, DataAccess dataAccess, params ForeignKeyTableInfo<IDataAccessObject>[] foreignKeyInfos)
            : base(dataAccessContext, dataAccess, foreignKeyInfos)
        {
            // Add, delete and update all go through one handler, so subscribers see a single
            // LantedorServerModified event whatever the change was.
            EventAdded += OnObjectUpdated;
            EventDeleted += OnObjectUpdated;
            EventUpdated += OnObjectUpdated;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Detaches the same handler the constructor attached before the base disposes, so
        /// subscribers get no further LantedorServerModified calls from base events.
        /// </summary>
        public override void Dispose()
        {
            EventAdded -= OnObjectUpdated;
            EventDeleted -= OnObjectUpdated;
            EventUpdated -= OnObjectUpdated;
            base.Dispose();
        }

        /// <summary>
        /// Logs the size of the base's m_oValues and passes the base event's args unchanged to
        /// LantedorServerModified subscribers.
        /// </summary>
        protected void OnObjectUpdated(object sender, System.EventArgs args)
        {
            m_Logger.TraceDebug(
                string.Format("There are now {0} LantedorServers in the cache", m_oValues.Count));
            RaiseLantedorServerModified(args);
        }

        /// <summary>
        /// Get the ids of all LantedorServers.
        /// </summary>
        public IList<Guid> GetLantedorServerIds()
        {
            return GetIds();
        }

        public IList<LantedorServer> GetLantedorServersOnSubnet(Guid subnet)
        {
            return GetWhere(genServer => genServer.Subnet == subnet && genServer.Available && IsNotFilteredOut(genServer));
        }

        public IList<LantedorServer> GetProxyServers(Guid subnet)
        {
            return GetLantedorServersOnSubnet(subnet).Where(o => o.IsProxy).ToList();
        }

        /// <summary>
        /// Checks only the stored Available flag, so a server whose flag is true but which the
        /// availability getter rejects is not included.
        /// </summary>
        public IList<LantedorServer> GetUnavailableServers()
        {
            return GetWhere(genServer => !genServer.Available);
        }

        /// <summary>
        /// A server qualifies when any bit of type is also set in SupportedAgentTypes. For example,
        /// SupportedAgentTypes 5 (bits 1 and 4) matches a type of 4 but not 2. The whole filtered
        /// list is built just to compare its count with zero.
        /// </summary>
        public bool IsAgentSupportedOnSubnet(Guid subnet, AgentTypes type)
        {
            return GetWhere(genServer => genServer.Available
                && (genServer.SupportedAgentTypes & (int)type) != 0
                && genServer.Subnet == subnet
                && IsNotFilteredOut(genServer)).Count != 0;
        }

        /// <summary>
        /// True when any available, unfiltered owner server supports playback agents and has a
        /// nonzero MaximumPlaybackStreams. ownerServers may be enumerated once per candidate
        /// server, so pass a materialized collection.
        /// </summary>
        public bool IsAgentPlaybackLimitedOwnerServers(IEnumerable<Guid> ownerServers)
        {
            return GetWhere(genServer => genServer.Available
               && (genServer.SupportedAgentTypes & (int)AgentTypes.Playback) != 0
               && ownerServers.Contains(genServer.Id)
               && genServer.MaximumPlaybackStreams != 0
               && IsNotFilteredOut(genServer)).Count != 0;
        }

        /// <summary>
        /// Returns a new list of the servers the getter reports as available, or the input list
        /// itself when no getter is set.
        /// </summary>
        private IList<LantedorServer> FilterAvailables(IList<LantedorServer> lantedorServers)
        {
            if (LantedorServerAvailabilityGetter != null)
            {
                var availablesServers = lantedorServers.Where(o => LantedorServerAvailabilityGetter.IsAvailable(o.Id)).ToList();

                return availablesServers;
            }

            return lantedorServers;
        }

        /// <summary>
        /// With no getter every server passes, and the subnet and agent queries then rely on the
        /// Available flag alone.
        /// </summary>
        private bool IsNotFilteredOut(LantedorServer lantedorServers)
        {
            return LantedorServerAvailabilityGetter == null || LantedorServerAvailabilityGetter.IsAvailable(lantedorServers.Id);
        }

        #region Event raiser

        private void RaiseLantedorServerModified(System.EventArgs e)
        {
            // Copying the delegate first means a subscriber removed between the null check and the
            // call cannot cause a null invocation.
            EventHandler<System.EventArgs> handler = LantedorServerModified;
            if (handler != null)
                handler(this, e);
        }

        #endregion

        /// <summary>
        /// Use to Display the content of the LantedorServer Cache
        /// </summary>
        [UserCommand("MediaRouter DB commands")]
        [DebugMethod(DisplayName = "Display LantedorServer cache")]
        internal void Debug_DisplayCache()
        {
            // Appends each cached server's Id, one per line, to the debug output buffer.
            StringBuilder sb = DebugMethodContext.Output;
            foreach (LantedorServer lantedorServer in m_oValues.Values)
            {
                sb.AppendLine(lantedorServer.ToString());
            }
        }

        #endregion
    }
}
