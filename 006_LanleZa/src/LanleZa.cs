/*
 * Runs a unit driver that makes all of its native SDK calls on one dedicated background thread.
 * The first Connect starts that thread, which runs a WinForms message loop and captures its WPF
 * Dispatcher, then queues PVDLL_Init2 onto it under a CCR lock so only one caller initializes.
 * Each Connect then builds an SDK client that shares the dispatcher, application id and CCR queue,
 * starts and connects it, reads a serial number, and passes the client on to
 * ProcessConnectResponse. Dispose queues PVDLL_Free onto the same thread and then ends its message
 * loop.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Threading;
using LanleZa.ZalsanixSdk;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using UnitDriverCommon;
using Dispatcher = System.Windows.Threading.Dispatcher;
using ZalsanixSdkClient = LanleZa.DigiprynSdk.DigiprynSdkClient;

namespace LanleZa
{
    public class LanleZa : AbstractUnitDriver
    {
        public const string UnitDriverName = "Zalsanix";
        /// <summary>
        /// CCR lock port that serializes first-time SDK initialization across concurrent Connect
        /// calls.
        /// </summary>
        private readonly ILockPort m_initLock;
        /// <summary>
        /// Set only after PVDLL_Init2 reports success, and read both before and after taking the
        /// init lock.
        /// </summary>
        private bool m_initialized;
        /// <summary>
        /// Filled by PVDLL_Init2, given to each SDK client and to PVDLL_Free; it stays 0 until
        /// initialization runs.
        /// </summary>
        private uint m_applicationId;
        /// <summary>
        /// Assigned on the message-pump thread; the SDK init and free calls in this class are
        /// queued onto it.
        /// </summary>
        private Dispatcher m_dispatcher;
        /// <summary>
        /// Null until EnsureMessagePumpStarted creates the thread, so at most one pump thread
        /// exists per driver.
        /// </summary>
        private System.Threading.Thread m_threadMessagePump;
        private ApplicationContext m_threadMessagePumpContext;
        private readonly ZalsanixDriverConfiguration m_driverConfig;
        private bool m_isDisposed;

        public LanleZa()
        {
            LoadUnitsConfiguration(System.IO.Path.Combine(GetSpecificDriverAssemblyPath(), "DigiprynUnitConfiguration.xml"));
            // Both XML files are read from the driver assembly's folder; if the driver
            // configuration cannot be loaded, the defaults turn SDK logs off and keep the SDK
            // picture event, so no picture callback is registered during initialization.
            if (!LoadDriverConfiguration(System.IO.Path.Combine(GetSpecificDriverAssemblyPath(), "DigiprynDriverConfiguration.xml"), out m_driverConfig))
            {
                m_driverConfig = new ZalsanixDriverConfiguration
                {
                    EnableSDKLogs = false,
                    UseSDKPictureEvent = true
                };
            }

            m_initialized = false;
            m_initLock = CcrLock.BuildLockPort();
            m_applicationId = 0;
            m_threadMessagePump = null;
        }

        /// <summary>
        /// Managed cleanup runs once, guarded by m_isDisposed, while base.Dispose is called on
        /// every call.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    if (m_dispatcher != null)
                    {
                        // Starts at count 0, so WaitOne blocks until the queued free releases it,
                        // for at most one second.
                        System.Threading.Semaphore freeDllSemaphore = new System.Threading.Semaphore(0, 1);
                        m_dispatcher.BeginInvoke(new Action(() =>
                        {
                            IntPtr errorBuffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(256); // We don't care about this error mechanism but the SDK still asks for this buffer
                            ZalsanixSdkWrapper.PVDLL_Free(m_applicationId, errorBuffer, 256);
                            System.Runtime.InteropServices.Marshal.FreeHGlobal(errorBuffer);
                            freeDllSemaphore.Release();
                        }));
                        freeDllSemaphore.WaitOne(1000);
                    }

                    // Exiting the context makes Application.Run return on the pump thread, ending
                    // that thread.
                    if (m_threadMessagePumpContext != null)
                    {
                        m_threadMessagePumpContext.ExitThread();
                    }
                }
                m_isDisposed = true;
            }
            base.Dispose(disposing);
        }
        protected override uint GetDriverGuidDisambiguator()
        {
            return 111;
        }

        protected override string GetSpecificDriverAssemblyPath()
        {
            return GetCallingAssemblyPath();
        }

        public override string DriverName
        {
            get
            {
                return UnitDriverName;
            }
        }

        public override bool DriverCreatesCaps { get { return false; } }

        /// <summary>
        /// The optional argument is cast to the SDK client type, so any other non-null object
        /// throws InvalidCastException.
        /// </summary>
        protected override AbstractUnit CreateUnit(ConnectParams connectParams, object optionnal)
        {
            return new ZalsanixUnit(connectParams, m_comAdapter, m_dispatcherQueue, (ZalsanixSdkClient)optionnal);
        }

        /// <summary>
        /// CCR iterator: each yield return suspends until the receive or task completes, and
        /// failures are reported through responseMsg followed by yield break rather than by
        /// throwing.
        /// </summary>
        public override IEnumerator<ITask> Connect(Guid unitGuid, ConnectParams connectParams, ResponseMsg responseMsg)
        {
            // Ensure sdk is initialized
            if (!m_initialized)
            {
                // Double-checked: the flag is tested again once the lock is acquired, so a caller
                // that waited while another initialized does not initialize a second time.
                using (var initLock = new CcrLock(m_initLock))
                {
                    yield return initLock.Lock();
                    if (!m_initialized)
                    {
                        // Waits until the pump thread has set m_dispatcher, which the BeginInvoke
                        // below needs.
                        Port<EmptyValue> initPort = EnsureMessagePumpStarted();
                        yield return Arbiter.Receive(false, initPort, emptyValue => { });

                        // Written on the pump thread and read only in the receive handler, which
                        // runs after the port is posted following the write.
                        bool initSuccess = false;
                        Port<EmptyValue> internalInitPort = new Port<EmptyValue>();

                        m_dispatcher.BeginInvoke(new Action(() =>
                        {
                            IntPtr errorBuffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(256); // We don't care about this error mechanism but the SDK still asks for this buffer
                            // With logging disabled, level 0 and an empty log path are passed to
                            // the SDK.
                            uint logLevel = 0;
                            string logFile = string.Empty;
                            if (m_driverConfig.EnableSDKLogs)
                            {
                                logLevel = (uint)m_driverConfig.SDKLogsLevel;
                                logFile = m_driverConfig.SDKLogsPath;
                            }

                            initSuccess = ZalsanixSdkWrapper.PVDLL_Init2(
                                0, // Code unused by sdk
                                out m_applicationId,
                                (uint) ZalsanixSdkWrapper.PVDLL_TYPE.TYPE_WEB_SDK, // type unused by sdk
                                new IntPtr[0], // Contexte unused by sdk
                                0, // context size
                                logLevel,
                                logFile,
                                string.Empty, // Options unused by sdk
                                errorBuffer,
                                256, // error buffer size
                                false,
                                50,
                                100);

                            System.Runtime.InteropServices.Marshal.FreeHGlobal(errorBuffer);

                            // When the SDK picture event is not used, the client type's static
                            // picture callback is registered once, at initialization.
                            if (!m_driverConfig.UseSDKPictureEvent)
                            {
                                ZalsanixSdkWrapper.PVDLL_SetCallbackPicture(ZalsanixSdkClient.s_callbackPicture);
                            }

                            internalInitPort.Post(EmptyValue.SharedInstance);
                        }));

                        yield return Arbiter.Receive(false, internalInitPort, emptyValue =>
                        {
                            if (initSuccess)
                            {
                                m_initialized = true;
                            }

                        });
                        // After a failed init m_initialized stays false, so the next Connect
                        // retries initialization and reuses the existing pump thread.
                        if (!m_initialized)
                        {
                            responseMsg.SetErrorInfo(StatusCode.DriverInternalError, "PVDLL_Init2 failed.");
                            yield break;
                        }
                    }
                }
            }

            // Sdk is initialized, create our client
            ZalsanixSdkClient sdkClient = new ZalsanixSdkClient(connectParams) { MsgPumpDispatcher = m_dispatcher, Applicationid = m_applicationId, CCRDispatcherQueue = m_dispatcherQueue };
            // Start runs to completion before any connection attempt.
            yield return Arbiter.ExecuteToCompletion(m_dispatcherQueue, new IterativeTask(sdkClient.Start));

            bool connectSuccess = false;
            ZalsanixSdkWrapper.MessagesTypes message = ZalsanixSdkWrapper.MessagesTypes.MSG_NO_MSG;
            yield return Arbiter.ExecuteToCompletion(m_dispatcherQueue, new IterativeTask(() =>
                sdkClient.Connect((returnSuccess, returnMessage) =>
                {
                    connectSuccess = returnSuccess;
                    message = returnMessage;
                })));
            // The SDK message MSG_CONN_LOG maps to Unauthorized; any other message on failure maps
            // to UnitConnectionFailure, and the message name becomes the error text.
            if (!connectSuccess)
            {
                responseMsg.SetErrorInfo(
                    message == ZalsanixSdkWrapper.MessagesTypes.MSG_CONN_LOG ? StatusCode.Unauthorized : StatusCode.UnitConnectionFailure,
                    message.ToString());
                yield break;
            }

            uint serialNumber = 0;
            yield return Arbiter.ExecuteToCompletion(m_dispatcherQueue, new IterativeTask(() =>
                sdkClient.GetSerialNumber((returnSuccess, returnSerialNumber) =>
                {
                    serialNumber = returnSerialNumber;
                })));

            // The client's UnitGuid, the requested model name and the client itself are passed to
            // ProcessConnectResponse.
            yield return Arbiter.ExecuteToCompletion(m_dispatcherQueue, new IterativeTask(() =>
                ProcessConnectResponse(unitGuid, connectParams, responseMsg, sdkClient.UnitGuid, connectParams.ModelName, sdkClient)));
        }

        /// <summary>
        /// Returns a port that is signalled once m_dispatcher is set. The first call starts a
        /// background thread that captures its Dispatcher, creates the ApplicationContext, signals,
        /// and then blocks in Application.Run until the context exits; later calls signal at once.
        /// Work queued through BeginInvoke runs once that loop is pumping messages. The only shown
        /// caller holds the init lock, so two pump threads are not created.
        /// </summary>
        private Port<EmptyValue> EnsureMessagePumpStarted()
        {
            Port<EmptyValue> msgPumpStartedPort = new Port<EmptyValue>();
            if (m_threadMessagePump == null)
            {
                m_threadMessagePump = new System.Threading.Thread(_ =>
                {
                    m_dispatcher = Dispatcher.CurrentDispatcher;
                    m_threadMessagePumpContext = new ApplicationContext();

                    msgPumpStartedPort.Post(EmptyValue.SharedInstance);
                    System.Windows.Forms.Application.Run(m_threadMessagePumpContext);
                });
                // A background thread does not keep the process alive.
                m_threadMessagePump.IsBackground = true;
                m_threadMessagePump.Start(this);
            }
            else
            {
                msgPumpStartedPort.Post(EmptyValue.SharedInstance);
            }
            return msgPumpStartedPort;
        }
    }
}
