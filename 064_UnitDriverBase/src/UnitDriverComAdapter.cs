/*
 * Adapts a string- and XML-based driver interface onto the typed IUnitDriverImpl held in m_driver,
 * running each request as a CCR iterator on a private dispatcher queue. Every request method
 * parses the unit Guid and XML, then makes a ResponseMsg and a named inner causality. It yields
 * the driver call, then Validate turns any caught exception into an error response. The matching
 * event is raised with the serialized response. The driver reaches back through the
 * IUnitDriverCallbacks methods, and debug traces for the driver's name arrive through a listener
 * set up in the constructor. Dispose tears these down in a fixed order.
 */
using System;
using System.Collections.Generic;
using Microsoft.Ccr.Core;
using System.Threading;
using UnitDriverCommon;
using UnitDriversInterfaces;
using Cameras.Common.Parameters;

namespace UnitDriverBase
{
    /// <summary>
    /// Backbone of all the Unit Drivers.
    /// Take care of all the CCR stuff.
    /// </summary>
    public abstract class UnitDriverComAdapter : IUnitDriver, IDisposable, IUnitDriverCallbacks
    {
        // Every Unit Driver can have his own implementation and logic!
        protected IUnitDriverImpl m_driver;

        // Dispatchers and queues
        protected Dispatcher m_dispatcher;
        /// <summary>
        /// Queue on which every request iterator is scheduled; it is bound to m_dispatcher in the
        /// constructor.
        /// </summary>
        protected DispatcherQueue m_dispatcherQueue;

        // Trace into the Streaming SDK
        protected DebugTraceListener m_debugTraceListener;

        /// <summary>
        /// Set only at the end of Dispose(bool), and read by SendDebugTrace, which can run on
        /// another thread while disposal is under way.
        /// </summary>
        private bool m_disposed;

