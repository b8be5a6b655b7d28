/*
 * Polls one server until it is either gone from the data layer or answers an availability call
 * with true, then raises the matching event once and stops. The loop runs as a callflow iterator
 * started by the constructor, and each pass has three steps: it reads the server id list, starts
 * an asynchronous IsHostAvailable call and yields until the reply arrives, then ends the call. A
 * false answer or any caught exception leads to the Wait state and a sleep of WatchdogTimeout
 * before the next pass. Disposal only sets State and relies on IsDisposed, which the loop reads at
 * the top of each pass and after each reply.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Lantedor.Concurrency;
using Lantedor.Diagnostics.Logging;
using Lantedor.ServiceModel;
using Lantedor.ServiceModel.ServiceInterfaces;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.StreamManagement.Role.Common;
using Lantedor.StreamManagement.Role.DataLayer;
using Lantedor.StreamManagement.Role.EventArgs;

namespace Lantedor.StreamManagement.Role.AgentManagement
{
    /// <summary>
    /// LantedorServerAvailabilityChecker.
    /// </summary>
    public class LantedorServerAvailabilityChecker : Loggable
    {
        // Time in milliseconds to wait before checking the availability of the server again
        private const int WatchdogTimeout = 10000;

        //============================================================
        // READ-ONLY MEMBERS
        //============================================================

        /// <summary>
        /// Data access object.
        /// </summary>
        private readonly IDataAccess m_dataAccess;

        /// <summary>
        /// m_ lantedor server id
        /// </summary>
        private readonly Guid m_lantedorServerId;

        /// <summary>
        /// m_service portal
        /// </summary>
        private readonly ServicePortal m_servicePortal;

        //============================================================
        // PUBLIC MEMBERS
        //============================================================

        public DateTime LastCheckTimestamp;

        //############################################################
        // EVENT METHODS
        //############################################################

        public event EventHandler<LantedorServerAvailabilityEventArgs> LantedorServerAvailable;
        public event EventHandler<LantedorServerAvailabilityEventArgs> LantedorServerDeleted;

        //============================================================
        // PUBLIC PROPERTIES
        //============================================================

        public LantedorServerAvailabilityCheckerState State { get; set; }

        //============================================================
        // LIFECYCLE METHODS (CONSTRUCTION & DESTRUCTION)
        //============================================================

        /// <summary>
        /// Creates a new instance of the <see cref="LantedorServerAvailabilityChecker"/> class.
        /// </summary>
        /// <param name="lantedorServerId">The lantedor server id.</param>
        /// <param name="dataAccess">The data access.</param>
        /// <param name="servicePortal">The service portal.</param>
        public LantedorServerAvailabilityChecker(Guid lantedorServerId, IDataAccess dataAccess, ServicePortal servicePortal) : base(lantedorServerId.ToString())
        {
            
            m_lantedorServerId = lantedorServerId;
            m_dataAccess = dataAccess;
            m_servicePortal = servicePortal;
            
            // State stays None until the first pass reaches the Checking step; a server missing on
            // the very first lookup ends the loop while State is still None.
            State = LantedorServerAvailabilityCheckerState.None;

            // Polling starts here, inside the constructor, so the first lookup can run before the
            // caller has finished wiring up the events.
            Callflow.BeginExecute(CheckServerAvailability(), ar =>
                                                                 {
                                                                     try
                                                                     {
                                                                         ar.EndExecute();
                                                                     }
                                                                     catch (System.Exception ex)
                                                                     {
                                                                         // Each pass catches its own failures, so only a
                                                                         // failure outside them is logged here; no further
                                                                         // checks happen after that.
                                                                         Logger.TraceError(ex, 
                                                                             "Asynchronous exception occurred while checking server availability...");
                                                                     }
                                                                 });
        }

        /// <summary>
        /// An availability call or sleep that is already pending still completes; the loop stops
        /// when it next reads IsDisposed, and after that it raises no event.
        /// </summary>
        protected override void OnDispose()
        {
            State = LantedorServerAvailabilityCheckerState.Disposed;

            base.OnDispose();
        }
        
        /// <summary>
        /// Each yielded continuation suspends the iterator until Callflow resumes it: the
        /// AsyncContinuation when the host proxy callback fires, and Callflow.Sleep once the
        /// timeout has elapsed.
        /// </summary>
        private IEnumerator<IContinuation> CheckServerAvailability()
        {
            // These are declared outside the try blocks because C# forbids yield return inside a
            // try that has a catch, so the call is started in one try and finished in another, and
            // these locals carry the proxy and continuation across the yield between them.
            ServiceHostProxy hostProxy;
            AsyncContinuation ac;

            while(!IsDisposed)
            {   
                try
                {
                    var lantedorServerIds = m_dataAccess.LantedorServer.GetLantedorServerIds();

                    // The list of ids is read fresh on every pass, so removing the server from the
                    // data layer ends the polling at the next pass.
                    if (!lantedorServerIds.Contains(m_lantedorServerId))
                    {
                        // The Lantedor Server is no longer in the Directory

                        // Notify main thread
                        LantedorServerDeleted.Raise(this, new LantedorServerAvailabilityEventArgs(m_lantedorServerId));
                        // Leaving the loop ends the iterator for good, and State keeps its value
                        // from the previous pass.
                        break;
                    }

                    State = LantedorServerAvailabilityCheckerState.Checking;

                    Logger.TraceInformation("CheckServerAvailability => Checking if server is available. LantedorServerId={0}", m_lantedorServerId);

                    hostProxy = m_servicePortal.GetHostProxy(m_lantedorServerId);

                    ac = new AsyncContinuation();
                    hostProxy.BeginIsHostAvailable(ac.Callback, null);
                }
                catch (System.Exception ex)
                {
                    // A failed lookup or call start ends only this pass; the next one follows the
                    // wait.
                    Logger.TraceInformation(ex, "CheckServerAvailability => Exception while starting the availability check. LantedorServerId={0}... ", m_lantedorServerId);
                    goto Wait;
                }
                // The call was started with ac.Callback, so the iterator resumes here only after
                // the host proxy reports completion.
                yield return ac;

                try
                {
                    // When the object was disposed while the call was in flight, the iterator
                    // stops without ending the call and without raising any event.
                    if (IsDisposed) yield break;
                    // The timestamp is taken before EndIsHostAvailable, so it also moves forward
                    // on passes where ending the call throws.
                    LastCheckTimestamp = DateTime.Now;
                    var serverAvailable = hostProxy.EndIsHostAvailable(ac.CallbackValue);

                    if(!serverAvailable)
                    {
                        Logger.TraceInformation("CheckServerAvailability => Server still not available. LantedorServerId={0}", m_lantedorServerId);
                    }
                    else
                    {
                        Logger.TraceInformation("CheckServerAvailability => Server is now available! LantedorServerId={0}", m_lantedorServerId);

                        // Notify main thread
                        LantedorServerAvailable.Raise(this,new LantedorServerAvailabilityEventArgs(m_lantedorServerId));
                        // After a positive answer the checker makes no further checks; State stays
                        // Checking.
                        break;
                    }
                }
                catch (ServiceHostUnreachableException)
                {
                    // An unreachable host is treated like a false answer and is logged without the
                    // exception details.
                    Logger.TraceInformation("CheckServerAvailability => Server still not available (ServiceHostUnreachableException). LantedorServerId={0}", m_lantedorServerId);
                }
                catch (System.Exception ex)
                {
                    Logger.TraceInformation(ex, "CheckServerAvailability => Exception while checking server availability. LantedorServerId={0}... ", m_lantedorServerId);
                }

                // The references are dropped before the sleep, so the next pass gets a new proxy
                // and continuation.
                hostProxy = null;
                ac = null;

            Wait:
                // Take a break until next try
                Logger.TraceInformation("CheckServerAvailability => Preparing to wait before next check. LantedorServerId={0}", m_lantedorServerId);

                State = LantedorServerAvailabilityCheckerState.Wait;
                // The while condition is checked again after the 10000 ms sleep, so disposal
                // during the sleep ends the loop without a further lookup.
                yield return Callflow.Sleep(WatchdogTimeout);
            }
        }
    }
}
