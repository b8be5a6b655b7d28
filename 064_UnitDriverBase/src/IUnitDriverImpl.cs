/*
 * Defines the abstract contract for a unit driver, which is set up through Init with a callbacks
 * object and a CCR dispatcher queue. Per-unit operations are coroutine-style methods, and disposal
 * follows the standard dispose pattern.
 */
using Microsoft.Ccr.Core;
using System;
using System.Collections.Generic;
using UnitDriverCommon;

namespace UnitDriverBase
{
    public abstract class IUnitDriverImpl : IDisposable
    {
        private bool m_isDisposed = false;

        public abstract void Init(IUnitDriverCallbacks comAdapter, DispatcherQueue dispatcherQueue);
        public abstract string DriverName { get; }
        public abstract void SetDriverConfig(SetConfigParams setConfigParams);

        /// <summary>
        /// Each operation is a CCR iterator yielding ITask steps and receives a ResponseMsg; all
        /// but FirmwareUpgrade target one unit by Guid.
        /// </summary>
        public abstract IEnumerator<ITask> Connect(Guid unitGuid, ConnectParams connectParams, ResponseMsg responseMsg);
        public abstract IEnumerator<ITask> Disconnect(Guid unitGuid, ResponseMsg responseMsg);
        public abstract IEnumerator<ITask> GetCapabilities(Guid unitGuid, ResponseMsg responseMsg);
        public abstract IEnumerator<ITask> SetConfig(Guid unitGuid, SetConfigParams setConfigParams, ResponseMsg responseMsg);
        public abstract IEnumerator<ITask> SendCommand(Guid unitGuid, Command command, ResponseMsg responseMsg);
        public abstract IEnumerator<ITask> FirmwareUpgrade(FirmwareUpgradeParams firmwareUpgradeParams, ResponseMsg responseMsg);
        /// <summary>
        /// Returns true unless a subclass overrides it.
        /// </summary>
        public virtual bool DriverCreatesCaps => true;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The base only sets the flag, so repeated calls change nothing; overrides add their own
        /// cleanup.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_isDisposed)
            {
                m_isDisposed = true;
            }
        }

        /// <summary>
        /// Passes false to show the call comes from finalization rather than from Dispose().
        /// </summary>
        ~IUnitDriverImpl()
        {
            Dispose(false);
        }
    }
}