        /// <summary>
        /// Public disposal path: releases the dispatcher, queue and driver, and suppresses the
        /// finalizer so Dispose(false) is not run later.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Shared by Dispose and the finalizer; the guard makes repeated calls harmless. From the
        /// finalizer (disposing false) no managed object is touched and only the flag is set.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    // get rid off managed resources
                    // dispatcher must be disposed first because it may have non-disposed pending persistent
                    // tasks (like servers) on dispatcherQueue which will cause a crash, because the dispatcherQueue thinks
                    // it must have a valid dispatcher and will crash if not.
                    if (m_dispatcher != null)
                    {
                        m_dispatcher.Dispose();
                    }
                    if (m_dispatcherQueue != null)
                    {
                        m_dispatcherQueue.Dispose();
                    }
                    if (m_driver != null)
                    {
                        // Unsubscribes by the same DriverName key used at subscription in the
                        // constructor, so the name must not change during the adapter's life.
                        DebugTrace.UnsubscribeListener(m_driver.DriverName);
                        m_driver.Dispose();
                    }
                }
                m_disposed = true;
            }
        }

        /// <summary>
        /// DriverName is dereferenced at once, so a null driver throws here. That name prefixes the
        /// dispatcher threads, the queue, the root causality and the trace subscription.
        /// </summary>
        protected UnitDriverComAdapter(IUnitDriverImpl driver)
        {
            m_driver = driver;

            m_dispatcher = new Dispatcher(0, ThreadPriority.Normal, true, m_driver.DriverName + " Threads");
            m_dispatcherQueue = new DispatcherQueue(m_driver.DriverName + " DispatcherQueue", m_dispatcher);

            CcrHelpers.AddRootCausality(m_driver.DriverName + " Root Causality", m_dispatcherQueue);

            // Streaming SDK. 
            m_debugTraceListener = new DebugTraceListener();
            // Routes trace output from the listener into SendDebugTrace, which forwards it through
            // the OnDebugTrace event.
            m_debugTraceListener.OnDebugTrace += SendDebugTrace;
            DebugTrace.SubscribeListener(m_debugTraceListener, m_driver.DriverName);
        }

        ~UnitDriverComAdapter()
        {
            Dispose(false);
        }

        #region Async calls
        /// <summary>
        /// Completes a request after the driver call returns. The exception port is filled by the
        /// inner causality when the driver task throws. Port.Test takes the exception off the port,
        /// logs it with its stack trace, and marks the response UnknownError. The causality is then
        /// removed by the same description string that created it. If the driver set
        /// BetterAuthScheme, an extra event carries it back.
        /// </summary>
        private void Validate(string contextDescription, Port<Exception> exceptionPort, ResponseMsg responseMsg)
        {
            // An exception was thrown.
            Exception e;
            if (exceptionPort != null && exceptionPort.Test(out e) && e != null)
            {
                string errorMessage = string.Format("{0}\n\nException:\n{1}\n\nStackTrace:\n{2}", contextDescription, e, e.StackTrace);
                DebugTrace.Error(m_driver.DriverName, Guid.Empty, errorMessage);
                responseMsg.SetErrorInfo(StatusCode.UnknownError, errorMessage);
            }

            // clean up our causality...
            Dispatcher.RemoveCausality(contextDescription);

            if (responseMsg.BetterAuthScheme != null)
            {
                // The event is tagged with the response's unit Guid and its single parameter is
                // added or replaced, not appended twice.
                var onEvent = new OnEvent(EventType.BetterAuthSchemeEvent, responseMsg.UnitGuid);
                ((GenericParamValuePairContainer<ParamValuePair, ParameterType>)onEvent.Params).UpdateOrAdd(ParameterType.BetterAuthScheme, responseMsg.BetterAuthScheme.Value);
                SendBackEvent(responseMsg.UnitGuid, onEvent);
            }
        }
        #endregion

        #region IUnitDriver interface
        /// <summary>
        /// Only the deserialized object is forwarded. If the XML yields another type, "as" hands
        /// the driver null, and any exception from parsing or the driver is discarded, so the
        /// caller gets no result.
        /// </summary>
        public void SetDriverConfig(string xmlParams)
        {
            try
            {
                SetConfigParams setConfigParams = XmlInterfaceHelpers.XMLDeSerializeObject(xmlParams) as SetConfigParams;
                m_driver.SetDriverConfig(setConfigParams);
            }
            catch (Exception)
            {
            }
        }

        public void Connect(string unitGuid, string xmlParams, uint transactionId)
        {
            // The iterator body is deferred, so a malformed unitGuid or XML fails only once the
            // task runs on m_dispatcherQueue, not in this call.
            Arbiter.ExecuteToCompletion(m_dispatcherQueue, new SafeIterativeTask(() => ConnectIterativeTask(unitGuid, xmlParams, transactionId)));
        }

        private IEnumerator<ITask> ConnectIterativeTask(string unitGuid, string xmlParams, uint transactionId)
        {
            Guid newUnitGuid = new Guid(unitGuid);
            ResponseMsg responseMsg = new ResponseMsg(newUnitGuid, transactionId, new OnConnect());
            ConnectParams connectParams = XmlInterfaceHelpers.XMLDeSerializeObject(xmlParams) as ConnectParams;

            // Example: driver "Cam", transaction 7 gives "Cam ConnectIte 7 unit " followed by the
            // Guid text; this exact string names the causality and is passed to Validate to remove
            // it.
            string currentContextDescription = string.Format("{0} ConnectIte {1} unit {2}.", m_driver.DriverName, transactionId, unitGuid);
            Port<Exception> exceptionPort = null;
            CcrHelpers.AddInnerCausality(currentContextDescription, out exceptionPort);

            // Yielding the task makes the iterator resume only after the driver's Connect
            // finishes, so Validate sees any exception it raised.
            yield return new SafeIterativeTask(() => m_driver.Connect(newUnitGuid, connectParams, responseMsg));
            Validate(currentContextDescription, exceptionPort, responseMsg);

            // "B" formats the Guid in braces with hyphens, whatever form the caller sent, and the
            // Connect response goes back with its transaction id.
            OnConnect?.Invoke(responseMsg.UnitGuid.ToString("B"), XmlInterfaceHelpers.SerializeObject(responseMsg.ResponseParams), responseMsg.TransactionId);
        }

        public void Disconnect(string unitGuid, string xmlParams, uint transactionId)
        {
            Arbiter.ExecuteToCompletion(m_dispatcherQueue, new SafeIterativeTask(() => DisconnectIterativeTask(unitGuid, xmlParams, transactionId)));
        }

        private IEnumerator<ITask> DisconnectIterativeTask(string unitGuid, string xmlParams, uint transactionId)
        {
            Guid newUnitGuid = new Guid(unitGuid);
            // Unlike the other requests, no response-params object is given here, so what is
            // serialized depends on ResponseMsg's default.
            ResponseMsg responseMsg = new ResponseMsg(newUnitGuid, transactionId);

            string currentContextDescription = string.Format("{0} DisconnectIte {1} unit {2}.", m_driver.DriverName, transactionId, unitGuid);
            Port<Exception> exceptionPort = null;
            CcrHelpers.AddInnerCausality(currentContextDescription, out exceptionPort);

            yield return new SafeIterativeTask(() => m_driver.Disconnect(newUnitGuid, responseMsg));
            Validate(currentContextDescription, exceptionPort, responseMsg);

            OnDisconnect?.Invoke(responseMsg.UnitGuid.ToString("B"), XmlInterfaceHelpers.SerializeObject(responseMsg.ResponseParams), responseMsg.TransactionId);
        }

        /// <summary>
        /// Get Unit Capabilities.
        /// </summary>
        /// <param name="transactionId">
        /// for every call to the iunit driver a transactionId needs to be supplied - a live video response will contain this transactionId, the iunitdriver should care that if the iStreamingAgent sends more calls with the same transaction
        /// the new driver is shutting down the old one
        /// </param>
        public void GetCapabilities(string unitGuid, string xmlParams, uint transactionId)
        {
            Arbiter.ExecuteToCompletion(m_dispatcherQueue, new SafeIterativeTask(() => GetCapabilitiesIterativeTask(unitGuid, xmlParams, transactionId)));
        }

        /// <summary>
        /// Same pattern as Connect: the capabilities object is filled by the driver through
        /// responseMsg and serialized for OnGetCapabilities.
        /// </summary>
        private IEnumerator<ITask> GetCapabilitiesIterativeTask(string unitGuid, string xmlParams, uint transactionId)
        {
            Guid newUnitGuid = new Guid(unitGuid);
            ResponseMsg responseMsg = new ResponseMsg(newUnitGuid, transactionId, new OnGetCapabilitiesParams());

            string currentContextDescription = string.Format("{0} GetCapabilitiesIte {1} unit {2}.", m_driver.DriverName, transactionId, unitGuid);
            Port<Exception> exceptionPort = null;
            CcrHelpers.AddInnerCausality(currentContextDescription, out exceptionPort);

            yield return new SafeIterativeTask(() => m_driver.GetCapabilities(newUnitGuid, responseMsg));
            Validate(currentContextDescription, exceptionPort, responseMsg);

            OnGetCapabilities?.Invoke(responseMsg.UnitGuid.ToString("B"), XmlInterfaceHelpers.SerializeObject(responseMsg.ResponseParams), responseMsg.TransactionId);
        }

        public void SetConfig(string entityGuid, string xmlParams, uint transactionId)
        {
            Arbiter.ExecuteToCompletion(m_dispatcherQueue, new SafeIterativeTask(() => SetConfigIterativeTask(entityGuid, xmlParams, transactionId)));
        }

        private IEnumerator<ITask> SetConfigIterativeTask(string entityGuid, string xmlParams, uint transactionId)
        {
            // The parameter is an entity Guid, not only a unit, but it is carried in the same
            // ResponseMsg field.
            Guid newUnitGuid = new Guid(entityGuid);
            ResponseMsg responseMsg = new ResponseMsg(newUnitGuid, transactionId, new OnSetConfigParams());
            SetConfigParams setConfigParams = XmlInterfaceHelpers.XMLDeSerializeObject(xmlParams) as SetConfigParams;

            string currentContextDescription = string.Format("{0} SetConfigIte {1} entity {2}.", m_driver.DriverName, transactionId, entityGuid);
            Port<Exception> exceptionPort = null;
            CcrHelpers.AddInnerCausality(currentContextDescription, out exceptionPort);

            yield return new SafeIterativeTask(() => m_driver.SetConfig(newUnitGuid, setConfigParams, responseMsg));
            Validate(currentContextDescription, exceptionPort, responseMsg);

            OnSetConfig?.Invoke(responseMsg.UnitGuid.ToString("B"), XmlInterfaceHelpers.SerializeObject(responseMsg.ResponseParams), responseMsg.TransactionId);
        }

        public void SendCommand(string entityGuid, string xmlParams, uint transactionId)
        {
            Arbiter.ExecuteToCompletion(m_dispatcherQueue, new SafeIterativeTask(() => SendCommandIterativeTask(entityGuid, xmlParams, transactionId)));
        }

        private IEnumerator<ITask> SendCommandIterativeTask(string entityGuid, string xmlParams, uint transactionId)
        {
            Guid newUnitGuid = new Guid(entityGuid);
            // Parsed before the response is built; RequiresResponse on this object later decides
            // whether a reply is sent.
            Command sendCommandParams = XmlInterfaceHelpers.XMLDeSerializeObject(xmlParams) as Command;

            ResponseMsg responseMsg = new ResponseMsg(newUnitGuid, transactionId, new OnCommand());

            string currentContextDescription = string.Format("{0} SendCommandIte {1} entity {2}.", m_driver.DriverName, transactionId, entityGuid);
            Port<Exception> exceptionPort = null;
            CcrHelpers.AddInnerCausality(currentContextDescription, out exceptionPort);

            yield return new SafeIterativeTask(() => m_driver.SendCommand(newUnitGuid, sendCommandParams, responseMsg));
            Validate(currentContextDescription, exceptionPort, responseMsg);

            // Commands that do not ask for a response finish without raising any event, though
            // Validate still logs errors and removes the causality.
            if (sendCommandParams.RequiresResponse)
            {
                OnSendCommand?.Invoke(responseMsg.UnitGuid.ToString("B"), XmlInterfaceHelpers.SerializeObject(responseMsg.ResponseParams), responseMsg.TransactionId);
            }
        }

        public void FirmwareUpgrade(string xmlParams, uint transactionId)
        {
            Arbiter.ExecuteToCompletion(m_dispatcherQueue, new SafeIterativeTask(() => FirmwareUpgradeIterativeTask(xmlParams, transactionId)));
        }

        private IEnumerator<ITask> FirmwareUpgradeIterativeTask(string xmlParams, uint transactionId)
        {
            // This ResponseMsg has no unit Guid, and the completion event carries only the
            // serialized params and the transaction id.
            ResponseMsg responseMsg = new ResponseMsg(transactionId, new OnFirmwareUpgrade());
            FirmwareUpgradeParams firmwareUpgradeParams = XmlInterfaceHelpers.XMLDeSerializeObject(xmlParams) as FirmwareUpgradeParams;

            // The description reads firmwareUpgradeParams.IPv4, so it is built from the parsed XML
            // before the causality exists.
            string currentContextDescription = string.Format("{0} - Starting firmware upgrade {1} with unit at IP {2}.", m_driver.DriverName, transactionId, firmwareUpgradeParams.IPv4);
            Port<Exception> exceptionPort = null;
            CcrHelpers.AddInnerCausality(currentContextDescription, out exceptionPort);

            yield return new SafeIterativeTask(() => m_driver.FirmwareUpgrade(firmwareUpgradeParams, responseMsg));

            // An exception was thrown.
            Exception e;
            // Taking the exception here removes it from the port, so the later Validate finds
            // none. The response keeps only e.Message, and Validate logs no stack trace.
            if (exceptionPort != null && exceptionPort.Test(out e) && e != null)
            {
                responseMsg.SetErrorInfo(StatusCode.UnknownError, e.Message);
            }

            Validate(currentContextDescription, exceptionPort, responseMsg);

            OnFirmwareUpgrade?.Invoke(XmlInterfaceHelpers.SerializeObject(responseMsg.ResponseParams), responseMsg.TransactionId);
        }
        #endregion

        #region Events
        /// <summary>
        /// Send back messages to Streaming Agent.
        /// </summary>
        public event OnConnectDelegate OnConnect;
        /// <summary>
        /// Each request kind has its own completion event, raised at the end of its iterator with
        /// the "B"-formatted Guid and the transaction id.
        /// </summary>
        public event OnDisconnectDelegate OnDisconnect;
        public event OnGetCapabilitiesDelegate OnGetCapabilities;
        public event OnSetConfigDelegate OnSetConfig;
        public event OnSendCommandDelegate OnSendCommand;
        public event OnEventDelegate OnEvent;
        /// <summary>
        /// Raised only through SendBackError; OnStatus and OnEvent likewise come only from the
        /// callback methods below or from Validate.
        /// </summary>
        public event OnErrorDelegate OnError;
        public event OnStatusDelegate OnStatus;
        public event OnDebugTraceDelegate OnDebugTrace;
        public event OnFirmwareUpgradeDelegate OnFirmwareUpgrade;
        #endregion

        #region IUnitDriverCallbacks

        /// <summary>
        /// Any exception thrown by a subscriber or by serialization is discarded, so a failing
        /// listener cannot break the driver code that calls this.
        /// </summary>
        public virtual void SendBackEvent(Guid unitGuid, OnEvent eventParams)
        {
            try
            {
                OnEvent?.Invoke(unitGuid.ToString("B"), XmlInterfaceHelpers.SerializeObject(eventParams));
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Unlike SendBackEvent, exceptions from handlers or serialization propagate to the calling
        /// driver code.
        /// </summary>
        public virtual void SendBackError(Guid unitGuid, ResponseParams responseParams)
        {
            OnError?.Invoke(unitGuid.ToString("B"), XmlInterfaceHelpers.SerializeObject(responseParams));
        }

        public virtual void SendBackStatus(ResponseMsg responseMsg)
        {
            // Carries the transaction id, so a status can be matched to a pending request.
            OnStatus?.Invoke(responseMsg.UnitGuid.ToString("B"), XmlInterfaceHelpers.SerializeObject(responseMsg.ResponseParams), responseMsg.TransactionId);
        }

        /// <summary>
        /// Receives traces from m_debugTraceListener. A trace arriving after disposal is dropped.
        /// </summary>
        private void SendDebugTrace(Guid unitGuid, ResponseParams responseParams)
        {
            // Driver disposed
            if (m_disposed)
            {
                return;
            }

            try
            {
                OnDebugTrace?.Invoke(unitGuid.ToString("B"), XmlInterfaceHelpers.SerializeObject(responseParams));
            }
            catch (Exception e)
            {
                // Disposed in another thread.
                if (!m_disposed)
                {
                    // An exception is rethrown only while the adapter is live; if disposal
                    // finished on another thread meanwhile, it is silently ignored.
                    throw e;
                }
            }
        }

        #endregion
    }
}
