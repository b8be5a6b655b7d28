/*
 * Decides whether a newly discovered device extension may be enrolled by this role.
 * IsAcceptedAsync runs three checks in order and stops at the first failure. First, some
 * configured discovery extension must accept the descriptor's discovery port. Second, no access
 * control unit in the datastore may have the same serial number. Third, the shared ownership
 * manager must report no current owner. A failure clears Accept, sets State to NotAccepted, sets
 * error code -2 or -3, and writes a reason text.
 */
using System.Threading.Tasks;
using Lantedor.AccessControl.UnitManagement.UnitConnection;
using Lantedor.AccessControl.UnitManagement.UnitConnection.Scheduler;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Sentinel.Common.Interfaces.XmlBusinessObject;
using Lantedor.Synergis.Routables.Notifications.AccessExtensionNotification;
using Lantedor.Synergis.Routables.Actions.Unit;
using static Lantedor.AccessControl.DirectoryProxyBridge.Helpers;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;
using System.Linq;
using System.Text;

namespace Lantedor.AccessControl.AccessManager.Strategies
{
    /// <summary>
    /// Returns true by default, when proper conditions are satisfied
    /// </summary>
    public class DefaultConnectionAcceptStrategy : INewConnectionAcceptStrategy
    {
        /// <summary>
        /// The constructor receives these dependencies and only stores them; the accept checks read
        /// them later.
        /// </summary>
        private readonly IDatastoreProxy m_proxy;
        private readonly IDiscoveryConfigurationSource m_discoveryConfig;
        private readonly ISharedUnitOwnershipManager m_sharedUnitOwnershipManager;

        /// <summary>
        /// Ctor
        /// </summary>
        public DefaultConnectionAcceptStrategy(IDiscoveryConfigurationSource discoveryConfig, IDatastoreProxy proxy, ISharedUnitOwnershipManager sharedUnitOwnershipManager)
        {
            m_sharedUnitOwnershipManager = sharedUnitOwnershipManager;
            m_discoveryConfig = discoveryConfig;
            m_proxy = proxy;
        }

        /// <summary>
        /// Any stops at the first extension that accepts the port, so only the extensions tried
        /// before it add a rejection message. The collected text is returned only when none
        /// accepts. For example, two rejecting extensions give "[2 discovery extensions
        /// initialized]" followed by two "descr DiscoveryPort:..., " entries. With no extensions at
        /// all, Any returns false and even port 0 is rejected.
        /// </summary>
        private bool CanDiscover(IDeviceExtensionDescriptor descr, out string summarydetails)
        {
            var details = new StringBuilder();
            var discConfig = m_discoveryConfig.Current.SupportedExtensions;
            details.AppendFormat("[{0} discovery extensions initialized]", discConfig.Count());
            var canDis = discConfig.Any(disc =>
            {
                string onemsg;
                var can = CanDiscover(disc, descr, out onemsg);
                if (!can)
                {
                    details.Append(onemsg + ", ");
                }

                return can;
            });

            summarydetails = canDis ? null : details.ToString();
            return canDis;
        }

        private bool CanDiscover(SupportedExtensionInfo e, IDeviceExtensionDescriptor descr, out string detailsIfNot)
        {
            // Port 0 is accepted by any extension without looking at that extension's port list.
            if (descr.DiscoveryPort == 0)
            {
                detailsIfNot = null;
                return true;
            }

            var can = e.Ports.Any(d => d == descr.DiscoveryPort);
            if (can)
            {
                detailsIfNot = null;
                return can;
            }

            // ToString() is called on this strategy object, not on the extension being checked.
            detailsIfNot = string.Format("descr DiscoveryPort:{0}, this: {1}", descr.DiscoveryPort, ToString());
            return can;
        }

        /// <summary>
        /// Simple implementation denying the connection if device is already known by this AccessManager. In that case we should only reconnect
        /// </summary>
        /// <param name="descriptor">The descriptor of the new device to evaluate</param>
        /// <returns>Is this new connection taken into account?!</returns>
        public async Task<ConnectionAcceptResult> IsAcceptedAsync(IDeviceExtensionDescriptor descriptor)
        {
            // The result starts out as accepted, and each failing branch below overwrites all four
            // fields.
            var result = new ConnectionAcceptResult { Accept = true, ErrorCode = 0, State = ManualUnitEnrollmentState.Accepted, NotAcceptedReason = null };
            string summary;
            if (!CanDiscover(descriptor, out summary))
            {
                result.NotAcceptedReason = string.Format("No discovery workflow created for this discovery port ({0}): {1}", descriptor.DiscoveryPort, summary);
                result.State = ManualUnitEnrollmentState.NotAccepted;
                result.ErrorCode = -2;
                result.Accept = false;
            }
            else
            {
                var serialNumber = descriptor.SerialNumber;
                // This scans every access control unit entity the datastore lists and compares
                // each one's serial number with the descriptor's. This check and the directory
                // check below share error code -3.
                if (m_proxy.EntityManager.GetEntityList(EntityType.AccessControlUnit).BOEntityOfType<IBOAccessControlUnit>(m_proxy, true, false).Any(unit => unit.SerialNumber == serialNumber))
                {
                    result.NotAcceptedReason = string.Format("This role already manages a unit with serial number {0}", serialNumber);
                    result.State = ManualUnitEnrollmentState.NotAccepted;
                    result.ErrorCode = -3;
                    result.Accept = false;
                }
                else
                {
                    // This is reached only when no local unit matched. Any non-null OwnerGuid
                    // counts as already owned, and the owner's FriendlyName goes into the reason.
                    var owner = await m_sharedUnitOwnershipManager.QueryCurrentOwner(serialNumber);
                    if (owner.OwnerGuid != null)
                    {
                        result.NotAcceptedReason = string.Format("Directory already contains a unit with this serial number, owned by {0}", owner.FriendlyName);
                        result.State = ManualUnitEnrollmentState.NotAccepted;
                        result.ErrorCode = -3;
                        result.Accept = false;
                    }
                }
            }

            return result;
        }
    }
}
