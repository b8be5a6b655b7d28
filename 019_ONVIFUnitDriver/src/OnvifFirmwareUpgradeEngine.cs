/*
 * Runs one firmware upgrade of a device as a timed sequence: an optional wait of m_uploadDelay
 * seconds, an asynchronous HTTP upload of the firmware file, an optional wait of
 * m_expectedDownTime seconds, and a final completion event. Each stage is reported to the
 * callbacks object as a FirmwareUpgradeStatus event. Both waits share one one-second
 * System.Timers.Timer and the m_timeSpent counter, switching the Elapsed handler between stages,
 * so each stage is started from the previous stage's callback rather than by the caller.
 * UpgradeFirmware is the only entry point and returns once the first stage has started; Dispose
 * releases the timer and the web client.
 */
using ONVIFCommunicationLayer;
using System;
using System.IO;
using System.Net;
using System.Timers;
using UnitDriverBase;
using UnitDriverCommon;

namespace ONVIFUnitDriver
{
    /// <summary>
    /// ONVIF firmware upgrade engine.
    /// </summary>
    internal class OnvifFirmwareUpgradeEngine : IDisposable
    {
        /// <summary>
        /// Seconds to wait before uploading, counted as one timer tick per second; zero or less
        /// uploads at once.
        /// </summary>
        private readonly double m_uploadDelay;
        /// <summary>
        /// Seconds to wait after an error-free upload before completion is reported; zero or less
        /// skips this wait.
        /// </summary>
        private readonly double m_expectedDownTime;
        /// <summary>
        /// Ticks counted in the current wait; reset to zero when either wait starts, and shared by
        /// both.
        /// </summary>
        private double m_timeSpent;
        
        private string m_firmwareFilePath;
        private string m_uploadUri;
        /// <summary>
        /// Created by the first wait that needs it and reused by the second; stays null when
        /// neither wait runs.
        /// </summary>
        private Timer m_timer = null;

        /// <summary>
        /// Created for each upload in UploadFirmware and disposed in OnFirmwareUploadCompleted.
        /// </summary>
        private WebClient m_client = null;

        private IUnitDriverCallbacks m_comAdapter;
        private string m_driverName;

        private OnvifConnectParams m_connectParams;

        private bool m_isDisposed = false;
        #region Constructors

        public OnvifFirmwareUpgradeEngine(string driverName, 
                                          IUnitDriverCallbacks comAdapter,
                                          string firmwareFilePath, 
                                          string uploadUri,
                                          double uploadDelay, 
                                          double expectedDownTime,
                                          OnvifConnectParams connectParams)
        {
            m_driverName = driverName;
            m_comAdapter = comAdapter;
            m_firmwareFilePath = firmwareFilePath;
            m_uploadDelay = uploadDelay;
            m_uploadUri = uploadUri;
            m_expectedDownTime = expectedDownTime;
            m_connectParams = connectParams;
        }

        #endregion

