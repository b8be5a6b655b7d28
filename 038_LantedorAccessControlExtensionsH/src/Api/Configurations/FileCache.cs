/*
 * Moves files between a remote path and a local path through the owning manager's communication
 * client, in synchronous and cancellable asynchronous forms. Each method turns backslashes into
 * forward slashes before calling the client. It catches any exception, traces it and returns
 * false, so callers see a bool and never an exception from the transfer. The client is looked up
 * once and then cached.
 */
using System;
using System.Dynamic;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Configurations;
using Lantedor.AccessControl.Extensions.HID.VertX.Interfaces.FS;

namespace Lantedor.AccessControl.Extensions.HID.VertX.Secure.Api.Configurations
{
    class FileCache : FileCacheBase
    {
        private ICommunicationClient m_communicationClient;

        private ICommunicationClient CommunicationClient
        {
            // Only a non-null client is kept, so a null lookup is retried on the next access. The
            // cast throws if the manager is not a ConfigurationManager.
            get { return m_communicationClient ?? (m_communicationClient = ((ConfigurationManager)m_configManager).CommunicationClient); }
        }

        protected override bool GetFile(string sRemotePath, string sLocalPath) {
            try
            {
                // For example, "cfg\sub\a.txt" becomes "cfg/sub/a.txt".
                string path = sRemotePath.Replace(@"\", "/");
                CommunicationClient.DownloadFile(path, sLocalPath);
            }
            catch (Exception ex)
            {
                OnTrace($"Error while download file {sRemotePath}: {ex.ToString()}");
                // A missing client also ends here, because the null dereference is caught like any
                // download error.
                return false;
            }

            return true;
        }

        protected override async Task<bool> GetFileAsync(string sRemotePath, string sLocalPath, CancellationToken token)
        {
            try
            {
                string path = sRemotePath.Replace(@"\", "/");
                await CommunicationClient.DownloadFileAsync(path, sLocalPath, token);
            }
            catch (Exception ex)
            {
                // Cancellation through the token is caught here as well, so it yields false rather
                // than an OperationCanceledException.
                OnTrace($"Error while download file {sRemotePath}: {ex.ToString()}");
                return false;
            }
            return true;
        }

        protected override bool SendFile(string sRemotePath, string sLocalPath)
        {
            OnTrace($"SendFile {sRemotePath} ({GetFileSize(sLocalPath)})\r\n");
            string path = sRemotePath.Replace('\\', '/');
            try
            {
                // The client's own bool is returned, whereas downloads report true whenever no
                // exception occurs.
                return CommunicationClient.UploadFile(path, sLocalPath);
                
            }
            catch (Exception ex)
            {
                OnTrace($"Error while upload file {sRemotePath}: {ex.ToString()}");
                return false;
            }
        }

        protected override async Task<bool> SendFileAsync(string sRemotePath, string sLocalPath, CancellationToken token)
        {
            OnTrace($"SendFile {sRemotePath} ({GetFileSize(sLocalPath)})\r\n");
            string path = sRemotePath.Replace('\\', '/');
            try
            {
                return await CommunicationClient.UploadFileAsync(path, sLocalPath, token);
                        
            }
            catch (Exception ex)
            {
                OnTrace($"Error while upload file {sRemotePath}: {ex.ToString()}");
                return false;
            }
        }

        /// <summary>
        /// The manager passed in must be a ConfigurationManager for CommunicationClient to work.
        /// </summary>
        public FileCache(ConfigurationManagerBase configManager):base(configManager)
        {
        }
    }
}
