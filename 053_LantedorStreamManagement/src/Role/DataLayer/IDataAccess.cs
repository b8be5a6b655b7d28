using System;

namespace Lantedor.StreamManagement.Role.DataLayer
{
    /// <summary>
    /// Defines an interface showing what data access must have.
    /// </summary>
    public interface IDataAccess
    {
        /// <summary>
        /// Gets the Lantedor Server data access helper
        /// </summary>
        LantedorServerDataAccess LantedorServer { get; }

        /// <summary>
        /// Gets the Ip Range data access helper
        /// </summary>
        IpRangeDataAccess IpRange { get; }

        /// <summary>
        /// Gets the NetworkRoute data access helper
        /// </summary>
        NetworkRouteDataAccess NetworkRoute { get; }

        /// <summary>
        /// Gets the StreamFilter data access helper
        /// </summary>
        StreamFilterDataAccess StreamFilter { get; }

        /// <summary>
        /// Gets the StreamAgent data access helper
        /// </summary>
        StreamFilterAgentDataAccess StreamFilterAgent { get; }

        /// <summary>
        /// Gets the Stream Owner data access helper
        /// </summary>
        StreamOwnerDataAccess StreamOwner { get; }

        /// <summary>
        /// Gets the StreamSource data access helper
        /// </summary>
        StreamSourceDataAccess StreamSource { get; }

        /// <summary>
        /// Gets the Subnet data access helper
        /// </summary>
        SubnetDataAccess Subnet { get; }

        /// <summary>
        /// Gets the Stream Locator data access helper
        /// </summary>
        StreamLocatorDataAccess StreamLocator { get; }
    }
}