        #region IDisposable methods
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Managed members are released only on the Dispose path, and the finalizer path skips
        /// them; the flag makes repeated calls do nothing.
        /// </summary>
        protected void Dispose(Boolean disposing)
        {
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    if (m_timer != null)
                    {
                        m_timer.Dispose();    
                    }
                    if (m_client != null)
                    {
                        m_client.Dispose();    
                    }
                }
                m_isDisposed = true;
            }
        }

        ~OnvifFirmwareUpgradeEngine()
        {
            Dispose(false);
        }

        #endregion // IDisposable methods
        
        /// <summary>
        /// Starts the first stage and returns; progress and outcome arrive later as events raised
        /// from timer or web client threads.
        /// </summary>
        public void UpgradeFirmware()
        {
            if (m_uploadDelay > 0)
            {
                // start timer
                m_timer = new Timer(1000); // one sec interval.
                m_timeSpent = 0;
                m_timer.Elapsed += OnFirmwareUpgradeUploadDelayTimerElapsed;
                m_timer.AutoReset = true; 
                m_timer.Enabled = true;

                DebugTrace.Info(m_driverName, Guid.Empty, "OnvifFirmwareUpgradeEngine::UpgradeFirmware: upload delay timer started.");
            }
            else
            {
                UploadFirmware();
            }
        }

        /// <summary>
        /// Runs once per second during the upload delay. With a delay of 5, ticks at m_timeSpent 0
        /// to 4 report 0, 20, 40, 60 and 80 percent, and the sixth tick stops the timer and starts
        /// the upload, so this stage never sends 100 percent.
        /// </summary>
        private void OnFirmwareUpgradeUploadDelayTimerElapsed(Object sender, ElapsedEventArgs e)
        {
            if (m_uploadDelay > m_timeSpent)
            {
                DebugTrace.Info(m_driverName, Guid.Empty, "OnvifFirmwareUpgradeEngine::OnFirmwareUpgradeUploadDelayTimerElapsed: " + m_timeSpent * 100 / m_uploadDelay + "%, will wait one more second.");
                OnEvent upgradeFirmwareEvent = new OnEvent(EventType.FirmwareUpgradeStatus, Guid.Empty);
                upgradeFirmwareEvent.Params.UpdateOrAdd(ParameterType.FirmwareUpgradeProgress, m_timeSpent * 100 / m_uploadDelay);
                m_comAdapter.SendBackEvent(Guid.Empty, upgradeFirmwareEvent);

                m_timeSpent++;
            }   
            else
            {
                DebugTrace.Info(m_driverName, Guid.Empty, "OnvifFirmwareUpgradeEngine::OnFirmwareUpgradeUploadDelayTimerElapsed: completed.");
                
                // stop timer.
                m_timer.Enabled = false;
                m_timer.AutoReset = false;
                // Detaching the handler lets the same timer later carry the down-time handler
                // without this one firing as well.
                m_timer.Elapsed -= OnFirmwareUpgradeUploadDelayTimerElapsed;

                UploadFirmware();
            }
        }

        /// <summary>
        /// Reads the whole firmware file into memory and posts it as an octet-stream body. A
        /// failure before the asynchronous send starts, such as a bad URI or an unreadable file, is
        /// reported as a failed upload, and no completion event follows because the web client
        /// handlers never fire.
        /// </summary>
        private void UploadFirmware()
        {
            m_client = new WebClient();

            try
            {
                Uri uploadUri = new Uri(m_uploadUri);

                // set headers.
                m_client.Headers.Add("Content-Type", "application/octet-stream");

                // set event handlers.
                m_client.UploadProgressChanged += OnFirmwareUploadProgress;
                m_client.UploadDataCompleted += OnFirmwareUploadCompleted;

                // set up credentials
                ICredentials credentials = new NetworkCredential(m_connectParams.UserName, m_connectParams.Password);
                // Digest credentials bound to this URI are used when unsecured authentication is
                // refused or AuthScheme equals 8; otherwise the plain credential is used.
                if (m_connectParams.RefuseUnsecureAuth || m_connectParams.AuthScheme == 8u)
                {
                   credentials = new CredentialCache
                    { { uploadUri, 
                       "Digest", 
                       new NetworkCredential(m_connectParams.UserName, m_connectParams.Password) }};
                }

                m_client.Credentials = credentials;

                // upload
                m_client.UploadDataAsync(uploadUri, File.ReadAllBytes(m_firmwareFilePath));

                DebugTrace.Info(m_driverName, Guid.Empty, "OnvifFirmwareUpgradeEngine::UploadFirmware: started.");
            }
            catch(Exception ex)
            {
                var onEvent = new OnEvent(EventType.FirmwareUpgradeStatus, Guid.Empty);
                onEvent.Params.UpdateOrAdd(ParameterType.FirmwareUpgradeUploadStatusFlag, false);
                m_comAdapter.SendBackEvent(Guid.Empty, onEvent);

                DebugTrace.Error(m_driverName, Guid.Empty, "OnvifFirmwareUpgradeEngine::UploadFirmware: failure; " + ex.Message);
            }
        }

        private void OnFirmwareUploadProgress(object sender, UploadProgressChangedEventArgs e) 
        {
            OnEvent onEvent = new OnEvent(EventType.FirmwareUpgradeStatus, Guid.Empty);
            // Percent of bytes sent; for example, 256 of 1024 bytes gives 25.
            onEvent.Params.UpdateOrAdd(ParameterType.FirmwareUpgradeUploadProgress, (double)e.BytesSent * 100 / (double)e.TotalBytesToSend);
            m_comAdapter.SendBackEvent(Guid.Empty, onEvent);

            DebugTrace.Info(m_driverName, Guid.Empty, "OnvifFirmwareUpgradeEngine::OnFirmwareUploadProgress: " + (double)e.BytesSent * 100 / (double)e.TotalBytesToSend + "%.");
        }

        /// <summary>
        /// Maps the outcome to flags. A WebException with no HTTP response or a 404 marks the
        /// upload failed, and any other HTTP error marks the upload done but the upgrade failed. No
        /// error sets both flags true, and any other error marks the upload failed.
        /// </summary>
        private void OnFirmwareUploadCompleted(object sender, UploadDataCompletedEventArgs e)
        {
            var onEvent = new OnEvent(EventType.FirmwareUpgradeStatus, Guid.Empty);

            if (e.Error is WebException)
            {
                var response = ((e.Error as WebException).Response as HttpWebResponse);
                if (response == null || response.StatusCode == HttpStatusCode.NotFound)
                {
                    onEvent.Params.UpdateOrAdd(ParameterType.FirmwareUpgradeUploadStatusFlag, false);
                }
                else
                {
                    onEvent.Params.UpdateOrAdd(ParameterType.FirmwareUpgradeUploadStatusFlag, true);
                    onEvent.Params.UpdateOrAdd(ParameterType.FirmwareUpgradeStatusFlag, false);
                }
            }
            else if (e.Error == null)
            {
                onEvent.Params.UpdateOrAdd(ParameterType.FirmwareUpgradeUploadStatusFlag, true);
                onEvent.Params.UpdateOrAdd(ParameterType.FirmwareUpgradeStatusFlag, true);
            }
            else
            {
                onEvent.Params.UpdateOrAdd(ParameterType.FirmwareUpgradeUploadStatusFlag, false);
            }

            m_comAdapter.SendBackEvent(Guid.Empty, onEvent);

            // Handlers are detached and the client disposed here, so every upload uses a fresh
            // client.
            m_client.UploadProgressChanged -= OnFirmwareUploadProgress;
            m_client.UploadDataCompleted -= OnFirmwareUploadCompleted;
            m_client.Dispose();

            DebugTrace.Info(m_driverName, Guid.Empty, "OnvifFirmwareUpgradeEngine::OnFirmwareUploadCompleted: completed.");

            // The down-time wait runs only after an error-free upload; in every other case
            // completion is reported at once.
            if (m_expectedDownTime > 0 && e.Error == null)
            {
                // start new timer for expected device uptime;
                if (m_timer == null) // timer could be non-null at that time if upload delay timer was created and started.
                {
                    m_timer = new Timer(1000); // one sec interval.
                }
                else
                {
                    // Reuses the upload-delay timer, whose handler was removed when that wait
                    // ended.
                    m_timer.Interval = 1000; // one sec interval.
                }
                m_timeSpent = 0;
                m_timer.Elapsed += OnFirmwareUpgradeExpectedDownTimeTimerElapsed;
                m_timer.AutoReset = true;
                m_timer.Enabled = true;

                DebugTrace.Info(m_driverName, Guid.Empty, "OnvifFirmwareUpgradeEngine::UpgradeFirmware: expected down time timer started.");
            }
            else
            {
                EndFirmwareUpgrade();
            }
        }

        /// <summary>
        /// Counts like the upload delay: a down time of 4 reports 0, 25, 50 and 75 percent, then
        /// stops the timer on the fifth tick.
        /// </summary>
        private void OnFirmwareUpgradeExpectedDownTimeTimerElapsed(Object sender, ElapsedEventArgs e)
        {
            if (m_expectedDownTime > m_timeSpent)
            {
                DebugTrace.Info(m_driverName, Guid.Empty, "OnvifFirmwareUpgradeEngine::OnFirmwareUpgradeExpectedDownTimeTimerElapsed: " + m_timeSpent * 100 / m_expectedDownTime + "%, will wait one more second.");
                OnEvent upgradeFirmwareEvent = new OnEvent(EventType.FirmwareUpgradeStatus, Guid.Empty);
                upgradeFirmwareEvent.Params.UpdateOrAdd(ParameterType.FirmwareUpgradeExpectedDownTimeProgress, m_timeSpent * 100 / m_expectedDownTime);
                m_comAdapter.SendBackEvent(Guid.Empty, upgradeFirmwareEvent);

                m_timeSpent++;
            }
            else
            {
                DebugTrace.Info(m_driverName, Guid.Empty, "OnvifFirmwareUpgradeEngine::OnFirmwareUpgradeExpectedDownTimeTimerElapsed: completed.");
                
                // stop timer.
                m_timer.Enabled = false;
                m_timer.AutoReset = false;
                m_timer.Elapsed -= OnFirmwareUpgradeExpectedDownTimeTimerElapsed;

                EndFirmwareUpgrade();
            }
        }

        /// <summary>
        /// Sends FirmwareUpgradeCompleted whatever the upload outcome was; success or failure is
        /// carried by the earlier status flags.
        /// </summary>
        private void EndFirmwareUpgrade()
        {
            OnEvent upgradeFirmwareEvent = new OnEvent(EventType.FirmwareUpgradeStatus, Guid.Empty);
            upgradeFirmwareEvent.Params.UpdateOrAdd(ParameterType.FirmwareUpgradeCompleted, true);
            m_comAdapter.SendBackEvent(Guid.Empty, upgradeFirmwareEvent);

            DebugTrace.Info(m_driverName, Guid.Empty, "OnvifFirmwareUpgradeEngine::EndFirmwareUpgrade: completed.");
        }
    }
}
