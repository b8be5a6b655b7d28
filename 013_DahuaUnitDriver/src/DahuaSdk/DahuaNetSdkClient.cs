using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using UnitDriverBase;
using UnitDriverCommon;

namespace DahuaUnitDriver.DahuaSdk
{
    using static DahuaNetSdk;

    public class DahuaNetSdkClient : IDisposable
    {
        public delegate void OnDataReceived(int playHandle, IntPtr buffer, uint bufferSize);
        public delegate void OnDownloadProgress(int playHandle, uint totalSize, uint downloadedSize);
        public delegate void OnEventTriggered(EventType eventType, byte[] alarmStates);

        public static readonly DateTime Epoch                                       = new DateTime(2000, 1, 1);

        private static readonly ConcurrentDictionary<Guid, DahuaNetSdkClient>       m_clients = new ConcurrentDictionary<Guid, DahuaNetSdkClient>();
        private static readonly fMessCallBack                                       m_messCallBack = OnDvrMessage;
        private static readonly object                                              m_clientsCounterLock = new object();
        private static int                                                          m_nbSdkClients = 0;
        private const int                                                           MaxQueryRecordFileSize = 200; // Max record to return when querying.

        private ushort										m_controlPort           = DefaultSdkPort;
        private int											m_loginId               = 0;
        private int[]										m_streamLoginId         = new int[4];
        private int											m_talkId                = 0;

        // Keep callback handlers references to avoid garbage collection.
        private readonly fRealDataCallBackEx                m_realDataCallBackEx;
        private readonly fDownLoadPosCallBack               m_downloadPosCallBack;
        private readonly fDownloadDataCallBack	            m_donwloadDataCallBack;
        private readonly fAudioDataCallBack                 m_audioDataCallBack;

        // Caches
        private NET_DEVICEINFO                              m_deviceInfo;
        private DahuaSystemAttributes                       m_systemAttributes;
        private DahuaAudioCaps                              m_audioCaps;
        private DahuaNetworkConfig                          m_networkConfig;
        private readonly List<NET_OUT_ENCODE_CFG_CAPS?>     m_encodersCaps; // Cache for encoders capabilities

        public ConnectParams                                ConnectParams { get; set; }
        public DahuaSerialPort                              SerialPort { get; set; }
        public DahuaPtz                                     Ptz { get; set; }

        public const ushort                                 DefaultSdkPort = 37777;

        public event OnDataReceived                         LiveDataReceived;
        public event OnDownloadProgress                     DownloadProgress;
        public event OnDataReceived                         PlaybackDataReceived;
        public event OnEventTriggered                       EventTriggered;

        public ushort ControlPort
        {
            get
            {
                return m_controlPort;
            }
            set
            {
                if (m_controlPort != value)
                {
                    Logout();
                }
                m_controlPort = value;
            }
        }

        public int                      LoginId         => m_loginId;
        public bool                     LoggedIn        => m_loginId != 0;
        public TimeSpan                 TimeZone        { get; set; }
        public bool                     SubscribedToEvents { get; set; }
        public Guid                     UnitGuid        { get; set; }
        public string                   ManufacturerName { get; set; }

        private bool ShouldUseNewGetSetConfig => true;

        #region Construction, destruction and initialization

