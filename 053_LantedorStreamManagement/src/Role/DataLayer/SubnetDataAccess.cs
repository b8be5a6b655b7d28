using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Diagnostics.Logging;
using Lantedor.StreamManagement.Role.DataLayer.Helpers;

namespace Lantedor.StreamManagement.Role.DataLayer
{
    /// <summary>
    /// SubnetDataAccess is a thread safed data access object for Subnet object
    /// </summary>
    public class SubnetDataAccess : DataAccessObjectCached<Subnet, Guid>
    {
        #region events
        /// <summary>
        /// invoked when the subnet set has been modified
        /// </summary>
        public event EventHandler<System.EventArgs> SubnetsModified;
        #endregion

        /// <summary>
        /// Only read by Get, which stamps IsDefaultNetwork on the returned copy; the cached objects
        /// are never marked.
        /// </summary>
        public Guid DefaultNetworkId { get; set; }

        #region constructors
        /// <summary>
        /// The Constructor
        /// </summary>
        /// <param name="dataAccessContext">DataAccess context</param>
        /// <param name="dataAccess">DataAccess object for DataObject</param>
        /// <param name="foreignKeyInfos">The foreign keys the data objects needs</param>
        public SubnetDataAccess(DataAccessContext dataAccessContext, DataAccess dataAccess, params ForeignKeyTableInfo<IDataAccessObject>[] foreignKeyInfos)
            : base(dataAccessContext, dataAccess, foreignKeyInfos)
        {
            // Forwards the base add, delete and update notifications as one SubnetsModified event;
            // the handlers are removed again in Dispose.
            EventAdded += RaiseSubnetsModified;
            EventDeleted += RaiseSubnetsModified;
            EventUpdated += RaiseSubnetsModified;
        }
        #endregion

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        public override void Dispose()
        {
            // Unsubscribe before the base clears the cache so no SubnetsModified is raised while
            // disposing.
            EventAdded -= RaiseSubnetsModified;
            EventDeleted -= RaiseSubnetsModified;
            EventUpdated -= RaiseSubnetsModified;

            base.Dispose();
        }

        /// <summary>
        /// The base returns a clone, so setting IsDefaultNetwork here never touches the cached
        /// object.
        /// </summary>
        public override Subnet Get(Guid id)
        {
            var subnet = base.Get(id);
            if (subnet != null)
            {
                subnet.IsDefaultNetwork = subnet.Id == DefaultNetworkId;
            }

            return subnet;
        }

        public Subnet GetSubnetForLocator(Guid streamLocatorId)
        {
            // If several subnets share the locator, the one returned depends on dictionary order;
            // null when none matches.
            return GetWhere(subnet => subnet.StreamLocator == streamLocatorId).FirstOrDefault();
        }

        /// <summary>
        /// inform the listeners that the subnets have been modified
        /// </summary>
        /// <param name="sender">the sender</param>
        /// <param name="e">its args</param>
        private void RaiseSubnetsModified(object sender, System.EventArgs e)
        {
            // Copy to a local so a listener removed by another thread between the check and the
            // call cannot cause a null invocation.
            var handler = SubnetsModified;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        [UserCommand("MediaRouter DB commands"), DebugMethod(DisplayName = "Display Subnet cache")]
        internal void Debug_DisplayCache()
        {
            var outputText = DebugMethodContext.Output;

            // Reads the dictionary without taking the read lock.
            foreach (var subnet in m_oValues.Values)
            {
                outputText.AppendLine(subnet.ToString());
            }
        }
    }
}
