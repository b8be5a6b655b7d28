/*
 * Receives device uploads through a service contract and hands video files to the driver for
 * import. One instance serves every call, and calls may run concurrently, so the buffer pool,
 * connection manager and files manager are shared across them. Upload requires an active token and
 * a linked device id. It then streams .MP4 files into the device's transfer folder, refreshing the
 * token after each chunk. Finally it has the dispatcher import the file and records it in the
 * files manager.
 */
using System;
using System.IO;
using Lantedor.Memory;
using UnitDriverBase;
using UnitDriverCommon;
using DBG = UnitDriverBase.DebugTrace;

namespace BCamUnitDriver.BCamServer
{
    [System.ServiceModel.ServiceBehavior(ConcurrencyMode = System.ServiceModel.ConcurrencyMode.Multiple, InstanceContextMode = System.ServiceModel.InstanceContextMode.Single)]
    internal class BCamFileUploadService : IFileUploadService
    {
        private readonly MemoryBufferPool m_bufferPool = new MemoryBufferPool("BCamFileUploadService");
        private readonly IBCamDriverResquestDispatcher m_requestDispatcher;
        private readonly BCamConnectionsManager m_connectionsManager;
        private readonly FilesManager m_filesManager;

        public BCamFileUploadService(FilesManager filesManager, IBCamDriverResquestDispatcher requestDispatcher, BCamConnectionsManager connectionManager)
        {
            m_filesManager = filesManager;
            m_requestDispatcher = requestDispatcher;
            m_connectionsManager = connectionManager;
        }

        public UploadResponse Upload(UploadRequest request)
        {
            var response = new UploadResponse();
            var connectionActive = m_connectionsManager.IsConnectionActive(request.Token);
            var isDeviceLinked = m_requestDispatcher.IsDeviceLinked(request.DeviceID);
            var success = false;
            if (connectionActive && isDeviceLinked)
            {
                DBG.Info(BCamUnitDriver.UnitDriverName, Guid.Empty, "Upload " + request.FileUniqueID);
                string pathAndFileName = string.Empty;

                // The containment check runs only for names ending in .MP4, compared without
                // regard to case; such a name that resolves outside the transfer folder is
                // refused, and the response stays false.
                if (request.FileUniqueID.EndsWith(".MP4", StringComparison.InvariantCultureIgnoreCase)
                    && !IsInsideTransferFolder(request.DeviceID, request.FileUniqueID))
                {
                    DBG.Warning(BCamUnitDriver.UnitDriverName, Guid.Empty, "Upload invalid file name " + request.FileUniqueID);
                }
                else if (request.FileUniqueID.EndsWith(".MP4", StringComparison.InvariantCultureIgnoreCase))
                {
                    // A 1 MiB buffer (1024 × 1024 bytes) is taken from the pool and keyed by
                    // device id; each read fills at most this much.
                    var buffer = m_bufferPool.GetBuffer(1024 * 1024, request.DeviceID);
                    pathAndFileName = Path.Combine(m_requestDispatcher.GetFileTransferPath(request.DeviceID), request.FileUniqueID);
                    DBG.Info(BCamUnitDriver.UnitDriverName, Guid.Empty, "Writting the file in the temporary folder : " + pathAndFileName);
                    using (var fileStreamDestination = new FileStream(pathAndFileName, FileMode.Create))
                    {
                        var fileSize = (long)0;
                        
                        try
                        {
                            //This synchronous reader waits until the stream closes.

                            int read = 0;
                            do
                            {
                                read = request.Stream.Read(buffer.Data, 0, 1024*1024);
                                fileStreamDestination.Write(buffer.Data, 0, read); // 0-byte read means the stream is done.
                                
                                // Refreshing after every chunk keeps the token from expiring while
                                // a long transfer is still running.
                                m_connectionsManager.KeepAlive(request.Token);
                            }
                            while (read > 0);

                            success = true;
                            // After the loop, the position equals the total bytes written. For
                            // example, chunks of 1 MiB, 1 MiB, 0.5 MiB and 0 give 2621440.
                            fileSize = fileStreamDestination.Position;
                        }
                        catch (Exception e)
                        {
                            // A failed read or write is only logged: success stays false, so
                            // nothing is imported and the caller gets false.
                            DBG.Error(BCamUnitDriver.UnitDriverName, Guid.Empty, "Error writting the file in the temporary folder : " + pathAndFileName + " ex: " + e.Message);
                        }
                        finally
                        {
                            fileStreamDestination.Close();
                        }

                        if (success)
                        {
                            var fileInfo = new FileInfo(pathAndFileName);
                            if (fileInfo.Exists)
                            {
                                // Import runs only after the destination stream has been closed,
                                // so the dispatcher sees the finished file.
                                m_requestDispatcher.ImportFile(pathAndFileName, request.DeviceID);
                                m_filesManager.SetImported(request.FileUniqueID, fileSize, fileInfo.GetHashCode());
                            }
                        }
                    }
                }
                else
                {
                    DBG.Warning(BCamUnitDriver.UnitDriverName, Guid.Empty, "Upload unsuported file extension");
                    // Files with other extensions are not written, but they are still marked
                    // imported, with size and hash zero, and reported as succeeded.
                    success = true;
                    m_filesManager.SetImported(request.FileUniqueID, 0, 0);
                }
            }
            else
            {
                DBG.Warning(BCamUnitDriver.UnitDriverName, Guid.Empty, "Upload connection " + (connectionActive ? "active" : "inactive") + " deviceId: " + (isDeviceLinked ? "valid" : "invalid"));
            }

            response.UploadSucceeded = success;
            return response;
        }

        private bool IsInsideTransferFolder(string deviceId, string fileName)
        {
            try
            {
                var folder = m_requestDispatcher.GetFileTransferPath(deviceId);
                // An empty or null folder, which GetFileTransferPath returns for an unknown
                // device, resolves against the current directory.
                var baseFull = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
                // The trailing separator stops a sibling folder that shares the prefix, such as
                // ...\Transfer2 against ...\Transfer, from passing.
                if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
                {
                    baseFull += Path.DirectorySeparatorChar;
                }
                var full = Path.GetFullPath(Path.Combine(folder ?? string.Empty, fileName));
                // Example: folder C:\T with name ..\x.MP4 gives C:\x.MP4, which does not start
                // with C:\T\, so the result is false. Any exception during path resolution also
                // returns false.
                return full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public IAsyncResult BeginUpload(UploadRequest request, AsyncCallback callback, object asyncState)
        {
            // Upload runs to completion before this returns; callback and asyncState are not used.
            return new CompletedAsyncResult<UploadResponse>(Upload(request));
        }

        public UploadResponse EndUpload(IAsyncResult result)
        {
            var catResult = result as CompletedAsyncResult<UploadResponse>;
            if (catResult == null)
            {
                return null;
            }

            return catResult.Data;
        }
    }
}
