/*
 * Stores and reads tile files as block blobs in a cloud storage account, addressing each file with
 * a key of the form "containerGuid\blobName". Every blob operation first splits the key with
 * TryParse, turns the GUID into a container name in its 32-hex-digit "N" form, and then works on
 * the named blob inside that container. Reads download the whole blob into a memory stream rewound
 * to the start. Writes return a BlobMemoryStream that sends its content to the blob only when it
 * is disposed, so callers must dispose write streams for the data to be stored. GetFileAccess
 * builds on GetStream to copy a blob into the temp folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Lantedor.Platform.Maps.Interfaces;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Actions.Diagnostic;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Auth;
using Microsoft.WindowsAzure.Storage.Blob;

namespace Lantedor.Platform.Maps.Storage
{
    /// <summary>
    /// Manage access to tiles in cloud blob storage
    /// </summary>
    public sealed class CloudTilesStorage : ITilesStorage
    {
        /// <summary>
        /// Class for a blob memory stream. Will upload to blob on close.
        /// </summary>
        internal sealed class BlobMemoryStream : MemoryStream
        {
            /// <summary>
            /// Target blob that receives the buffered bytes when the stream is disposed.
            /// </summary>
            private readonly CloudBlockBlob m_blob;

            public BlobMemoryStream(CloudBlockBlob blob)
            {
                m_blob = blob;
            }

            /// <summary>
            /// After the first close a MemoryStream reports CanSeek as false, so the CanSeek check
            /// limits the upload to the first Dispose. It also runs before base.Dispose, while the
            /// buffer can still be read. Rewinding to 0 makes UploadFromStream send the whole
            /// buffer rather than the bytes after the current position.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                // Upload the stream before releasing it
                // Seek needed in order to work
                if (this.CanSeek)
                {
                    this.Flush();
                    this.Seek(0, SeekOrigin.Begin);

                    m_blob.UploadFromStream(this);
                }
                base.Dispose(disposing);
            }
        }

        /// <summary>
        /// Built once in the constructor and shared by every operation; each call asks it for a
        /// container reference by name.
        /// </summary>
        private readonly CloudBlobClient m_blobClient;
        private readonly string m_accountName;
        private readonly string m_accessKey;

        public CloudTilesStorage(string accountName, string accessKey)
        {
            m_accountName = accountName;
            m_accessKey = accessKey;

            var credentials = new StorageCredentials(accountName, accessKey);
            // The second argument, false, asks the storage account for HTTP endpoints rather than
            // HTTPS ones.
            var account = new CloudStorageAccount(credentials, false);

            m_blobClient = account.CreateCloudBlobClient();
        }

        /// <summary>
        /// Does nothing when the key does not parse or the container does not exist, so deleting a
        /// missing file is not an error.
        /// </summary>
        public void Delete(string fileKey)
        {
            Guid containerName;
            string key;
            if (TryParse(fileKey, out containerName, out key))
            {
                var container = m_blobClient.GetContainerReference(containerName.ToString("N"));
                if (container.Exists())
                {
                    if (string.IsNullOrEmpty(key))
                    {
                        container.DeleteIfExists();
                    }
                    else
                    {
                        var blob = container.GetBlockBlobReference(key);
                        blob?.DeleteIfExists();
                    }
                }   
            }
        }

        /// <summary>
        /// Returns false when the key does not parse, when the container is missing, or when the
        /// blob is missing.
        /// </summary>
        public bool Exists(string fileKey)
        {
            var result = false;

            Guid containerName;
            string key;
            if (TryParse(fileKey, out containerName, out key))
            {
                var container = m_blobClient.GetContainerReference(containerName.ToString("N"));

                if (container.Exists())
                {
                    var blob = container.GetBlockBlobReference(key);
                    if (blob != null)
                    {
                        result = blob.Exists();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Copies the blob into the temp folder under the last segment of the key and returns that
        /// local path, overwriting any file already there. For a key "guid\tile.png", the file name
        /// is "tile.png". Returns null when the key has no file name. The whole blob is held in
        /// memory first, and the int cast caps the size at int.MaxValue bytes.
        /// </summary>
        public string GetFileAccess(string fileKey)
        {
            string result = null;
            string combine = Path.GetTempPath();
            string fileName = Path.GetFileName(fileKey);

            if (!string.IsNullOrEmpty(fileName))
            {
                result = Path.Combine(combine, fileName);

                byte[] data;
                using (Stream source = GetStream(fileKey, FileAccess.Read))
                using (var reader = new BinaryReader(source))
                {
                    data = reader.ReadBytes((int)source.Length);
                }

                File.WriteAllBytes(result, data);
            }

            return result;
        }

        /// <summary>
        /// Returns null when the key does not parse, or on a read from a missing container. Write
        /// access creates the container if needed, and nothing reaches the blob until the returned
        /// stream is disposed. ReadWrite access throws NotSupportedException.
        /// </summary>
        public Stream GetStream(string fileKey, FileAccess access)
        {
            Guid containerName;
            string key;
            if (TryParse(fileKey, out containerName, out key))
            {
                var container = m_blobClient.GetContainerReference(containerName.ToString("N"));
                switch (access)
                {
                    case FileAccess.Read:
                        if (container.Exists())
                        {
                            var blockBlob = container.GetBlockBlobReference(key);
                            var stream = new MemoryStream();
                            blockBlob.DownloadToStream(stream);
                            stream.Flush();
                            // Rewinds the stream after the download so callers read from the first
                            // byte.
                            stream.Seek(0, SeekOrigin.Begin);
                            return stream;
                        }
                        break;
                    case FileAccess.Write:
                        container.CreateIfNotExists();
                        var blob = container.GetBlockBlobReference(key);
                        return new BlobMemoryStream(blob);
                    case FileAccess.ReadWrite:
                        throw new NotSupportedException();
                }
            }

            return null;
        }

        public bool IsValid(out IList<DiagnosticLogItem> errors)
        {
            bool result = true;
            errors = new List<DiagnosticLogItem>();

            if (m_blobClient == null)
            {
                errors.Add(new DiagnosticLogItem("Invalid Cloud credentials", Result.Error, string.Empty));
                result = false;
            }

            return result;
        }

        public void Rename(string fileKey, string name)
        {
            Guid containerName;
            string key;
            if (TryParse(fileKey, out containerName, out key))
            {
                var container = m_blobClient.GetContainerReference(containerName.ToString("N"));
                container.Exists();
            }
        }

        /// <summary>
        /// Shows the account name with the access key masked as "***", followed by the result of
        /// IsValid.
        /// </summary>
        public override string ToString()
        {
            var status = "Invalid";
            IList<DiagnosticLogItem> errors;
            if (IsValid(out errors))
            {
                status = "Valid";
            }

            return $"Cloud storage ({m_accountName}/***) {status}";
        }

        /// <summary>
        /// Parse a cloud file key in the form of containerName\key
        /// </summary>
        /// <param name="fileKey">The file key</param>
        /// <param name="containerId">The container name</param>
        /// <param name="key">The file key</param>
        /// <returns>Returns true is the file key is valid</returns>
        private bool TryParse(string fileKey, out Guid containerId, out string key)
        {
            // The key must be non-null because Split is called on it. It must contain exactly one
            // backslash. Example: "<guid>\a.png" splits into two parts and parses.
            // "<guid>\dir\a.png" splits into three parts and is rejected, and "<guid>\" is
            // rejected because its name part is empty.
            containerId = Guid.Empty;
            key = null;

            var keys = fileKey.Split('\\');
            if (keys.Length == 2 && Guid.TryParse(keys[0], out containerId))
            {
                key = keys[1];
                return !string.IsNullOrEmpty(key);
            }

            return false;
        }
    }
}