        public DahuaNetSdkClient(ConnectParams connectParams)
        {
            m_realDataCallBackEx = OnRealDataCallBack;
            m_downloadPosCallBack = OnDownloadPosCallBack;
            m_donwloadDataCallBack = OnDownloadDataCallBack;
            m_audioDataCallBack = OnAudioDataCallBack;
            SerialPort = new DahuaSerialPort();
            Ptz = new DahuaPtz();
            UnitGuid = Guid.Empty;
            ConnectParams = connectParams;
            ManufacturerName = connectParams.Manufacturer;
            ControlPort = (ushort)connectParams.ControlPort;
            m_encodersCaps = new List<NET_OUT_ENCODE_CFG_CAPS?>();
            lock (m_clientsCounterLock)
            {
                if(m_nbSdkClients++ == 0)
                {
                    InitSdk();
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool    m_isDisposed;

        protected virtual void Dispose(bool disposing)
        {
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    lock (m_clientsCounterLock)
                    {
                        if (--m_nbSdkClients == 0)
                        {
                            CleanupSdk();
                        }
                    }
                }
                m_isDisposed = true;
            }
        }

        ~DahuaNetSdkClient()
        {
            Dispose(false);
        }

        public LoginResult Login()
        {
            LoginResult result = Login(ref m_loginId);
            Ptz.LoginId = m_loginId;
            return result;
        }

        public LoginResult Login(ref int loginId)
        {
            if(loginId != 0)
            {
                return LoginResult.Success;
            }
            if(ConnectParams == null)
            {
                return LoginResult.WrongUsername;
            }
            LoginResult result = LoginResult.Success;
            int error;
            NET_DEVICEINFO deviceInfo;
            loginId = CLIENT_Login(ConnectParams.IPv4, ControlPort, ConnectParams.UserName, ConnectParams.Password, out deviceInfo, out error);
            if(loginId == 0)
            {
                result = (LoginResult)error;
                TraceLastError("Failed to login.");
            }
            m_deviceInfo         = deviceInfo;
            return result;
        }

        public void Logout()
        {
            SerialPort.Disconnect();
            if (SubscribedToEvents)
            {
                CLIENT_StopListen(m_loginId);
            }
            if (LoggedIn)
            {
                CLIENT_Logout(m_loginId);
            }
            foreach (int id in m_streamLoginId.Where(id => id != 0))
            {
                CLIENT_Logout(id);
            }
            if (m_talkId != 0)
            {
                StopAudioOut();
            }
            m_loginId       = 0;
            m_streamLoginId = new int[4];
            // Restart device description.
            m_systemAttributes      = null;
            m_audioCaps             = null;
            m_networkConfig         = null;
        }
        #endregion

        #region Device configuration and capabilities
        /// <summary>
        /// System requests device to restart. Doesn't check the result.
        /// </summary>
        public void Reboot()
        {
            CLIENT_RebootDev(m_loginId);
        }

        public bool Ping()
        {
            NET_TIME time = new NET_TIME();
            return CLIENT_QueryDeviceTime(m_loginId, ref time, 3000);
        }

        public string GetFirmwareVersion()
        {
            string version = null;
            DHDEV_VERSION_INFO info = new DHDEV_VERSION_INFO();
            if (QueryDevState(m_loginId, ref info))
            {
                version = info.szSoftwareVersion;
            }
            else
            {
                UnitDriverBase.DebugTrace.Error("Dahua Driver", UnitGuid, "Failed to get version info from SDK.");
            }
            return version;
        }

        public bool IsProtocolVer3rdOrAbove()
        {
            bool ver3rdOrAbove = false;

            DH_DEV_ENABLE_INFO devEnableInfo = new DH_DEV_ENABLE_INFO();
            int returnLen = 0;
            IntPtr buffer = IntPtr.Zero;
            try
            {
                int size = Marshal.SizeOf(devEnableInfo);
                buffer = Marshal.AllocHGlobal(size);
                if (buffer != IntPtr.Zero)
                {
                    if (CLIENT_QuerySystemInfo(m_loginId, (int)EM_PARMCONFIG_TYPE.EM_PARMCONFIG_GET_DEV_ENABLE_INFO, buffer, size, ref returnLen, 3000) && (returnLen == size))
                    {
                        devEnableInfo = (DH_DEV_ENABLE_INFO)Marshal.PtrToStructure(buffer, typeof(DH_DEV_ENABLE_INFO));
                        // Determine its protocol version
                        // 1. The protocol ver of IPC HB/HC/HF/HT/HX/HY/HE is version one, it supports 8/32 channels
                        // 2. The protocol ver of DVR/NVR/SD/IPC + DVR is ver two, it supports 32 channels
                        // 3. The protocol ver of SD is ver 3 and it supports 256 channels
                        // 0(false): protocol two or below
                        // 1(true): protocol ver3rd or above
                        ver3rdOrAbove = (devEnableInfo.IsFucEnable[(int)EM_NEW_FUNCTION.SUPPORT_NEW_ENCODECFG] != 0) || (m_deviceInfo.byChanNum > 32);
                    }
                    else
                    {
                        TraceLastError("Failed to query system info.");
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
            return ver3rdOrAbove;
        }

        public bool TryGetSystemAttributes(out DahuaSystemAttributes systemAttributes)
        {
            bool success = true;

            // We look for the real value once, then store it.
            if (m_systemAttributes == null)
            {
                DHDEV_SYSTEM_ATTR_CFG config = new DHDEV_SYSTEM_ATTR_CFG();
                success = GetDevConfig(m_loginId, ref config);
                if (success)
                {
                    m_systemAttributes = new DahuaSystemAttributes(config);
                    for (int i = 0; i < m_systemAttributes.NbVideoEncoder; ++i)
                    {
                        m_encodersCaps.Add(null);
                    }
                }
                else
                {
                    UnitDriverBase.DebugTrace.Error("Dahua Driver", UnitGuid, "Failed to get system attributes from SDK.");
                }
            }

            systemAttributes = m_systemAttributes;
            return success;
        }

        public bool TryGetAudioCaps(out DahuaAudioCaps audioCaps)
        {
            bool success = true;

            // We look for the real value once, then store it.
            if(m_audioCaps == null)
            {
                DHDEV_TALKFORMAT_LIST config = new DHDEV_TALKFORMAT_LIST();
                success = QueryDevState(m_loginId, ref config);
                if(success)
                {
                    m_audioCaps = new DahuaAudioCaps(config);
                }
				else
				{
					UnitDriverBase.DebugTrace.Error("Dahua Driver", UnitGuid, "Failed to get audio capabilities from SDK.");
				}
			}

			audioCaps = m_audioCaps;
            return success;
        }

        public bool TryGetNetworkConfig(out DahuaNetworkConfig networkConfig)
        {
            bool success = true;

            if (m_networkConfig == null)
            {
                DHDEV_NET_CFG_EX config = new DHDEV_NET_CFG_EX();
                success = GetDevConfig(m_loginId, ref config);

                if (success)
                {
                    m_networkConfig = new DahuaNetworkConfig(config);
                }
                else
                {
					UnitDriverBase.DebugTrace.Error("Dahua Driver", UnitGuid, "Failed to get network config from SDK.");
				}
            }

            networkConfig   = m_networkConfig;
            return success;
        }

        public bool SetConfig(DahuaNetworkConfig networkConfig)
        {
            bool success = true;

            if((networkConfig == null) || !SetDevConfig(m_loginId, networkConfig.NetworkConfig))
            {
                success = false;
				UnitDriverBase.DebugTrace.Error("Dahua Driver", Guid.Empty, "Failed to set network config in SDK.");
			}

			return success;
        }

        public bool TryGetChannelConfig(int channel, out IDahuaChannelConfig channelConfig)
        {
            bool success = false;

            if (ShouldUseNewGetSetConfig)
            {
                CFG_ENCODE_INFO config = new CFG_ENCODE_INFO();
                success = GetNewDevConfig(m_loginId, channel, ref config);

                if (success)
                {
                    channelConfig = new DahuaChannelConfigNew(channel, config);
                }
                else
                {
                    channelConfig = null;
                    UnitDriverBase.DebugTrace.Error("Dahua Driver", Guid.Empty, "Failed to get channel config in SDK.");
                }
            }
            else
            {
                DHDEV_CHANNEL_CFG config = new DHDEV_CHANNEL_CFG();
                success = GetDevConfig(m_loginId, channel, ref config);

                if (success)
                {
                    channelConfig = new DahuaChannelConfigOld(channel, config);
                }
                else
                {
                    channelConfig = null;
                    UnitDriverBase.DebugTrace.Error("Dahua Driver", Guid.Empty, "Failed to get channel config in SDK.");
                }
            }
            return success;
        }

        public bool SetConfig(IDahuaChannelConfig channelConfig)
        {
            bool success = false;

            DahuaChannelConfigNew configNew = channelConfig as DahuaChannelConfigNew;
            DahuaChannelConfigOld configOld = channelConfig as DahuaChannelConfigOld;

            if((configNew != null && SetNewDevConfig(m_loginId, configNew.Channel, configNew.ChannelConfig)) || 
                (configOld != null && SetDevConfig(m_loginId, configOld.Channel, configOld.ChannelConfig))) 
            {
                success = true;
            }
            return success;
        }

        public bool TryGetConfig(int channel, out DahuaColorConfig colorConfig)
        {
            var config = new AV_CFG_ChannelVideoColor();
            bool success = GetNewDevConfig(m_loginId, channel, ref config);

            if (success)
            {
                colorConfig = new DahuaColorConfig(channel, config);
            }
            else
            {
                colorConfig = null;
                UnitDriverBase.DebugTrace.Error("Dahua Driver", Guid.Empty, "Failed to get color config in SDK.");
            }

            return success;
        }

        public bool SetConfig(DahuaColorConfig colorConfig)
        {
            return colorConfig != null && SetNewDevConfig(m_loginId, colorConfig.Channel, colorConfig.ColorConfig);
        }

        public bool TryGetMotionDetectionConfig(int channel, out IDahuaMotionDetectionConfig motionDetectionConfig) 
        {
            bool success = false;
            if (ShouldUseNewGetSetConfig)
            {
                CFG_MOTION_INFO config = new CFG_MOTION_INFO();
                success = GetNewDevConfig(m_loginId, channel, ref config);

                if (success)
                {
                    motionDetectionConfig = new DahuaMotionDetectionConfigNew(channel, config);
                }
                else
                {
                    motionDetectionConfig = null;
                    UnitDriverBase.DebugTrace.Error("Dahua Driver", Guid.Empty, "Failed to get channel config in SDK.");
                }
            }
            else
            {
               DH_MOTION_DETECT_CFG config = new DH_MOTION_DETECT_CFG();
                success = GetDevConfig(m_loginId, channel, ref config);

                if (success)
                {
                    motionDetectionConfig = new DahuaMotionDetectionConfigOld(channel, config);
                }
                else
                {
                    motionDetectionConfig = null;
                    UnitDriverBase.DebugTrace.Error("Dahua Driver", Guid.Empty, "Failed to get motion detection config in SDK.");
                }
            }
            return success;
        }

        public bool SetConfig(IDahuaMotionDetectionConfig motionDetectionConfig)
        {
            bool success = true;
            if (ShouldUseNewGetSetConfig)
            {
                DahuaMotionDetectionConfigNew configNew = motionDetectionConfig as DahuaMotionDetectionConfigNew;
                if (configNew == null || !SetNewDevConfig(m_loginId, configNew.Channel, configNew.MotionDetectionConfig))
                {
                    success = false;
                }
            }
            else
            {
                DahuaMotionDetectionConfigOld configOld = motionDetectionConfig as DahuaMotionDetectionConfigOld;
                if(configOld == null || !SetDevConfig(m_loginId, configOld.Channel, configOld.MotionDetectionConfig))
                {
                    success = false;
                }
            }

            if (!success)
            {
                UnitDriverBase.DebugTrace.Error("Dahua Driver", Guid.Empty, "Failed to set motion detection config in SDK.");
            }

            return success;
        }

        public bool SetInputPinIdleState(int channel, string idleState)
        {
            bool success = false;

            CFG_ALARMIN_INFO config = new CFG_ALARMIN_INFO();
            if (GetNewDevConfig(m_loginId, channel, ref config) && m_systemAttributes != null)
            {
                config.nAlarmType           = (idleState == "normally_open") ? 1 : 0 ;
                config.bEnable              = true;
                config.stuEventHandler.bMessageEnable = config.stuEventHandler.bMessageEnable || m_systemAttributes.IsNvr;
                success = SetNewDevConfig(m_loginId, channel, config);
            }

            return success;
        }

        public void SetOutputPinState(int channel, string pinState)
        {
            var par = new ALARMCTRL_PARAM
            {
                nAlarmNo = channel,
                nAction = (pinState == "close") ? 1 : 0
            };
            par.Init();
            ControlDevice(m_loginId, par);
        }

        #endregion

        public DateTime GetDeviceTime()
        {
            DateTime time = DateTime.UtcNow;
            NET_TIME devTime = new NET_TIME();
            if(CLIENT_QueryDeviceTime(m_loginId, ref devTime, 2000))
            {
                time = ConvertDateTime(devTime) + TimeZone;
            }
            TimeSpan diff = time - DateTime.UtcNow;
            TimeZone = new TimeSpan(diff.Hours, diff.Minutes, diff.Seconds);
            return time;
        }

        public List<Sequence> QuerySequence(DateTime startTime, DateTime endTime, int channel, CancellationToken cancellationToken)
        {
            var sequences           = new List<Sequence>();
            var recordSequences     = QueryRecordFile(startTime, endTime, channel, cancellationToken);

            if (recordSequences.Count > 0 && !cancellationToken.IsCancellationRequested)
            {
                var trueStart       = recordSequences[0].StartTime;
                var sequence        = new Sequence(trueStart, trueStart);

                foreach (Sequence recordSequence in recordSequences)
                {
                    // If we have a new start time, we save the sequence.
                    if (recordSequence.StartTime == sequence.EndTime)
                    {
                        // We combine them in one sequence.
                        sequence.EndTime = recordSequence.EndTime;
                    }
                    else
                    {
                        sequences.Add(sequence);
                        sequence = recordSequence;
                    }
                }
                // Add the last one.
                sequences.Add(sequence);
            }

            return sequences;
        }

        private List<Sequence> QueryRecordFile(DateTime startTime, DateTime endTime, int channel, CancellationToken cancellationToken)
        {
            var sequences = new List<Sequence>();
            if (cancellationToken.IsCancellationRequested)
            {
                return sequences;
            }

            NET_TIME netStartTime = ConvertDateTime(startTime);
            NET_TIME netEndTime = ConvertDateTime(endTime);
            var recordInfo = new NET_RECORDFILE_INFO[MaxQueryRecordFileSize];
            int structSize = MaxQueryRecordFileSize * Marshal.SizeOf(typeof(NET_RECORDFILE_INFO));
            int recordCount = 0;
            bool success;

            do
            {
                success = CLIENT_QueryRecordFile(m_loginId, channel, 
                    0,
                    ref netStartTime, ref netEndTime, 
                    String.Empty, 
                    recordInfo, structSize, ref recordCount, 
                    5000, // We allow 5 seconds since we try to impose a 200 records limit per request.
                    false
                ); 

                if (success && (recordCount > 0))
                {
                    for (int i = 0; i < recordCount; ++i)
                    {
                        sequences.Add(new Sequence(ConvertDateTime(recordInfo[i].starttime), ConvertDateTime(recordInfo[i].endtime)));
                    }
                    netStartTime = ConvertDateTime(sequences.Last().EndTime);
                }
            } 
            while (success && (recordCount == MaxQueryRecordFileSize) && !cancellationToken.IsCancellationRequested);

            return sequences;
        }

        public bool QueryRecordByTime(DateTime startTime, DateTime endTime, int channel)
        {
            NET_TIME netStartTime = ConvertDateTime(startTime);
            NET_TIME netEndTime = ConvertDateTime(endTime);
            bool hasRecord = false;

            CLIENT_QueryRecordTime(m_loginId, channel, 
                0,
                ref netStartTime, ref netEndTime, 
                String.Empty, 
                ref hasRecord, 5000 // We allow 5 seconds since we query 1 day.
            );

            return hasRecord;
        }

        #region Device video functions
        public int StartVideoStream(int channel, int stream)
        {
            int streamHandle = CLIENT_StartRealPlay(m_loginId, channel, IntPtr.Zero, (DH_RealPlayType)((int)DH_RealPlayType.DH_RType_Realplay_0 + stream), m_realDataCallBackEx, null, IntPtr.Zero, 3000);
            if (streamHandle == 0)
            {
                // Start route stream
                if((Login(ref m_streamLoginId[stream]) == LoginResult.Success))
                {
                    streamHandle = CLIENT_StartRealPlay(m_streamLoginId[stream], channel, IntPtr.Zero, (DH_RealPlayType)((int)DH_RealPlayType.DH_RType_Realplay_0 + stream), m_realDataCallBackEx, null, IntPtr.Zero, 3000);
                }
            }
            if(streamHandle == 0)
            {
                TraceLastError("Failed to start live stream.");
            }
			return streamHandle;
		}

		public void StopVideoStream(int playHandle)
		{
            CLIENT_StopRealPlay(playHandle);
		}

        private void OnRealDataCallBack(int lRealHandle, uint dwDataType, IntPtr pBuffer, uint dwBufSize, int param, IntPtr dwUser)
        {
            try
            {
                LiveDataReceived?.Invoke(lRealHandle, pBuffer, dwBufSize);
            }
            catch (Exception ex)
            {
                UnitDriverBase.DebugTrace.Warning("Dahua Driver", UnitGuid, string.Format("Exception in live stream callback: {0}", ex.Message));
            }
		}
        #endregion

        #region Device audio functions
        public void StartAudioOut()
        {
            if(m_talkId != 0) return;

            DHDEV_TALKDECODE_INFO talkInfo = new DHDEV_TALKDECODE_INFO
            {
                encodeType = DH_TALK_CODING_TYPE.DH_TALK_G711u,
                nAudioBit = 8,
                dwSampleRate = 8000
            };
            if(!CLIENT_SetDeviceMode(m_loginId, EM_USEDEV_MODE.DH_TALK_ENCODE_TYPE, ref talkInfo))
            {
                TraceLastError("Failed to set audio out encode type.");
            }

            NET_SPEAK_PARAM speakParam  = new NET_SPEAK_PARAM
            {
                dwSize              = (uint)Marshal.SizeOf(typeof(NET_SPEAK_PARAM)),
                nMode               = 1,
                nSpeakerChannel     = 0
            };
            if(!CLIENT_SetDeviceMode(m_loginId, EM_USEDEV_MODE.DH_TALK_SPEAK_PARAM, ref speakParam))
            {
                TraceLastError("Failed to set audio out speak param.");
            }

            m_talkId = CLIENT_StartTalkEx(m_loginId, m_audioDataCallBack, IntPtr.Zero);
            if (m_talkId == 0)
            {
                TraceLastError("Start audio out failed");
            }
        }

        public void StopAudioOut()
        {
            CLIENT_StopTalkEx(m_talkId);
            m_talkId = 0;
        }

        public void SendAudioData(byte[] data)
        {
            if (m_talkId == 0) return;

            byte[] talkData = { 0x00, 0x00, 0x01, 0xf0, 0x00, 0x00, 0x00, 0x00 };
            talkData[4] = 10;
            talkData[5] = 2;
            Array.Copy(BitConverter.GetBytes((ushort)data.Length), 0, talkData, talkData.Length - 2, 2);

            var newData = new byte[data.Length + talkData.Length];
            Array.Copy(talkData, newData, talkData.Length);
            Array.Copy(data, 0, newData, talkData.Length, data.Length);

            if (!CLIENT_TalkSendData(m_talkId, newData, (uint)newData.Length))
            {
                TraceLastError("Failed to send audio data");
            }
        }        

        private void OnAudioDataCallBack(int lTalkHandle, IntPtr pDataBuf, uint dwBufSize, byte byAudioFlag, IntPtr dwUser)
        {
        }
        #endregion

        #region Playback
        public int StartPlayback(int channel, DateTime startTime, DateTime endTime, bool forward)
        {
            try
            {
                if (endTime.Subtract(startTime).TotalDays > 1)
                {
                    endTime = startTime + TimeSpan.FromDays(1);
                }
            }
            catch (Exception)
            {
            }
            NET_TIME netStartTime = ConvertDateTime(startTime);
            NET_TIME netEndTime = ConvertDateTime(endTime);
            int playHandle = CLIENT_PlayBackByTimeEx(m_loginId, channel, ref netStartTime, ref netEndTime, IntPtr.Zero, m_downloadPosCallBack, IntPtr.Zero, m_donwloadDataCallBack, IntPtr.Zero);
            if(playHandle != 0 && !forward)
            {
                CLIENT_PlayBackControlDirection(playHandle, false);
            }
            return playHandle;
        }

        public bool PausePlayback(int playHandle)
        {
            bool success = CLIENT_PausePlayBack(playHandle, true);
            if (!success)
            {
                TraceLastError("Pause playback.");
            }
            return success;
        }

        public bool ResumePlayback(int playHandle)
        {
            bool success = CLIENT_PausePlayBack(playHandle, false);
            if (!success)
            {
                TraceLastError("Resume playback.");
            }
            return success;
        }

        public void StopPlayback(int playHandle)
        {
            CLIENT_StopPlayBack(playHandle);
        }

        private void OnDownloadPosCallBack(int lPlayHandle, uint dwTotalSize, uint dwDownloadSize, IntPtr dwUser)
        {
            DownloadProgress?.Invoke(lPlayHandle, dwTotalSize, dwDownloadSize);
        }

        private void OnDownloadDataCallBack(int lRealHandle, uint dwDataType, IntPtr pBuffer, uint dwBufSize, IntPtr dwUser)
        {
            try
            {
                PlaybackDataReceived?.Invoke(lRealHandle, pBuffer, dwBufSize);
            }
            catch (Exception ex)
            {
                UnitDriverBase.DebugTrace.Warning("Dahua Driver", UnitGuid, string.Format("Exception in playback callback: {0}", ex.Message));
            }
        }

        #endregion

        public bool GetVideoEncoderCaps(CFG_ENCODE_INFO encodeInfo, bool updateCaps)
        {
            int channel = encodeInfo.nChannelID;
            if (!updateCaps)
            {
                // If already found and stored, return cached value
                if (m_encodersCaps[channel] != null)
                {
                    return true;
                }
            }

            string encodeJson;
            bool success = false;
            var encodeCaps = new NET_OUT_ENCODE_CFG_CAPS();
            if ( PacketData("Encode", encodeInfo, typeof(CFG_ENCODE_INFO), out encodeJson) )
            {
                var inEncodeCaps = new NET_IN_ENCODE_CFG_CAPS
                {
                    nChannelId      = channel,
                    nStreamType     = 0,
                    pchEncodeJson   = encodeJson 
                };

                if (GetDevCaps(m_loginId, inEncodeCaps, ref encodeCaps) )
                {
                    success = true;
                    m_encodersCaps[channel] = encodeCaps;
                }
                else
                {
                    TraceLastError("Failed to get encoder caps");
                }
            }
            return success;
        }

        public string GetResolutionList(int channel, int stream)
        {
            string resolutionList = "";

            // Get Caps
            var encodeInfo  = new CFG_ENCODE_INFO();
            encodeInfo.nChannelID = channel;

            if (GetVideoEncoderCaps(encodeInfo, false))
            {
                var caps    = m_encodersCaps[channel].Value;
                var stmCaps = (stream == 0) ? caps.stuMainFormatCaps[0] : caps.stuExtraFormatCaps[stream-1];

                int formatCount = stmCaps.nResolutionTypeNum;
                var resolutions = stmCaps.stuResolutionTypes;
                // If individual resolution types are available, we get the list out of stuIndivResolutionTypes,
                // at the real resolution position (64 entries per position).
                if(stmCaps.abIndivResolutionTypes)
                {
                    formatCount = stmCaps.nIndivResolutionNums[(int)EM_REAL_PRODUCTION_EXINFO.EM_ENCODE_REAL_RESOLUTION];
                    resolutions = new DH_RESOLUTION_INFO[64];
                    Array.Copy(stmCaps.stuIndivResolutionTypes, 64*(int)EM_REAL_PRODUCTION_EXINFO.EM_ENCODE_REAL_RESOLUTION, resolutions, 0, 64);
                }
                var resolutionStrings = new List<string>();
                for (int i = 0; i < formatCount; i++)
                {
                    resolutionStrings.Add($"{resolutions[i].snWidth}x{resolutions[i].snHeight}");
                }
                resolutionList = string.Join(",", resolutionStrings);
            }
            return resolutionList;
        }

        public byte GetMaxFrameRate(IDahuaChannelConfig iChannelConfig, int stream)
        {
            byte maxFrameRate = 0;
            DahuaChannelConfigNew configNew = iChannelConfig as DahuaChannelConfigNew;

            if (configNew != null && GetVideoEncoderCaps(configNew.ChannelConfig, true))
            {
                if (m_encodersCaps[configNew.Channel].HasValue)
                {
                    NET_STREAM_CFG_CAPS emStreamCaps;
                    if (stream != 0)
                    {
                        emStreamCaps = m_encodersCaps[configNew.Channel].Value.stuExtraFormatCaps[stream - 1];
                    }
                    else
                    {
                        emStreamCaps = m_encodersCaps[configNew.Channel].Value.stuMainFormatCaps[0];
                    }
                    maxFrameRate = (byte)emStreamCaps.nFPSMax;
                }
            }
            return maxFrameRate;
        }

        public bool GetReferenceBitRate(IDahuaChannelConfig iChannelConfig, int stream, ref ushort minBitRate, ref ushort maxBitRate)
        {
            bool success = false;

            DahuaChannelConfigNew configNew = iChannelConfig as DahuaChannelConfigNew;
            if (configNew != null && GetVideoEncoderCaps(configNew.ChannelConfig, true))
            {
                if (m_encodersCaps[configNew.Channel].HasValue)
                {
                    NET_STREAM_CFG_CAPS emStreamCaps = (stream == 0) ? m_encodersCaps[configNew.Channel].Value.stuMainFormatCaps[0] : m_encodersCaps[configNew.Channel].Value.stuExtraFormatCaps[stream - 1];
                    minBitRate      = (ushort) emStreamCaps.nMinBitRateOptions;
                    maxBitRate      = (ushort) emStreamCaps.nMaxBitRateOptions;
                    success =  minBitRate != 0 && maxBitRate != 0;
                }
            }

            return success;
        }

        public string GetSerialPortModes()
        {
            string result;

            NET_OUT_GET_COMM_PORT_INFO commPortInfo = new NET_OUT_GET_COMM_PORT_INFO();
            if(QueryDevInfo(m_loginId, ref commPortInfo))
            {
                var supportedModes = new List<string>();

                for (int i = 0; i < commPortInfo.nPortInfosNum; ++i)
                {
                    switch (commPortInfo.stCommPortInfos[i].emCommPortType)
                    {
                        case EM_COMM_PORT_TYPE_INFO.EM_COMM_PORT_TYPE_RS232:
                            break;

                        case EM_COMM_PORT_TYPE_INFO.EM_COMM_PORT_TYPE_RS485:
                            supportedModes.Add("rs485-2");
                            break;
			
                        default:
                            break;
                    }
                }
                result = string.Join(",", supportedModes);
            }
            else
            {
                result = "rs485-2";
            }

            return result;
        }

		public void EnableTamperingEvents()
		{
            if (m_systemAttributes != null)
            {
                for (int channel = 0; channel < m_systemAttributes.NbVideoEncoder; ++channel)
                {
                    bool success = false;
                    CFG_SHELTER_INFO shelter = new CFG_SHELTER_INFO();
                    if (GetNewDevConfig(m_loginId, channel, ref shelter))
                    {
                        shelter.bEnable = true;
                        shelter.stuEventHandler.bMessageEnable = m_systemAttributes.IsNvr;
                        success = SetNewDevConfig(m_loginId, channel, shelter);
                    }

                    if (!success)
					{
						DebugTrace.Info("Dahua Driver", UnitGuid, $"Failed to enable tampering for channel: {channel}");
					}
				}
            }
        }
        public bool GetCurrentAlarmState(ref NET_CLIENT_STATE_EX alarmState)
        {
            return QueryDevState(m_loginId, ref alarmState);
        }
        #region Events
        public bool SubscribeToEvents()
        {
            SubscribedToEvents = CLIENT_StartListenEx(m_loginId);
            if (!SubscribedToEvents)
            {
                TraceLastError("Failed to start events.");
            }
            return SubscribedToEvents;
        }

        private static EventType ConvertEventType(int lCommand)
        {
            EventType newType;
            switch (lCommand)
            {
                case 0x2101: newType = EventType.AlarmInputPinChanged; break;
                case 0x2102: newType = EventType.MotionDetected; break;
                case 0x2103: newType = EventType.VideoEncoderSignalChanged; break;
                case 0x2104: newType = EventType.CameraTampering; break;
                default: newType = EventType.Unknown; break;
            }
            return newType;
        }

        public void ProcessDvrMessage(int lCommand, IntPtr pBuf, uint dwBufLen)
        {
            if(lCommand == 0x3000) // SETUP_PARAM_ALARM
            {
                DEV_SET_RESULT? result = null;
                try
                {
                    result =  (DEV_SET_RESULT?) Marshal.PtrToStructure(pBuf, typeof(DEV_SET_RESULT));
                }
                catch (Exception)
                {
                }
                if(result.HasValue )
                {
                    if(result.Value.wResultCode != 0)
                    {
                        UnitDriverBase.DebugTrace.Warning("Dahua Driver", UnitGuid, $"Set config failed!");
                        return;
                    }
                }
            }
            else // All other events, alarms and switches
			{
				string buffering = $"Dahua SDK DVR message callback. IP: {ConnectParams.IPv4} LoginID: {LoginId} Command: {lCommand}";
				UnitDriverBase.DebugTrace.Info("Dahua Driver", UnitGuid, buffering);

				ProcessAlarmDvrMessage(lCommand, pBuf, dwBufLen);
            }
        }

        private void ProcessAlarmDvrMessage(int lCommand, IntPtr pBuf, uint dwBufLen)
        {
            byte[] alarmData = null;

            var type = ConvertEventType(lCommand);

            if(type == EventType.CameraTampering)
            {
                alarmData = DahuaHelpers.ConvertByteArray(pBuf, dwBufLen);
            }

            if(type != EventType.Unknown)
            {
                EventTriggered?.Invoke(type, alarmData);
            }
        }
        #endregion

        private DateTime ConvertDateTime(NET_TIME time)
        {
            return new DateTime(time.dwYear, time.dwMonth, time.dwDay, time.dwHour, time.dwMinute, time.dwSecond, DateTimeKind.Local) - TimeZone;
        }

        private NET_TIME ConvertDateTime(DateTime time)
        {
            if(time < Epoch) 
            {
                time = Epoch;
            }
            else
            {
                time += TimeZone;
            }

            var netTime = new NET_TIME()
            {
                dwYear      = time.Year,
                dwMonth     = time.Month,
                dwDay       = time.Day,
                dwHour      = time.Hour,
                dwMinute    = time.Minute,
                dwSecond    = time.Second
            };
            return netTime;
        }

        #region SDK global init
        // To avoid memory leak and race condition when a proxy and a UnitManager tries to initialize and close it at the same time.
        public static void InitSdk()
        {
            CLIENT_Init(null, IntPtr.Zero);
            CLIENT_SetDVRMessCallBack(m_messCallBack, IntPtr.Zero);
        }

        public static void CleanupSdk()
        {
            CLIENT_Cleanup();
        }
        #endregion

        #region Global client list 
        // These methods should be in a separate file, but SDK only gives a dwUser pointers to callbacks, which is unsafe.

        public static DahuaNetSdkClient GetClient(Guid guid)
        {
            DahuaNetSdkClient client;
            m_clients.TryGetValue(guid, out client);
            return client;
        }

        public static void SetClient(Guid guid, DahuaNetSdkClient client)
        {
            m_clients[guid] = client;
        }

        public static void RemoveClient(Guid guid)
        {
            DahuaNetSdkClient client;
            m_clients.TryRemove(guid, out client);
        }

        private static bool OnDvrMessage( int lCommand, int lLoginID, IntPtr pBuf, uint dwBufLen, string pchDVRIP, int nDVRPort, IntPtr dwUser)
        {
            DahuaNetSdkClient client = m_clients.Values.FirstOrDefault((c) => (c.LoginId == lLoginID));
			client?.ProcessDvrMessage(lCommand, pBuf, dwBufLen);
			return true;
		}
        #endregion

	}
}
