using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Ccr.Core;
using UnitDriverCommon;

namespace UnitDriverBase
{
    /// <summary>
    /// Contract for the discovery side of a driver, separate from the per-unit driver.
    /// </summary>
    public abstract class IUnitDriverDiscoveryImpl : IDisposable
    {
        protected IUnitDriverDiscoveryImpl()
        {
        }

        #region IUnitDriverDiscovery interface 
        /// <summary>
        /// Called before any other member; gives the callback adapter and the queue to run tasks
        /// on.
        /// </summary>
        public abstract void Init(IUnitDriverDiscoveryCallbacks comAdapter, DispatcherQueue dispatcherQueue);
        /// <summary>
        /// Get the discovery name.
        /// </summary>
        /// <returns>The unique discovery name.</returns>
        public abstract string DiscoveryName
        {
            get;
        }

        public abstract void SetDiscoverySpecificConfig(SetConfigParams configParams);

       /// <summary>
        /// Get detailed capabilities of the driver.
        /// </summary>
        public abstract void GetDiscoveryCaps(out OnDiscoveryGetCaps caps);

        /// <summary>
        /// Send a config from DriverParams
        /// </summary>
        /// <param name="setConfigParams">The config parameters.</param>
        public abstract IEnumerator<ITask> SetDiscoveryConfig(Guid unitGuid, SetConfigParams setConfigParams, ResponseMsg responseMsg);

        /// <summary>
        /// Send a command of discoveryment from CommandParams
        /// </summary>
        /// <param name="command">The command.</param>
        public abstract IEnumerator<ITask> SendDiscoveryCommand(Guid unitGuid, DiscoveryCommand command, ResponseMsg responseMsg);

        #endregion

        #region Dispose
        public abstract void Dispose();
        #endregion

    }
}
