using System;

namespace LanteBex.Communication
{
    /// <summary>Implementation of a synchronous communication channel to Nextiva.
    /// This class performs the connections and calls itself,
    /// without reporting back to the module main thread.</summary>
    internal class NextivaClientSync :
        NextivaClientBase
    {

        #region interface

        /// <summary>
        /// Connect to server and then logon.
        /// </summary>
        /// <exception cref="Exception">If an unrecoverable error occurs,
        ///  that wasn't processed by a handler method.</exception>
        public void ConnectAndLogonService(string username, string password)
        {
            lock (this)
            {
                // A second call while a client exists does nothing, so repeated connects neither
                // log in twice nor replace the session.
                if (m_svc == null)
                {
                    try
                    {
                        m_svc = BuildClient();
                        NextivaWS.RsaPublicKey rsaKey = m_svc.GetEncryptionKey();
                        string userenc = null;
                        string passenc = null;
                        // Without a server key the login goes out with null credentials rather
                        // than plain text.
                        if (rsaKey != null)
                        {
                            userenc = Encrypt(username, rsaKey.Modulus, rsaKey.Exponent);
                            passenc = Encrypt(password, rsaKey.Modulus, rsaKey.Exponent);
                        }
                        m_loginInfo = m_svc.Login(userenc, passenc);
                        // Successfuly logged in
                        keepAliveTimer_Elapsed(null, null);
                    }
                    catch (Exception ex)
                    {
                        // Logout resets m_svc to null, so a later ConnectAndLogonService builds a
                        // fresh client instead of returning early on a half-initialised one.
                        Logout();
                        throw ex;
                    }
                }
            }
        }

        /// <summary>Gets the list of cameras.</summary>
        public NextivaWS.CameraBasicInfo[] GetCameraList()
        {
            NextivaWS.CameraBasicInfo[] cameras = null;
            // Runs on a separate client from CallInNewClient, not on the logged-in m_svc.
            CallInNewClient(svc =>
                cameras = svc.GetCameraBasicInfo(null));
            return cameras;
        }


        /// <summary>Gets the camera status.</summary>
        /// <param name="camera">the camera</param>
        private NextivaWS.CameraStatus GetCameraStatus(NextivaWS.CameraBasicInfo camera)
        {
            NextivaWS.CameraStatus[] statuses = null;
            CallInNewClient(svc =>
                statuses = svc.GetCameraStatus(camera));
            // Only the first entry is read; a null array means no status, but an empty array would
            // throw here.
            return statuses != null ? statuses[0] : null;
        }


        /// <summary>Determines whether the camera is online.</summary>
        /// <param name="camera">the camera.</param>
        /// <returns>is the camera online.</returns>
        public bool IsCameraOnline(NextivaWS.CameraBasicInfo camera)
        {
            NextivaWS.CameraStatus status = GetCameraStatus(camera);
            // A missing status is reported as offline rather than as an error.
            return status != null ? status.IsOnline : false;
        }


        /// <summary>
        /// Does logout to the Nextiva server, and disconnects.
        /// All errors are processed inside this function.
        /// No user-code handler methods are called from this function.
        /// Exception is never thrown from this function.
        /// </summary>
        public void Logout()
        {
            // stop the timer thread for a moment
            m_keepAliveTimer.Stop();
            // Close the connection
            if (m_svc != null)
            {
                try
                {
                    // Each step of the teardown swallows its own errors, so a failed server logout
                    // still closes the channel and clears m_svc.
                    CallWithinContext(m_svc, () => m_svc.Logout());
                }
                catch (Exception)
                {
                }
                try
                {
                    m_svc.Close();
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Cleared in finally so the client is dropped even when Close throws.
                    m_svc = null;
                }
                return;
            }
        }

        #endregion
    }
}
