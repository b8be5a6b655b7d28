/*
 * Implements a single-instance SOAP service for body cameras that hands out session tokens,
 * registers devices and files, and returns transfer schedules. Most operations first check the
 * request's token with the connections manager and its device ID with the dispatcher, then return
 * a status enum; only a call where both checks pass refreshes the session with KeepAlive. Each
 * Begin method runs its synchronous counterpart at once and wraps the reply in a
 * CompletedAsyncResult, which the matching End method unwraps. RegisterFile records upload names
 * in the FilesManager and reads back their import state. RegisterDevice reads per-device XML
 * settings, falling back to a default file and then to built-in values.
 */
using System;
using UnitDriverCommon;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using System.Reflection;
using System.ServiceModel;
using UnitDriverBase;


namespace BCamUnitDriver.BCamServer
{
    /// <summary>
    /// Single plus Multiple means one instance serves every call and calls may run on several
    /// threads at once, so the three manager fields and the serializer are shared by concurrent
    /// requests.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    internal class BCamWebService : BCamWebServiceSoap
    {
        #region Member Variables

        /// <summary>
        /// Holds the upload names recorded by RegisterFile; its import state decides whether
        /// RegisterFile reports a finished transfer.
        /// </summary>
        private readonly FilesManager m_filesManager;
        /// <summary>
        /// Here it is used only to check whether a device ID is linked.
        /// </summary>
        private readonly IBCamDriverResquestDispatcher m_requestDispatcher;
        /// <summary>
        /// Issues tokens, checks and extends them, and supplies the transfer URL.
        /// </summary>
        private readonly BCamConnectionsManager m_connectionsManager;

        /// <summary>
        /// GetToken compares the request password against this value.
        /// </summary>
        private const string m_dockPassword = "<DOCK_PASSWORD>";

        /// <summary>
        /// Built once in the constructor and reused for every settings file read.
        /// </summary>
        private readonly XmlSerializer m_bcamSettingsSerializer;
        /// <summary>
        /// Folder that holds the "&lt;deviceId&gt;.xml" and "Default.xml" settings files.
        /// </summary>
        private string m_bcamSettingsPath;
        /// <summary>
        /// File name stem for the fallback settings, read as "Default.xml".
        /// </summary>
        private const string DefaultBCamSettingsFileName = "Default";

        #endregion

        #region Constructor

        public BCamWebService(FilesManager filesManager, IBCamDriverResquestDispatcher requestDispatcher, BCamConnectionsManager connectionManager)
        {
            m_filesManager = filesManager;
            m_requestDispatcher = requestDispatcher;
            m_connectionsManager = connectionManager;
            m_bcamSettingsSerializer = new XmlSerializer(typeof(BCamSettings));
            // GetCallingAssembly gives the assembly whose code runs this constructor, so the
            // settings folder sits next to that assembly's file.
            m_bcamSettingsPath = Path.Combine(Path.GetDirectoryName(Assembly.GetCallingAssembly().Location), "BCamSettings");
        }

        #endregion

        #region BCamWebServiceSoap Members

        /// <summary>
        /// Reports Success without reading the request.
        /// </summary>
        public AddMapFileResponse AddMapFile(AddMapFileRequest request)
        {
            return new AddMapFileResponse
            {
                AddMapFileResult = MapStatusEnum.Success,
            };
        }

        /// <summary>
        /// The work runs synchronously before this returns; callback and asyncState are not passed
        /// on.
        /// </summary>
        public IAsyncResult BeginAddMapFile(AddMapFileRequest request, AsyncCallback callback, object asyncState)
        {
            return new CompletedAsyncResult<AddMapFileResponse>(AddMapFile(request));
        }

        public AddMapFileResponse EndAddMapFile(IAsyncResult result)
        {
            // The 'as' cast gives null for any other IAsyncResult type, so End returns null
            // instead of throwing.
            var castResult = result as CompletedAsyncResult<AddMapFileResponse>;

            return castResult?.Data;
        }

        public AddNoteResponse AddNote(AddNoteRequest request)
        {
            return new AddNoteResponse(FileNoteStatusEnum.Success);
        }

        public IAsyncResult BeginAddNote(AddNoteRequest request, AsyncCallback callback, object asyncState)
        {
            return new CompletedAsyncResult<AddNoteResponse>(AddNote(request));
        }

        public AddNoteResponse EndAddNote(IAsyncResult result)
        {
            var castResult = result as CompletedAsyncResult<AddNoteResponse>;

            return castResult?.Data;
        }

        /// <summary>
        /// Issues a token only on an exact, case-sensitive password match; otherwise the result
        /// stays an empty string and no connection is added.
        /// </summary>
        public GetTokenResponse GetToken(GetTokenRequest request)
        {
            var response = new GetTokenResponse {GetTokenResult = string.Empty};

            if (request.Password == m_dockPassword)
            {
                response.GetTokenResult = m_connectionsManager.AddConnection();
            }
            return response;
        }

        public IAsyncResult BeginGetToken(GetTokenRequest request, AsyncCallback callback, object asyncState)
        {
            return new CompletedAsyncResult<GetTokenResponse>(GetToken(request));
        }

        public GetTokenResponse EndGetToken(IAsyncResult result)
        {
            var castResult = result as CompletedAsyncResult<GetTokenResponse>;

            return castResult?.Data;
        }

        /// <summary>
        /// Gives a valid, linked device a schedule that starts now in UTC, repeats every 15 minutes
        /// and uploads to the manager's transfer URL.
        /// </summary>
        public GetTransferSettingsResponse GetTransferSettings(GetTransferSettingsRequest request)
        {
            var response = new GetTransferSettingsResponse();
            var isConnected = m_connectionsManager.IsConnectionActive(request.Token);
            var isLinked = m_requestDispatcher.IsDeviceLinked(request.DeviceID);

            if (isConnected && isLinked)
            {
                response.ReturnTransferSettings = new TransferSettings
                {
                    Start = DateTime.UtcNow,
                    IntervalHours = 0,
                    IntervalMinutes = 15,
                    IntervalSeconds = 0,
                    URL = m_connectionsManager.TransferURL
                };
                response.GetTransferSettingsResult = DeviceStatusEnum.Success;
                // Only successful calls extend the session, so rejected requests never keep a
                // token alive.
                m_connectionsManager.KeepAlive(request.Token);
            }
            else
            {
                DebugTrace.Warning("BCam", Guid.Empty, "RegisterFile connection ", isConnected ? "active" : "inactive", " deviceId: ", isLinked ? "valid" : "invalid");

                // The token check is reported first: with a bad token and an unlinked device the
                // result is InvalidToken, and InvalidDeviceID appears only when the token is
                // valid.
                if (!isConnected)
                {
                    response.GetTransferSettingsResult = DeviceStatusEnum.InvalidToken;
                }
                else if (!isLinked)
                {
                    response.GetTransferSettingsResult = DeviceStatusEnum.InvalidDeviceID;
                }
            }

            return response;
        }

        public IAsyncResult BeginGetTransferSettings(GetTransferSettingsRequest request, AsyncCallback callback, object asyncState)
        {
            return new CompletedAsyncResult<GetTransferSettingsResponse>(GetTransferSettings(request));
        }

        public GetTransferSettingsResponse EndGetTransferSettings(IAsyncResult result)
        {
            var castResult = result as CompletedAsyncResult<GetTransferSettingsResponse>;

            return castResult?.Data;
        }

        /// <summary>
        /// Returns an empty default response without reading the request.
        /// </summary>
        public LoginUserResponse LoginUser(LoginUserRequest request)
        {
            return new LoginUserResponse();
        }

        public IAsyncResult BeginLoginUser(LoginUserRequest request, AsyncCallback callback, object asyncState)
        {
            return new CompletedAsyncResult<LoginUserResponse>(LoginUser(request));
        }

        public LoginUserResponse EndLoginUser(IAsyncResult result)
        {
            var castResult = result as CompletedAsyncResult<LoginUserResponse>;

            return castResult?.Data;
        }

        /// <summary>
        /// Returns an empty default response and records nothing.
        /// </summary>
        public RecordEmailResponse RecordEmail(RecordEmailRequest request)
        {
            return new RecordEmailResponse();
        }

        public IAsyncResult BeginRecordEmail(RecordEmailRequest request, AsyncCallback callback, object asyncState)
        {
            return new CompletedAsyncResult<RecordEmailResponse>(RecordEmail(request));
        }

        public RecordEmailResponse EndRecordEmail(IAsyncResult result)
        {
            var castResult = result as CompletedAsyncResult<RecordEmailResponse>;

            return castResult?.Data;
        }

        /// <summary>
        /// On success it builds the device record from three sources: the ID, firmware and type
        /// from the request, the five modes from the settings files, and fixed values for every
        /// other field.
        /// </summary>
        public RegisterDeviceResponse RegisterDevice(RegisterDeviceRequest request)
        {
            var response = new RegisterDeviceResponse();
            var isConnected = m_connectionsManager.IsConnectionActive(request.Token);
            var isLinked = m_requestDispatcher.IsDeviceLinked(request.DeviceID);

            if (isConnected && isLinked)
            {
                // Settings files are read only after both checks pass, so rejected requests cause
                // no disk access.
                var settings = GetBCAMSettings(request.DeviceID);

                response.ReturnDevice = new Device
                {
                    CreationDate = new DateTime(2015, 6, 3),
                    DeviceID = request.DeviceID,
                    Firmware = request.Firmware,
                    IRMode = settings.IRMode,
                    LastUpdatedDate = new DateTime(2015, 6, 2),
                    LocationName = string.Empty,
                    LocationUniqueID = "FFFFFFFFFF",
                    LogFileSyncDate = new DateTime(2015, 6, 3),
                    PreRecordingMode = settings.PreRecordingMode,
                    PrimaryKeyID = 10154,
                    RecordingMode = settings.RecordingMode,
                    SilentMode = settings.SilentMode,
                    StandByMode = settings.StandByMode,
                    Status = StatusEnum.Active,
                    SyncHour = -1,
                    UserName = string.Empty,
                    UniqueID = "3209DD50-B6E7-48C1-A146-6D3F6C31DAC7",
                    UserUniqueID = "93A39D48-3B9D-4F42-AB85-8D68CA6973F7",
                    DeviceType = request.DeviceType
                };
                response.RegisterDeviceResult = DeviceStatusEnum.Success;
                m_connectionsManager.KeepAlive(request.Token);
            }
            else
            {
                DebugTrace.Warning("BCam", Guid.Empty, "RegisterDevice connection ", isConnected ? "active" : "inactive", " deviceId: ", isLinked ? "valid" : "invalid");

                if (!isConnected)
                {
                    response.RegisterDeviceResult = DeviceStatusEnum.InvalidToken;
                }
                else if (!isLinked)
                {
                    response.RegisterDeviceResult = DeviceStatusEnum.InvalidDeviceID;
                }
            }

            return response;
        }

        public IAsyncResult BeginRegisterDevice(RegisterDeviceRequest request, AsyncCallback callback, object asyncState)
        {
            return new CompletedAsyncResult<RegisterDeviceResponse>(RegisterDevice(request));
        }

        public RegisterDeviceResponse EndRegisterDevice(IAsyncResult result)
        {
            var castResult = result as CompletedAsyncResult<RegisterDeviceResponse>;

            return castResult?.Data;
        }

        /// <summary>
        /// Registers an upload and tells the camera whether the file was already transferred in
        /// full.
        /// </summary>
        public RegisterFileResponse RegisterFile(RegisterFileRequest request)
        {
            var response = new RegisterFileResponse();
            // request.File must be non-null here, because CreationDate and FileExtension are read
            // before any check.
            var uniqueFileName = GetUniqueFileName(request.DeviceID, request.File.CreationDate, request.File.FileExtension);
            var isConnected = m_connectionsManager.IsConnectionActive(request.Token);
            var isLinked = m_requestDispatcher.IsDeviceLinked(request.DeviceID);
            // AddFile runs before the token and device checks, so a rejected request still records
            // the name. A later valid request for the same file then gets newUpload false.
            var newUpload = m_filesManager.AddFile(uniqueFileName);

            if (isConnected && isLinked)
            {
                // A name seen for the first time cannot be imported yet. The finished-transfer
                // branch needs an earlier record whose TransferredSize was set above zero through
                // SetImported.
                if (!newUpload && m_filesManager.Imported(uniqueFileName))
                {
                    DebugTrace.Info("BCam", Guid.Empty, "RegisterFile file imported response for ", uniqueFileName);

                    // Transfer already completed for this file
                    response.RegisterFileResult = FileStatusEnum.Success;
                    // The reply reuses the request's File object, so the fields set below also
                    // change request.File.
                    response.File = request.File;
                    response.File.UniqueID = uniqueFileName;
                    response.File.TransferredFileSize = m_filesManager.GetTransferredFileSize(uniqueFileName);
                    response.File.FileType = FileTypeEnum.Video;
                    response.File.Master = true;
                    response.File.Progress = 100;
                    response.File.Status = StatusEnum.Active;
                    // The stored int hash is widened to long and sent as a decimal string; an
                    // unset hash gives "0".
                    response.File.Hash = m_filesManager.GetFileHashCode(uniqueFileName).ToString();
                }
                else
                {
                    DebugTrace.Info("BCam", Guid.Empty, "RegisterFile for ", uniqueFileName);

                    response.RegisterFileResult = FileStatusEnum.Success;
                    // For a new or unfinished upload only UniqueID is stamped, and the rest of the
                    // caller's file data is echoed back unchanged.
                    response.File = request.File;
                    response.File.UniqueID = uniqueFileName;
                }
                m_connectionsManager.KeepAlive(request.Token);
            }
            else
            {
                DebugTrace.Warning("BCam", Guid.Empty, "RegisterFile connection ", isConnected ? "active" : "inactive", " deviceId: ", isLinked ? "valid" : "invalid");

                if (!isConnected)
                {
                    response.RegisterFileResult = FileStatusEnum.InvalidToken;
                }
                else if (!isLinked)
                {
                    response.RegisterFileResult = FileStatusEnum.InvalidDeviceID;
                }
            }

            return response;
        }

        public IAsyncResult BeginRegisterFile(RegisterFileRequest request, AsyncCallback callback, object asyncState)
        {
            return new CompletedAsyncResult<RegisterFileResponse>(RegisterFile(request));
        }

        public RegisterFileResponse EndRegisterFile(IAsyncResult result)
        {
            var castResult = result as CompletedAsyncResult<RegisterFileResponse>;

            return castResult?.Data;
        }

        /// <summary>
        /// Only validates the token and device and extends the session; the request holds nothing
        /// else that is read.
        /// </summary>
        public SyncLogFileResponse SyncLogFile(SyncLogFileRequest request)
        {
            var response = new SyncLogFileResponse();
            var isConnected = m_connectionsManager.IsConnectionActive(request.Token);
            var isLinked = m_requestDispatcher.IsDeviceLinked(request.DeviceID);

            if (isConnected && isLinked)
            {
                response.SyncLogFileResult = DeviceStatusEnum.Success;
                m_connectionsManager.KeepAlive(request.Token);
            }
            else
            {
                DebugTrace.Warning("BCam", Guid.Empty, "SyncLogFile connection ", isConnected ? "active" : "inactive", " deviceId: ", isLinked ? "valid" : "invalid");

                if (!isConnected)
                {
                    response.SyncLogFileResult = DeviceStatusEnum.InvalidToken;
                }
                else if (!isLinked)
                {
                    response.SyncLogFileResult = DeviceStatusEnum.InvalidDeviceID;
                }
            }

            return response;
        }

        public IAsyncResult BeginSyncLogFile(SyncLogFileRequest request, AsyncCallback callback, object asyncState)
        {
            return new CompletedAsyncResult<SyncLogFileResponse>(SyncLogFile(request));
        }

        public SyncLogFileResponse EndSyncLogFile(IAsyncResult result)
        {
            var castResult = result as CompletedAsyncResult<SyncLogFileResponse>;

            return castResult?.Data;
        }

        /// <summary>
        /// Reports Success without applying or storing any of the requested settings.
        /// </summary>
        public UpdateDeviceSettingsResponse UpdateDeviceSettings(UpdateDeviceSettingsRequest request)
        {
            return new UpdateDeviceSettingsResponse(DeviceStatusEnum.Success);
        }

        public IAsyncResult BeginUpdateDeviceSettings(UpdateDeviceSettingsRequest request, AsyncCallback callback, object asyncState)
        {
            return new CompletedAsyncResult<UpdateDeviceSettingsResponse>(UpdateDeviceSettings(request));
        }

        public UpdateDeviceSettingsResponse EndUpdateDeviceSettings(IAsyncResult result)
        {
            var castResult = result as CompletedAsyncResult<UpdateDeviceSettingsResponse>;

            return castResult?.Data;
        }
        #endregion

        #region Handling BCamSettings
        /// <summary>
        /// Builds the device ID, " - ", the creation time as year-month-day-hour-minute-second in
        /// 24-hour form and joined by hyphens, then the extension as given, so the extension must
        /// carry its own dot. Two files from one device created in the same second get the same
        /// name, and that is how a repeated registration is found.
        /// </summary>
        string GetUniqueFileName(string deviceId, DateTime creationDate, string extension)
        {
            return $"{deviceId} - {creationDate:yyyy-MM-dd-HH-mm-ss}{extension}";
        }

        /// <summary>
        /// Tries "&lt;deviceId&gt;.xml", then "Default.xml", then built-in values, so the result is
        /// never null.
        /// </summary>
        BCamSettings GetBCAMSettings(string deviceId)
        {
            BCamSettings settings = null;

            FileInfo settingsFileInfo = GetBCAMSettingsFileInfo(deviceId);
            settings = GetBCAMSettingsFile(settingsFileInfo);

            if (settings == null)
            {
                DebugTrace.Info("BCam", Guid.Empty, "Could not find specific settings for device ", deviceId, ". Will load default settings instead.");
                settingsFileInfo = GetBCAMSettingsFileInfo(DefaultBCamSettingsFileName);
                settings = GetBCAMSettingsFile(settingsFileInfo);
            }

            // Also reached when the default file is missing, has no match, or fails to
            // deserialize.
            if(settings == null)
            {
                DebugTrace.Error("BCam", Guid.Empty, "Could not find default settings. Will load hardcoded settings instead.");
                settings = new BCamSettings
                {
                    IRMode = IRModeEnum.Auto,
                    PreRecordingMode = PreRecordingModeEnum.Off,
                    RecordingMode = RecordingModeEnum.Resolution1280x720P60,
                    SilentMode = SilentModeEnum.Off,
                    StandByMode = StandByModeEnum.Normal
                };
            }

            return settings;
        }

        /// <summary>
        /// Returns null when the settings folder does not exist or no file matches. The name is
        /// used as a GetFiles search pattern, so '*' or '?' in a device ID can match other files,
        /// and the first match is taken.
        /// </summary>
        FileInfo GetBCAMSettingsFileInfo(string bcamSettingsFileName)
        {
            FileInfo settingsFileInfo = null;

            var directoryInfo = new DirectoryInfo(m_bcamSettingsPath);
            if (directoryInfo.Exists)
            {
                settingsFileInfo = directoryInfo.GetFiles($"{bcamSettingsFileName}.xml").FirstOrDefault();
            }

            return settingsFileInfo;
        }

        /// <summary>
        /// Returns null for a null or missing file, or when opening or deserializing throws; the
        /// error is logged and not rethrown.
        /// </summary>
        BCamSettings GetBCAMSettingsFile(FileInfo bcamSettingsFileInfo)
        {
            BCamSettings bcamSettings = null;

            // If settings file exists, 
            if (bcamSettingsFileInfo != null && bcamSettingsFileInfo.Exists)
            {
                Stream stream = null;
                try
                {
                    stream = bcamSettingsFileInfo.OpenRead();
                    bcamSettings = (BCamSettings) m_bcamSettingsSerializer.Deserialize(stream);
                }
                catch (Exception e)
                {
                    DebugTrace.Error("BCam", Guid.Empty,
                                     BuildErrorString(
                                                      $"Error while loading Bcam Settings for {bcamSettingsFileInfo.FullName}.",
                                                      e));
                }
                finally
                {
                    // Closes the file even when deserialization fails; the stream is still null if
                    // OpenRead threw.
                    stream?.Dispose();
                }

            }

            return bcamSettings;
        }
        #endregion

        #region Helper Functions

        /// <summary>
        /// Returns an empty string when exception is null. Otherwise it joins the message and the
        /// exception message, plus the inner exception's message one level deep. The added space
        /// followed by " Exception:" leaves two spaces between the parts.
        /// </summary>
        private static string BuildErrorString(string error, Exception exception)
        {
            var errorBuilder = new System.Text.StringBuilder();
            if (exception != null)
            {
                errorBuilder.Append(error);
                errorBuilder.Append(" ");
                if (!string.IsNullOrEmpty(exception.Message))
                {
                    errorBuilder.Append(" Exception: ").Append(exception.Message);
                    if (exception.InnerException != null && !string.IsNullOrEmpty(exception.InnerException.Message))
                        errorBuilder.Append(" InnerException: ").Append(exception.InnerException.Message);
                }
            }
            return errorBuilder.ToString();
        }

        #endregion
    }
}
