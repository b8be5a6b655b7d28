using System;
using System.Runtime.InteropServices;
using System.Text;
using UnitDriverBase;

// ReSharper disable InconsistentNaming
// ReSharper disable StringLiteralTypo
// ReSharper disable IdentifierTypo

namespace DahuaUnitDriver.DahuaSdk
{
    /// <summary>
    /// Static P/Invoke facade over the vendor NetSDK and config SDK. It holds no state: every call
    /// takes the login handle returned by CLIENT_Login. Typed overloads wrap the raw exports,
    /// allocate unmanaged buffers sized from the managed struct, marshal the result back and free
    /// the buffers before returning.
    /// </summary>
    public class DahuaNetSdk
    {
        /// <summary>
        /// Native library name resolved through the normal DLL search path. Every NetSdk import
        /// binds to it lazily on first call.
        /// </summary>
        private const string NetSdkDll = "dhnetsdk.dll";
        /// <summary>
        /// Config SDK that converts between JSON text and CFG_* structs. It is used by the "new"
        /// config path only.
        /// </summary>
        private const string ConfigSdkDll = "dhconfigsdk.dll";
        /// <summary>
        /// Size in bytes of every JSON buffer handed to the config SDK, 32 * 1024. A device reply
        /// or packed struct longer than this cannot be read back.
        /// </summary>
        private const int JsonStringMaxLength = 32768;

        #region NetSDK APIs

        
        /// <summary>
        /// 初始化SDK库。
        /// </summary>
        /// <param name="cbDisConnect">断线回调函数</param>
        /// <param name="dwUser">用户参数</param>
        /// <returns>TRUE表示成功，FALSE表示失败</returns>
        [DllImport(NetSdkDll)]
        public static extern bool CLIENT_Init(fDisConnect cbDisConnect, IntPtr dwUser);

        
        /// <summary>
        /// 清除SDK库。
        /// </summary>
        [DllImport(NetSdkDll)]
        public static extern void CLIENT_Cleanup();
        
       
        /// <summary>
        /// 获取错误码。
        /// </summary>
        /// <returns>错误码. bit31:1-远程错误码, 0-本地SDK错误码; bit0-bit30-错误码</returns>
        [DllImport(NetSdkDll)]
        public static extern int CLIENT_GetLastError();
                

        /// <summary>
        ///  设置断线重连成功回调函数，设置后SDK内部断线自动重连。
        /// </summary>
        /// <param name="cbAutoConnect">断线重连回调函数</param>
        /// <param name="dwUser">用户参数</param>
        [DllImport(NetSdkDll)]
        public static extern void CLIENT_SetAutoReconnect(fHaveReConnect cbAutoConnect, IntPtr dwUser);
        

        /// <summary>
        /// 设置登录超时时间和尝试次数，可选。
        /// </summary>
        /// <param name="nWaitTime">登录请求响应超时时间</param>
        /// <param name="nTryTimes">登录时尝试建立链接的次数</param>
        [DllImport(NetSdkDll)]
        public static extern void CLIENT_SetConnectTime(int nWaitTime, int nTryTimes);


        /// <summary>
        /// 登录。
        /// </summary>
        /// <param name="pchDVRIP">远程设备IP</param>
        /// <param name="wDVRPort">远程设备的TCP端口，默认是37777</param>
        /// <param name="pchUserName">登入设备的用户名</param>
        /// <param name="pchPassword">登入设备的密码</param>
        /// <param name="lpDeviceInfo">设备信息</param>
        /// <param name="error">当lLoginID = 0 时表示登录失败，与CLIENT_GetLastError()返回值相同</param>
        /// <returns>非0:成功，0:失败</returns>
        [DllImport(NetSdkDll)]
        public static extern int CLIENT_Login(string pchDVRIP, ushort wDVRPort, string pchUserName, string pchPassword, out NET_DEVICEINFO lpDeviceInfo, out int error);


        /// <summary>
        /// 登出。
        /// </summary>
        /// <param name="lLoginID">CLIENT_LoginEx返回的登录句柄</param>
        /// <returns>TRUE成功，FALSE失败</returns>
        [DllImport(NetSdkDll)]
        public static extern bool CLIENT_Logout(int lLoginID);


        /// <summary>
        /// 设备控制类接口。
        /// </summary>
        /// <param name="lLoginID">CLIENT_LoginEx返回的登录句柄</param>
        /// <param name="type">控制命令。当为Trigger_AlarmOut_Ctrl时为输出通道号从零开始计数。</param>
        /// <param name="param">对应命令的参数，int|bool</param>
        /// <param name="waittime">超时时间[-1：代表一直等待，[0-N]：代表等待超时的时间,单位毫秒]</param>
        /// <returns></returns>
        [DllImport(NetSdkDll)]
        public static extern bool CLIENT_ControlDevice(int lLoginID, CtrlType type, IntPtr param, int waittime);
                

        /// <summary>
        /// 重启设备。
        /// </summary>
        /// <param name="lLoginID">登录句柄</param>
        /// <returns></returns>
        [DllImport(NetSdkDll)]
        public static extern bool CLIENT_RebootDev(int lLoginID);


        /// <summary>
        /// 实时监视。
        /// </summary>
        /// <param name="lLoginID">CLIENT_LoginEx返回的登录句柄</param>
        /// <param name="nChannelID">通道号</param>
        /// <param name="hWnd">监视窗口。如果为INVALID_HANDLE_VALUE表示从数据回调取流</param>
        /// <param name="rType">请求实时数据类型。目前支持 DH_RType_Realplay(实时流数据), DH_RType_Multiplay(多画面预览的实时数据流)</param>
        /// <param name="cbRealData">表示采集到实时图像数据的回调函数的指针</param>
        /// <param name="cbDisconnect">监视异常断线回调函数</param>
        /// <param name="dwUser">用户参数</param>
        /// <param name="dwWaitTime">等待设备响应的时间，可选</param>
        /// <returns>实时监视句柄。 为0时是失败。可以调用CLIENT_GetLastError得到错误码</returns>
        [DllImport(NetSdkDll)]
        public static extern int CLIENT_StartRealPlay(int lLoginID, int nChannelID, IntPtr hWnd, DH_RealPlayType rType, fRealDataCallBackEx cbRealData, fRealPlayDisconnect cbDisconnect, IntPtr dwUser, int dwWaitTime);
        
        
        /// <summary>
        /// 停止实时监视。
        /// </summary>
        /// <param name="lRealHandle">CLIENT_RealPlayEx返回的句柄</param>
        /// <returns>TRUE表示成功，FALSE表示失败</returns>
        [DllImport(NetSdkDll)]
        public static extern bool CLIENT_StopRealPlay(int lRealHandle);


        /// <summary>
        /// 配置通道语音对讲编码和解码格式信息（客户端获取设备支持的音频格式时使用）。
        /// </summary>
        /// <param name="lLoginID">登录句柄</param>
        /// <param name="emType">配置类型，对应数据结构为 DH_TALK_ENCODE_TYPE</param>
        /// <param name="pValue">配置信息</param>
        /// <returns>TRUE表示成功，FALSE表示失败</returns>
        [DllImport(NetSdkDll)]
        public static extern bool CLIENT_SetDeviceMode(int lLoginID, EM_USEDEV_MODE emType, ref DHDEV_TALKDECODE_INFO pValue);


        /// <summary>
        /// 配置通道语音对讲编码和解码格式信息（客户端获取设备支持的音频格式时使用）。
        /// </summary>
        /// <param name="lLoginID">登录句柄</param>
        /// <param name="emType">配置类型，对应数据结构为 DH_TALK_ENCODE_TYPE</param>
        /// <param name="pValue">配置信息</param>
        /// <returns>TRUE表示成功，FALSE表示失败</returns>
        [DllImport(NetSdkDll)]
        public static extern bool CLIENT_SetDeviceMode(int lLoginID, EM_USEDEV_MODE emType, ref NET_SPEAK_PARAM pValue);


        /// <summary>
        /// 设置对讲的参数，包含编码格式、采样位数、采样率等。EX接口是支持多通道语音对讲。
        /// </summary>
        /// <param name="lLoginID">CLIENT_LoginEx返回的登录句柄</param>
        /// <param name="cbAudioData">回调对讲数据给设备。当为NULL时表示不发对讲数据,如客户端只需要设备端的语音，可设为空。</param>
        /// <param name="dwUser">用户数据</param>
        /// <returns>语音对讲句柄。 0表示失败，可以调用CLIENT_GetLastError得到错误码</returns>
        [DllImport(NetSdkDll)]
        public static extern int CLIENT_StartTalkEx(int lLoginID, fAudioDataCallBack cbAudioData, IntPtr dwUser);


        /// <summary>
        /// 结束语音对讲。 与CLIENT_StartTalkEx函数配对使用。
        /// </summary>
        /// <param name="lTalkHandle">CLIENT_StartTalkEx返回的句柄</param>
        /// <returns>TRUE表示成功，FALSE表示失败</returns>
        [DllImport(NetSdkDll)]
        public static extern bool CLIENT_StopTalkEx(int lTalkHandle);


        /// <summary>
        /// 发送语音对讲数据（转发设备的音频数据时使用）。
        /// </summary>
        /// <param name="lTalkHandle">语音对讲句柄,由CLIENT_StartTalkEx返回</param>
        /// <param name="pSendBuf">发送的数据</param>
        /// <param name="dwBufSize">发送的数据大小</param>
        /// <returns>TRUE表示成功，FALSE表示失败</returns>
        [DllImport(NetSdkDll)]
        public static extern bool CLIENT_TalkSendData(int lTalkHandle, byte[] pSendBuf, uint dwBufSize);


        /// <summary>
        /// 按时间回放录像。
        /// </summary>
        /// <param name="lLoginID">CLIENT_LoginEx返回的登录句柄</param>
        /// <param name="nChannelID">通道号</param>
        /// <param name="tmStart">回放开始时间</param>
        /// <param name="tmEnd">回放结束时间</param>
        /// <param name="hWnd">回放窗口。为NULL表示只按回调方式传输回放数据</param>
        /// <param name="cbDownloadPos">开始下载位置回放录像回调地址</param>
        /// <param name="dwPosUser">用户数据</param>
        /// <param name="cbDownloadData">视频流数据来回调函数</param>
        /// <param name="dwDataUser">视频流数据回调的参数</param>
        /// <returns>按时间下载句柄。 0表示失败，可以调用CLIENT_GetLastError得到错误码</returns>
        [DllImport(NetSdkDll)]
        public static extern int CLIENT_PlayBackByTimeEx(
            int lLoginID,
            int nChannelID,
            ref NET_TIME tmStart,
            ref NET_TIME tmEnd,
            IntPtr hWnd,
            fDownLoadPosCallBack cbDownloadPos,
            IntPtr dwPosUser,
            fDownloadDataCallBack cbDownloadData,
            IntPtr dwDataUser);


        /// <summary>
        /// 停止回放录像文件。
        /// </summary>
        /// <param name="lPlayHandle">CLIENT_PlayBackByTimeEx的返回值</param>
        /// <returns></returns>
        [DllImport(NetSdkDll)]
        public static extern bool CLIENT_StopPlayBack(int lPlayHandle);


        /// <summary>
        /// 暂停回放。
        /// </summary>
        /// <param name="lPlayHandle">CLIENT_PlayBackByTimeEx的返回值</param>
        /// <param name="bPause">TRUE为暂停回放，FALSE则为恢复回放</param>
        /// <returns>表示成功，FALSE表示失败</returns>
        [DllImport(NetSdkDll)]
        public static extern bool CLIENT_PausePlayBack(int lPlayHandle, bool bPause);


        /// <summary>
        /// 设置回放帧进度（回放时间段内改变播放进度）。
        /// </summary>
        /// <param name="lPlayHandle">回放句柄。CLIENT_PlayBackByTimeEx返回的句柄。</param>
        /// <param name="bBackward">TRUE 表示向前(倒放), FALSE 表示向后</param>
        /// <returns></returns>
        [DllImport(NetSdkDll)]
        public static extern bool CLIENT_PlayBackControlDirection(int lPlayHandle, bool bBackward);


        /// <summary>
        /// 建立透明串口通道（例如扩展RS232串口，可以透明转发数据到前端设备控制解码器等）。
        /// </summary>
        /// <param name="lLoginID">登陆句柄</param>
        /// <param name="serialType">串口类型。1-232串口，2-485串口在DVR端是RS485串口1，3-485串口在DVR端是RS485串口2。当串口类型为485(2或3)时baudRate、dataBits、stopBits、parity是无效的，可以不设置，DVR端的参数是由<改变解码器属性接口>设定。</param>
        /// <param name="baudRate">波特率。可选择范围 50~115200</param>
        /// <param name="dataBits">数据位</param>
        /// <param name="stopBits">停止位</param>
        /// <param name="parity">奇偶校验</param>
        /// <param name="cbTransCom">串口数据回调函数。可以为NULL，表示只发送串口数据。</param>
        /// <param name="dwUser">用户数据</param>
        /// <returns>透明串口通道句柄。 0表示失败，可以调用CLIENT_GetLastError得到错误码。</returns>
        [DllImport(NetSdkDll)]
        public static extern int CLIENT_CreateTransComChannel(int lLoginID, int serialType, uint baudRate, uint dataBits, uint stopBits, uint parity, fTransComCallBack cbTransCom, IntPtr dwUser);


        /// <summary>
        /// 销毁透明串口通道。
        /// </summary>
        /// <param name="lTransComChannel">CLIENT_CreateTransComChannel创建通道的返回值</param>
        /// <returns>TRUE表示成功，FALSE表示失败</returns>
        [DllImport(NetSdkDll)]
        public static extern bool CLIENT_DestroyTransComChannel(int lTransComChannel);


        /// <summary>
        /// 发送透明串口数据。
        /// </summary>
        /// <param name="lTransComChannel">CLIENT_CreateTransComChannel创建通道的返回值</param>
        /// <param name="pBuffer">发送的数据</param>
        /// <param name="dwBufSize">发送的数据大小</param>
        /// <returns>TRUE表示成功，FALSE表示失败</returns>
        [DllImport(NetSdkDll)]
        public static extern bool CLIENT_SendTransComData(int lTransComChannel, IntPtr pBuffer, uint dwBufSize);


        /// <summary>
        /// 查询录像文件。
        /// </summary>
        /// <param name="lLoginID">CLIENT_LoginEx返回的登录句柄</param>
        /// <param name="nChannelId">通道号 0表示查询通道1的录像</param>
        /// <param name="nRecordFileType">录像类型。如果输入0xff表示所有类型</param>
        /// <param name="tmStart">查询的录像起始时间</param>
        /// <param name="tmEnd">查询的录像结束时间</param>
        /// <param name="pchCardid">卡号(针对ATM的查询)。由16位数字组成,不足16位前面补0</param>
        /// <param name="nriFileinfo">返回的录像结构</param>
        /// <param name="maxlen">你要查询的长度,必须是sizeof(NET_RECORDFILE_INFO)的倍数(APP分配的内存大小)</param>
        /// <param name="filecount">[out]实际返回的录像个数</param>
        /// <param name="waittime">等待超时时间</param>
        /// <param name="bTime">是否按时间查询</param>
        /// <returns></returns>
        [DllImport(NetSdkDll)]
        public static extern bool CLIENT_QueryRecordFile(int lLoginID, int nChannelId, int nRecordFileType, ref NET_TIME tmStart, ref NET_TIME tmEnd, string pchCardid, [Out, In] NET_RECORDFILE_INFO[] nriFileinfo, int maxlen, ref int filecount, int waittime, bool bTime);
        

        /// <summary>
        /// 查询录像存在的起始时间和结束时间。
        /// 注：没有内置小时查询，如果要精确的时间可以通过CLIENT_QueryRecordFile查询详细信息。
        /// </summary>
        /// <param name="lLoginID">CLIENT_LoginEx返回的登录句柄</param>
        /// <param name="nChannelId">通道</param>
        /// <param name="nRecordFileType">录像类型。如果输入0xff表示所有类型。</param>
        /// <param name="tmStart">查询的录像起始时间</param>
        /// <param name="tmEnd">查询的录像结束时间</param>
        /// <param name="pchCardid">卡号(针对ATM的查询)。由16位数字组成,不足16位前面补0</param>
        /// <param name="bResult">是否有录像文件。</param>
        /// <param name="waittime">等待超时时间</param>
        /// <returns></returns>
        [DllImport(NetSdkDll)]
        public static extern bool CLIENT_QueryRecordTime(int lLoginID, int nChannelId, int nRecordFileType, ref NET_TIME tmStart, ref NET_TIME tmEnd, string pchCardid, ref bool bResult, int waittime);


        /// <summary>
        /// 获取设备配置。
        /// </summary>
        /// <param name="lLoginID">登录句柄</param>
        /// <param name="dwCommand">获取的配置类型</param>
        /// <param name="lChannel">通道号</param>
        /// <param name="lpOutBuffer">用于存放获得的配置结果的缓冲地址，由用户分配</param>
        /// <param name="dwOutBufferSize">用于存放获得的配置结果的缓冲区大小</param>
        /// <param name="lpBytesReturned">实际返回的配置字节数</param>
        /// <param name="waittime">等待超时时间</param>
        /// <returns>TRUE表示成功，FALSE表示失败</returns>
        [DllImport(NetSdkDll)]
        public static extern bool CLIENT_GetDevConfig(int lLoginID, uint dwCommand, int lChannel, IntPtr lpOutBuffer, uint dwOutBufferSize, ref uint lpBytesReturned, int waittime);


        /// <summary>
        /// 获取设备配置信息（Json格式）。
        /// </summary>
        /// <param name="lLoginID">CLIENT_LoginEx返回的登录句柄</param>
        /// <param name="szCommand">配置类型</param>
        /// <param name="nChannelID">通道号 如果该配置是针对设备不是通道则为－1</param>
        /// <param name="szOutBuffer">输出信息</param>
        /// <param name="dwOutBufferSize">输出信息的长度，大小最好为32*1024</param>
        /// <param name="error">错误代码</param>
        /// <param name="waittime">超时时间</param>
        /// <returns></returns>
        [DllImport(NetSdkDll)]
        public static extern bool CLIENT_GetNewDevConfig(int lLoginID, string szCommand, int nChannelID, IntPtr szOutBuffer, uint dwOutBufferSize, ref int error, int waittime);


        /// <summary>
        /// 设置设备配置。
        /// </summary>
        /// <param name="lLoginID">登录句柄</param>
        /// <param name="dwCommand">配置类型（详见头文件）</param>
        /// <param name="lChannel">通道号</param>
        /// <param name="lpInBuffer">用于存放待配置的信息的缓冲地址，由用户申请并填充</param>
        /// <param name="dwInBufferSize">lpInBuffer缓冲区大小</param>
        /// <param name="waittime">等待超时时间</param>
        /// <returns>TRUE表示成功，FALSE表示失败</returns>
        [DllImport(NetSdkDll)]
        public static extern bool CLIENT_SetDevConfig(int lLoginID, uint dwCommand, int lChannel, IntPtr lpInBuffer, uint dwInBufferSize, int waittime);


        /// <summary>
        /// 设置设备配置信息（Json格式）。
        /// </summary>
        /// <param name="lLoginID">CLIENT_LoginEx返回的登录句柄</param>
        /// <param name="szCommand">配置类型</param>
        /// <param name="nChannelID">通道号如果该配置是针对设备不是通道则为－1</param>
        /// <param name="szInBuffer">Json格式的字符串</param>
        /// <param name="dwInBufferSize">szInBuffer的长度</param>
        /// <param name="error">错误代码</param>
        /// <param name="restart">是否需要重启</param>
        /// <param name="waittime">超时时间</param>
        /// <returns></returns>
        [DllImport(NetSdkDll)]
        public static extern bool CLIENT_SetNewDevConfig(int lLoginID, string szCommand, int nChannelID, string szInBuffer, uint dwInBufferSize, ref int error, ref int restart, int waittime);


        /// <summary>
        /// 查询设备状态。
        /// </summary>
        /// <param name="lLoginID">登录句柄</param>
        /// <param name="nType">状态类型 QueryDevStateType</param>
        /// <param name="pBuf">返回数据存储器</param>
        /// <param name="nBufLen">pBuf长度</param>
        /// <param name="pRetLen">pBuf实际大小</param>
        /// <param name="waittime">等待时间</param>
        /// <returns></returns>
        [DllImport(NetSdkDll)]
        private static extern bool CLIENT_QueryDevState(int lLoginID, int nType, IntPtr pBuf, int nBufLen, ref int pRetLen, int waittime);


        /// <summary>
        /// 在线巡检。
        /// </summary>
        /// <param name="lLoginID">CLIENT_LoginEx返回的登录句柄</param>
        /// <param name="pDeviceTime">设备时间</param>
        /// <param name="waittime">超时时间[-1：代表一直等待，[0-N]：代表等待超时的时间,单位毫秒]</param>
        /// <returns></returns>
        [DllImport(NetSdkDll)]
        public static extern bool CLIENT_QueryDeviceTime(int lLoginID, ref NET_TIME pDeviceTime, int waittime);


        /// <summary>
        /// 设置报警回调函数。
        /// </summary>
        /// <param name="cbMessage">回调函数</param>
        /// <param name="dwUser">用户数据</param>
        [DllImport(NetSdkDll)]
        public static extern void CLIENT_SetDVRMessCallBack(fMessCallBack cbMessage, IntPtr dwUser);


        /// <summary>
        /// 启动侦听,用于侦听设备主动上传的报警信息。
        /// </summary>
        /// <param name="lLoginID">CLIENT_LoginEx返回的登录句柄</param>
        /// <returns></returns>
        [DllImport(NetSdkDll)]
        public static extern bool CLIENT_StartListenEx(int lLoginID);


        /// <summary>
        /// 停止侦听。
        /// </summary>
        /// <param name="lLoginID">CLIENT_LoginEx返回的登录句柄</param>
        /// <returns></returns>
        [DllImport(NetSdkDll)]
        public static extern int CLIENT_StopListen(int lLoginID);


        /// <summary>
        /// 获取设备能力集。
        /// </summary>
        /// <param name="lLoginID">登录句柄</param>
        /// <param name="nType">获取能力集类型</param>
        /// <param name="pInBuf">输入缓存</param>
        /// <param name="pOutBuf">输出缓存</param>
        /// <param name="nWaitTime">超时时间</param>
        /// <returns>true成功，false失败</returns>
        [DllImport(NetSdkDll)]
        public static extern bool CLIENT_GetDevCaps(int lLoginID, GetDevCapsType nType, IntPtr pInBuf, IntPtr pOutBuf, int nWaitTime);


        /// <summary>
        /// 查询系统信息。
        /// </summary>
        /// <param name="lLoginID">CLIENT_LoginEx返回的登录句柄</param>
        /// <param name="nSystemType">系统信息类型</param>
        /// <param name="pSysInfoBuffer">用于接收系统信息的缓冲</param>
        /// <param name="maxlen">输入缓冲区的长度</param>
        /// <param name="nSysInfolen">输出信息的长度，不同的nSystemType，返回的数据长度不一致</param>
        /// <param name="waittime">等待超时时间</param>
        /// <returns></returns>
        [DllImport(NetSdkDll)]
        public static extern bool CLIENT_QuerySystemInfo(int lLoginID, int nSystemType, IntPtr pSysInfoBuffer, int maxlen, ref int nSysInfolen, int waittime);


        /// <summary>
        /// 查询系统参数信息。
        /// </summary>
        /// <param name="lLoginID">CLIENT_LoginEx返回的登录句柄</param>
        /// <param name="nQueryType">系统参数信息类型</param>
        /// <param name="pInBuf">用于输入的指针</param>
        /// <param name="pOutBuf">用于接收系统信息的缓冲</param>
        /// <param name="pReserved">保留字段，默认为空</param>
        /// <param name="waittime">等待超时时间</param>
        /// <returns>true成功，false失败</returns>
        [DllImport(NetSdkDll)]
        public static extern bool CLIENT_QueryDevInfo(int lLoginID, NET_QUERY_TYPE nQueryType, IntPtr pInBuf, IntPtr pOutBuf, IntPtr pReserved, int waittime);


        /// <summary>
        /// 云台控制命令（扩展）。
        /// </summary>
        /// <param name="lLoginID">登录句柄</param>
        /// <param name="nChannelId">通道号</param>
        /// <param name="dwPTZCommand">云台控制命令，见PTZ命令列表</param>
        /// <param name="lParam1">水平或上下速度[1-8]</param>
        /// <param name="lParam2">垂直或左右速度[1-8]，注：转速时该参数高16位有意义,高16位为0，表示此时低16位生效</param>
        /// <param name="lParam3">显示镜头信息用[1==摄像头编号]</param>
        /// <param name="dwStop">停止标志[0:开始  1：停止]</param>
        /// <returns>TRUE表示成功，FALSE表示失败</returns>
        [DllImport(NetSdkDll)]
        public static extern bool CLIENT_DHPTZControl(int lLoginID, int nChannelId, uint dwPTZCommand, int lParam1, int lParam2, int lParam3, bool dwStop);


        /// <summary>
        /// PTZ控制接口（恒速、恒角速度显示）。
        /// </summary>
        /// <param name="lLoginID">登录句柄</param>
        /// <param name="nChannelId">通道号</param>
        /// <param name="dwPTZCommand">云台控制命令，见PTZ命令列表</param>
        /// <param name="lParam1">水平或上下转速值(转速/秒)，取值范围[0-2000]</param>
        /// <param name="lParam2">垂直或左右转速值(转速/秒)，取值范围[0-2000]</param>
        /// <param name="lParam3">显示镜头信息用[1==摄像头编号]</param>
        /// <param name="dwStop">停止标志[0:开始  1：停止]</param>
        /// <returns>TRUE表示成功，FALSE表示失败</returns>
        [DllImport(NetSdkDll)]
        public static extern bool CLIENT_DHPTZControlEx(int lLoginID, int nChannelId, uint dwPTZCommand, int lParam1, int lParam2, int lParam3, bool dwStop);


        #endregion


        #region Config SDK APIs


        /// <summary>
        /// 将一个json的字符串,结合下面这个字符串,数据结构化转成module的CFG_XXX结构体.
        /// </summary>
        /// <param name="szCommand">命令类型</param>
        /// <param name="szInBuffer">要被解析的JSON数据</param>
        /// <param name="lpOutBuffer">结构体buffer</param>
        /// <param name="dwOutBufferSize">字节单位的结构体buffer的长度</param>
        /// <param name="pReserved">保留参数</param>
        /// <returns>true成功, false失败</returns>
        [DllImport(ConfigSdkDll)]
        public static extern bool CLIENT_ParseData(string szCommand, IntPtr szInBuffer, IntPtr lpOutBuffer, uint dwOutBufferSize, ref int pReserved);
        

        /// <summary>
        /// 将module的CFG_XXX结构体转成一个json的字符串.数据结构化转成Json字符串。
        /// </summary>
        /// <param name="szCommand">命令类型</param>
        /// <param name="szInBuffer">结构体buffer指针</param>
        /// <param name="dwInBufferSize">结构体buffer的字节数</param>
        /// <param name="szOutBuffer">打包后的buffer</param>
        /// <param name="dwOutBufferSize">字节单位的buffer长度</param>
        /// <returns>true成功, false失败</returns>
        [DllImport(ConfigSdkDll)]
        public static extern bool CLIENT_PacketData(string szCommand, IntPtr szInBuffer, uint dwInBufferSize, IntPtr szOutBuffer, uint dwOutBufferSize);


        #endregion



        #region DH configuration APIs

        /// <summary>
        /// Reads the device-wide system attributes. Channel 0 is passed because this command is per
        /// device, not per channel.
        /// </summary>
        public static bool GetDevConfig(int lLoginID, ref DHDEV_SYSTEM_ATTR_CFG systemAttrConfig)
        {
            return DHGetDevConfig(
                lLoginID, 
                0,
                CONFIG_COMMAND.DH_DEV_DEVICECFG,
                ref systemAttrConfig);
        }

        /// <summary>
        /// Reads the extended network settings. Channel is fixed at 0 for the same reason as the
        /// system attributes.
        /// </summary>
        public static bool GetDevConfig(int lLoginID, ref DHDEV_NET_CFG_EX networkConfig)
        {
            return DHGetDevConfig(
                lLoginID,
                0, 
                CONFIG_COMMAND.DH_DEV_NETCFG_EX,
                ref networkConfig);
        }

        /// <summary>
        /// Reads the legacy encoder settings of one channel. The channel is passed through
        /// unchanged, so its numbering follows the SDK's own convention.
        /// </summary>
        public static bool GetDevConfig(int lLoginID, int channel, ref DHDEV_CHANNEL_CFG channelConfig)
        {
            return DHGetDevConfig(
                lLoginID,
                channel,
                CONFIG_COMMAND.DH_DEV_CHANNELCFG,
                ref channelConfig);
        }

        /// <summary>
        /// Reads the legacy settings of one alarm input. Here channel is the alarm input index, not
        /// a video channel.
        /// </summary>
        public static bool GetDevConfig(int lLoginID, int channel, ref DH_ALARMIN_CFG_EX inputPinCfg)
        {
            return DHGetDevConfig(
                lLoginID, 
                channel, 
                CONFIG_COMMAND.DH_DEV_LOCALALARM_CFG,
                ref inputPinCfg);
        }

        /// <summary>
        /// Reads the legacy motion-detection settings of one channel.
        /// </summary>
        public static bool GetDevConfig(int lLoginID, int channel, ref DH_MOTION_DETECT_CFG motionConfig)
        {
            return DHGetDevConfig(
                lLoginID,
                channel,
                CONFIG_COMMAND.DH_DEV_MOTIONALARM_CFG,
                ref motionConfig);
        }


        /// <summary>
        /// Generic bridge from the typed overloads to the object-based worker. obj is overwritten
        /// only on success, so on failure the caller's value is left as it was.
        /// </summary>
        private static bool DHGetDevConfig<T>(int lLoginID, int channel, CONFIG_COMMAND command, ref T obj)
        {
            // Placeholder only. The worker replaces it with a boxed T on success, and the cast
            // below runs only in that case.
            object o = new object();
            // 3000 ms is the device response timeout used for every legacy config read.
            bool result = PGetDevConfig(lLoginID, channel, command, ref o, typeof (T), 3000);
            if (result)
                obj = (T)o;
            return result;
        }



        /// <summary>
        /// Allocates a buffer of exactly Marshal.SizeOf(typeName) bytes and lets the SDK fill it.
        /// The buffer is never pre-initialised, so any dwSize field in the struct is not set before
        /// the call.
        /// </summary>
        private static bool PGetDevConfig(int lLoginID, int lChannel, CONFIG_COMMAND dwCommand, ref object obj, Type typeName, int waittime)
        {
            bool result = false;
            IntPtr buffer = IntPtr.Zero;
            try
            {
                uint byteReturned = 0;
                // The size reported to the SDK must equal the native struct size. A layout
                // mismatch in the managed struct makes the device reply overflow or underfill the
                // buffer.
                buffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeName));
                if (buffer != IntPtr.Zero)
                {
                    result = CLIENT_GetDevConfig(
                        lLoginID,
                        (uint)dwCommand,
                        lChannel,
                        buffer,
                        (uint) Marshal.SizeOf(typeName),
                        ref byteReturned,
                        waittime);
                    // Unmarshal only on success. On failure the buffer holds undefined bytes.
                    if (result)
                        obj = Marshal.PtrToStructure(buffer, typeName);
                    else
                        TraceLastError("CLIENT_GetDevConfig failed.");
                }
            }
            catch (Exception)
            {
                // Marshalling exceptions such as a bad layout are reported as a plain false with
                // no trace.
                result = false;
            }
            finally
            {
                // FreeHGlobal accepts IntPtr.Zero, so this is harmless when the allocation threw
                // before the assignment.
                Marshal.FreeHGlobal(buffer);
            }
            return result;
        }


        #endregion



        #region DH configration APIs


        /// <summary>
        /// Reads the JSON-based encoder config ("Encode") of one channel and parses it into
        /// CFG_ENCODE_INFO.
        /// </summary>
        public static bool GetNewDevConfig(int lLoginID, int channel, ref CFG_ENCODE_INFO channelConfig)
        {
            return DHGetNewDevConfig(
                lLoginID,
                channel,
                CFG_CMD_ENCODE, 
                ref channelConfig);
        }


        /// <summary>
        /// Reads the JSON-based motion-detection config ("MotionDetect").
        /// </summary>
        public static bool GetNewDevConfig(int lLoginID, int channel, ref CFG_MOTION_INFO motionConfig)
        {
            return DHGetNewDevConfig(
                lLoginID,
                channel,
                CFG_CMD_MOTIONDETECT,
                ref motionConfig);
        }


        /// <summary>
        /// Reads the JSON-based tampering config. It maps to the "BlindDetect" command.
        /// </summary>
        public static bool GetNewDevConfig(int lLoginID, int channel, ref CFG_SHELTER_INFO tamperingConfig)
        {
            return DHGetNewDevConfig(
                lLoginID,
                channel, 
                CFG_CMD_VIDEOBLIND,
                ref tamperingConfig);
        }


        /// <summary>
        /// Reads the JSON-based alarm-input config ("Alarm").
        /// </summary>
        public static bool GetNewDevConfig(int lLoginID, int channel, ref CFG_ALARMIN_INFO inputPinConfig)
        {
            return DHGetNewDevConfig(
                lLoginID,
                channel, 
                CFG_CMD_ALARMINPUT,
                ref inputPinConfig);
        }


        /// <summary>
        /// Reads the JSON-based video color config ("VideoColor").
        /// </summary>
        public static bool GetNewDevConfig(int lLoginID, int channel, ref AV_CFG_ChannelVideoColor videoColor)
        {
            // Sets nStructSize and allocates the 24 nested entries before the call. The parser
            // needs these size fields, and StructureToPtr would fail on a null ByValArray.
            videoColor.Init();
            return DHGetNewDevConfig(lLoginID, channel, CFG_CMD_VIDEOCOLOR, ref videoColor);
        }


        /// <summary>
        /// Unlike the legacy path, the caller's value is boxed in as the starting content. Fields
        /// set by Init (sizes, arrays) therefore reach the native parser.
        /// </summary>
        private static bool DHGetNewDevConfig<T>(int lLoginID, int channel, string sCommand, ref T obj)
        {
            object o = obj;
            bool result = PGetNewDevConfig(lLoginID, channel, sCommand, ref o, typeof (T), 3000);
            if (result)
                obj = (T)o;
            return result;
        }


        /// <summary>
        /// Two-step read: fetch the JSON text from the device into a 32 KB buffer, then let
        /// CLIENT_ParseData fill the struct from it.
        /// </summary>
        private static bool PGetNewDevConfig(int lLoginID, int lChannel, string sCommand, ref object obj, Type typeName, int waittime)
        {
            bool result = false;
            IntPtr outBuffer = IntPtr.Zero;
            IntPtr inBuffer = IntPtr.Zero;
            try
            {
                // Allocated before the struct buffer. If the second allocation throws, the finally
                // block still frees this one.
                outBuffer = Marshal.AllocHGlobal(JsonStringMaxLength);

                int objSize = Marshal.SizeOf(typeName);
                inBuffer = Marshal.AllocHGlobal(objSize);
                int error = 0;
                // The device may return any JSON up to JsonStringMaxLength. error receives the
                // SDK's own code but is not inspected here.
                result = CLIENT_GetNewDevConfig(lLoginID, sCommand, lChannel, outBuffer, JsonStringMaxLength, ref error, waittime);
                if (result && inBuffer != IntPtr.Zero)
                {
                    // Copies the initialised struct into native memory first, so the parser sees
                    // the size fields and fills the remaining fields over them. false is passed
                    // because the memory is freshly allocated and holds nothing to destroy.
                    Marshal.StructureToPtr(obj, inBuffer, false);

                    int reserved = 0;
                    // objSize tells the parser how much it may write. It must match the native
                    // CFG_* struct or fields past the managed layout are lost.
                    result = CLIENT_ParseData(sCommand, outBuffer, inBuffer, (uint)objSize, ref reserved);
                    if (result)
                    {
                        obj = Marshal.PtrToStructure(inBuffer, typeName);
                    }
                    else
                    {
                        TraceLastError("CLIENT_ParseData failed.");
                    }
                }
                else
                {
                    // Also reached when inBuffer is zero after a successful read. In that case the
                    // logged error may not describe the real cause.
                    TraceLastError("CLIENT_GetNewDevConfig failed.");
                }
            }
            catch (Exception)
            {
                // Any marshalling exception becomes a plain false and obj is left untouched.
                result = false;
            }
            finally
            {
                Marshal.FreeHGlobal(outBuffer);
                Marshal.FreeHGlobal(inBuffer);
            }
            return result;
        }


        #endregion


        #region DH configuration APIs


        /// <summary>
        /// Writes the extended network settings for the whole device. Channel 0 matches the read
        /// overload.
        /// </summary>
        public static bool SetDevConfig(int lLoginID, DHDEV_NET_CFG_EX networkConfig)
        {
            return DHSetDevConfig(lLoginID, 0, CONFIG_COMMAND.DH_DEV_NETCFG_EX, networkConfig);
        }
        

        /// <summary>
        /// Writes the legacy encoder settings of one channel.
        /// </summary>
        public static bool SetDevConfig(int lLoginID, int channel, DHDEV_CHANNEL_CFG channelCfg)
        {
            return DHSetDevConfig(lLoginID, channel, CONFIG_COMMAND.DH_DEV_CHANNELCFG, channelCfg);
        }


        /// <summary>
        /// Writes the legacy settings of one alarm input.
        /// </summary>
        public static bool SetDevConfig(int lLoginID, int channel, DH_ALARMIN_CFG_EX inputPinCfg)
        {
            return DHSetDevConfig(lLoginID, channel, CONFIG_COMMAND.DH_DEV_LOCALALARM_CFG, inputPinCfg);
        }


        /// <summary>
        /// Writes the legacy motion-detection settings of one channel.
        /// </summary>
        public static bool SetDevConfig(int lLoginID, int channel, DH_MOTION_DETECT_CFG motionDetectionConfig)
        {
            return DHSetDevConfig(
                lLoginID, 
                channel,
                CONFIG_COMMAND.DH_DEV_MOTIONALARM_CFG,
                motionDetectionConfig);
        }


        /// <summary>
        /// Public so callers can send any legacy command whose struct matches the native layout.
        /// The struct is passed by value, so the caller's copy is never changed.
        /// </summary>
        public static bool DHSetDevConfig<T>(int lLoginID, int channel, CONFIG_COMMAND command, T obj)
        {
            return PSetDevConfig(lLoginID, channel, command, obj, typeof (T));
        }


        /// <summary>
        /// Marshals obj into a buffer of its native size and sends it with a 3000 ms timeout.
        /// </summary>
        private static bool PSetDevConfig(int lLoginID, int lChannel, CONFIG_COMMAND dwCommand, object obj, Type typeName)
        {
            bool result = false;
            IntPtr buffer = IntPtr.Zero;
            try
            {
                buffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeName));
                if (buffer != IntPtr.Zero)
                {
                    Marshal.StructureToPtr(obj, buffer, false);
                    result = CLIENT_SetDevConfig(
                        lLoginID, 
                        (uint)dwCommand,
                        lChannel,
                        buffer,
                        (uint)Marshal.SizeOf(typeName),
                        3000);
                    // Only the SDK's last error is logged. The device's per-field result is not
                    // read back.
                    if (!result)
                        TraceLastError("CLIENT_SetDevConfig failed.");
                }
            }
            catch (Exception)
            {
                result = false;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
            return result;
        }

        #endregion



        #region DH configuration APIs


        /// <summary>
        /// Writes the JSON-based encoder config of one channel ("Encode").
        /// </summary>
        public static bool SetNewDevConfig(int lLoginID, int channel, CFG_ENCODE_INFO channelCfg)
        {
            return DHSetNewDevConfig(lLoginID, channel, CFG_CMD_ENCODE, channelCfg);
        }

        
        /// <summary>
        /// Writes the JSON-based motion-detection config ("MotionDetect").
        /// </summary>
        public static bool SetNewDevConfig(int lLoginID, int channel, CFG_MOTION_INFO motionDectionConfig)
        {
            return DHSetNewDevConfig(
                lLoginID, 
                channel, 
                CFG_CMD_MOTIONDETECT,
                motionDectionConfig);
        }


        /// <summary>
        /// Writes the JSON-based tampering config ("BlindDetect").
        /// </summary>
        public static bool SetNewDevConfig(int lLoginID, int channel, CFG_SHELTER_INFO tamperingConfig)
        {
            return DHSetNewDevConfig(lLoginID, channel, CFG_CMD_VIDEOBLIND, tamperingConfig);
        }


        /// <summary>
        /// Writes the JSON-based alarm-input config ("Alarm").
        /// </summary>
        public static bool SetNewDevConfig(int lLoginID, int channel, CFG_ALARMIN_INFO inputPinConfig)
        {
            return DHSetNewDevConfig(lLoginID, channel, CFG_CMD_ALARMINPUT, inputPinConfig);
        }


        /// <summary>
        /// Writes the JSON-based video color config. Unlike the read overload it does not call
        /// Init, so the caller must pass a struct with its sizes and arrays already set.
        /// </summary>
        public static bool SetNewDevConfig(int lLoginID, int channel, AV_CFG_ChannelVideoColor videoColor)
        {
            return DHSetNewDevConfig(lLoginID, channel, CFG_CMD_VIDEOCOLOR, videoColor);
        }


        /// <summary>
        /// Public entry point for any JSON config command with a matching CFG_* struct.
        /// </summary>
        public static bool DHSetNewDevConfig<T>(int lLoginID, int channel, string sCommand, T obj)
        {
            return PSetNewDevConfig(lLoginID, channel, sCommand, obj, typeof (T));
        }


        /// <summary>
        /// Packs the struct to JSON first, then sends the JSON text. If packing fails the device is
        /// never contacted and no error is traced here.
        /// </summary>
        private static bool PSetNewDevConfig(int lLoginID, int lChannel, string sCommand, object obj, Type typeName)
        {
            bool result = false;
            string outBuffer;
            if (PacketData(sCommand, obj, typeName, out outBuffer))
            {
                int error = 0;
                int restart = 0;
                // The length is counted in bytes of the ANSI code page, the same encoding the
                // string is marshalled with. restart reports whether the
                // device wants a reboot, but it is discarded.
                result = CLIENT_SetNewDevConfig(lLoginID, sCommand, lChannel, outBuffer, (uint)Encoding.Default.GetByteCount(outBuffer), ref error, ref restart, 3000);
                if (!result)
                    TraceLastError("SetNewDevConfig failed.");
            }
            return result;
        }
        

        /// <summary>
        /// Converts a CFG_* struct into the JSON text the device expects. It returns false with a
        /// null string if marshalling throws, and false if no string could be read back.
        /// </summary>
        public static bool PacketData(string sCommand, object obj, Type typeName, out string outBuffer)
        {
            bool result;
            IntPtr inBuffer = IntPtr.Zero;
            IntPtr buffer = IntPtr.Zero;
            try
            {
                inBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeName));
                buffer = Marshal.AllocHGlobal(JsonStringMaxLength);
                // Called after both allocations, so no exception can leave one buffer unreleased.
                // The finally block frees both either way.
                Marshal.StructureToPtr(obj, inBuffer, false);
                result = CLIENT_PacketData(sCommand, inBuffer, (uint) Marshal.SizeOf(typeName), buffer, JsonStringMaxLength);
                // The result of CLIENT_PacketData is overwritten only if the read string is null.
                // On a failed pack this may return whatever bytes the uninitialised buffer held.
                outBuffer = Marshal.PtrToStringAnsi(buffer);
                if (outBuffer == null)
                {
                    result = false;
                }
            }
            catch (Exception)
            {
                outBuffer = null;
                result = false;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
                Marshal.FreeHGlobal(inBuffer);
            }

            return result;
        }

        #endregion



        #region DH device APIs

        /// <summary>
        /// Reads the alarm, motion and video-loss bitmaps of all channels (state type 1).
        /// </summary>
        public static bool QueryDevState(int lLoginID, ref NET_CLIENT_STATE_EX clientState)
        {
            return DHQueryDevState(
                lLoginID,
                (int)QueryDevStateType.DH_DEVSTATE_COMM_ALARM,
                ref clientState);
        }


        /// <summary>
        /// Reads the list of talk audio formats the device supports (state type 9).
        /// </summary>
        public static bool QueryDevState(int lLoginID, ref DHDEV_TALKFORMAT_LIST talkFormat)
        {
            return DHQueryDevState(
                lLoginID, 
                (int)QueryDevStateType.DH_DEVSTATE_TALK_ECTYPE,
                ref talkFormat);
        }


        /// <summary>
        /// Reads the device version strings (state type 15).
        /// </summary>
        public static bool QueryDevState(int lLoginID, ref DHDEV_VERSION_INFO versionInfo)
        {
            return DHQueryDevState(
                lLoginID,
                (int)QueryDevStateType.DH_DEVSTATE_SOFTWARE,
                ref versionInfo);
        }


        /// <summary>
        /// Same pattern as DHGetDevConfig. obj changes only on success.
        /// </summary>
        private static bool DHQueryDevState<T>(int lLoginID, int type, ref T obj)
        {
            object o = new object();
            bool result = PQueryDevState(lLoginID, type, ref o, typeof (T));
            if (result)
                obj = (T)o;
            return result;
        }


        /// <summary>
        /// Unlike the config helpers, a failed query is not traced.
        /// </summary>
        private static bool PQueryDevState(int lLoginID, int type, ref object obj, Type typeName)
        {
            bool result = false;
            IntPtr buffer = IntPtr.Zero;
            try
            {
                int returnLen = 0;
                buffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeName));
                if (buffer != IntPtr.Zero)
                {
                    // The buffer length is the managed struct size. The returned length is
                    // ignored, so a shorter reply still unmarshals the whole struct.
                    result = CLIENT_QueryDevState(lLoginID, type, buffer, Marshal.SizeOf(typeName), ref returnLen, 3000);
                    if (result)
                        obj = Marshal.PtrToStructure(buffer, typeName);
                }
            }
            catch (Exception)
            {
                result = false;
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }

            return result;
        }

        #endregion



        #region DH system capability APIs


        /// <summary>
        /// Media configuration.
        /// </summary>
        /// <param name="lLoginID"></param>
        /// <param name="inEncCfgCaps"></param>
        /// <param name="outEncCfgCaps"></param>
        /// <returns></returns>
        public static bool GetDevCaps(int lLoginID, NET_IN_ENCODE_CFG_CAPS inEncCfgCaps, ref NET_OUT_ENCODE_CFG_CAPS outEncCfgCaps)
        {
            // Init on a by-value copy is enough here, because the copy is what gets marshalled. It
            // sets dwSize, which the SDK reads to recognise the struct.
            inEncCfgCaps.Init();
            // Allocates all nested arrays so StructureToPtr can serialise the out struct, and sets
            // every nested dwSize the SDK expects before it writes.
            outEncCfgCaps.Init();
            return DHGetDevCaps(
                lLoginID,
                GetDevCapsType.NET_ENCODE_CFG_CAPS,
                inEncCfgCaps,
                ref outEncCfgCaps);
        }



        /// <summary>
        /// Both structs are marshalled in. The out struct is copied back only on success.
        /// </summary>
        private static bool DHGetDevCaps<T, U>(int lLoginID, GetDevCapsType type, T inObj, ref U outObj)
        {
            object o = outObj;
            bool result = PGetDevCaps(lLoginID, type, inObj, typeof(T), ref o, typeof(U));
            if (result)
                outObj = (U)o;
            return result;
        }


        /// <summary>
        /// Input and output buffers are sized from their own types. Both are fully written before
        /// the call so the SDK can read their size fields.
        /// </summary>
        private static bool PGetDevCaps(int lLoginID, GetDevCapsType type, object inObj, Type inTypeName, ref object outObj, Type outTypeName)
        {
            bool result = false;
            IntPtr inBuffer = IntPtr.Zero;
            IntPtr outBuffer = IntPtr.Zero;
            try
            {
                inBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(inTypeName));
                outBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(outTypeName));
                // false means no cleanup of old content. The buffers are fresh, so this is correct
                // even though the struct holds an LPStr field.
                Marshal.StructureToPtr(inObj, inBuffer, false);
                Marshal.StructureToPtr(outObj, outBuffer, false);
                // This check follows StructureToPtr, so it never guards the writes. AllocHGlobal
                // throws on failure instead of returning zero.
                if (inBuffer != IntPtr.Zero && outBuffer != IntPtr.Zero)
                {
                    result = CLIENT_GetDevCaps(lLoginID, type, inBuffer, outBuffer, 3000);
                    if (result)
                        outObj = Marshal.PtrToStructure(outBuffer, outTypeName);
                }
            }
            catch (Exception)
            {
                // A failed capability query is reported only as false. Nothing is traced on either
                // path.
                result = false;
            }
            finally
            {
                Marshal.FreeHGlobal(inBuffer);
                Marshal.FreeHGlobal(outBuffer);
            }

            return result;
        }

        #endregion


        /// <summary>
        /// Reads the device's serial/comm port list. The input struct needs only its dwSize, which
        /// DHQueryDevInfo sets.
        /// </summary>
        public static bool QueryDevInfo(int lLoginID, ref NET_OUT_GET_COMM_PORT_INFO commPortInfo)
        {
            return DHQueryDevInfo(
                lLoginID,
                default(NET_IN_GET_COMM_PORT_INFO),
                ref commPortInfo);
        }


        /// <summary>
        /// The constraint ensures Init exists on both structs. Init sets the dwSize fields the SDK
        /// checks before accepting the buffers.
        /// </summary>
        private static bool DHQueryDevInfo<T, TU>(int lLoginID, T inStruct, ref TU outStruct)
            where T : IInitializable
            where TU : IInitializable
        {
            // The parameter is a by-value copy, so this initialises the copy that gets marshalled.
            inStruct.Init();
            outStruct.Init();
            object o = outStruct;
            bool result = PQueryDevInfo(lLoginID, inStruct, typeof(T), ref o, typeof(TU));
            if (result)
                outStruct = (TU)o;
            return result;
        }



        /// <summary>
        /// The query type is fixed to NET_QUERY_GET_COMM_PORT_INFO whatever inType and outType are.
        /// Only the comm-port struct pair fits this helper.
        /// </summary>
        private static bool PQueryDevInfo(int lLoginID, object inObj, Type inType, ref object outObj, Type outType)
        {
            bool result = false;
            IntPtr inBuffer = IntPtr.Zero;
            IntPtr outBuffer = IntPtr.Zero;
            try
            {
                inBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(inType));
                outBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(outType));
                Marshal.StructureToPtr(inObj, inBuffer, false);
                // Before Init was called, stCommPortInfos in the out struct is null, and a null
                // ByValArray is marshalled as zeros.
                Marshal.StructureToPtr(outObj, outBuffer, false);
                if (inBuffer != IntPtr.Zero && outBuffer != IntPtr.Zero)
                {
                    result = CLIENT_QueryDevInfo(lLoginID, NET_QUERY_TYPE.NET_QUERY_GET_COMM_PORT_INFO, inBuffer, outBuffer, IntPtr.Zero, 3000);
                    if (result)
                    {
                        outObj = Marshal.PtrToStructure(outBuffer, outType);
                    }
                    else
                    {
                        // Bit 31 only says whether the code came from the device or the local SDK.
                        // It is masked off so the bare code can be compared.
                        uint error = (uint)CLIENT_GetLastError() & 0x7fffffff;
                        // 0x17f: get data failed
                        if (error != 0x17f)
                        {
                            // 0x17f is expected from devices with no comm-port data, so only other
                            // codes are logged.
                            TraceLastError("QueryDevInfo failed");
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Exceptions are swallowed above, so result stays false and the buffers are still
                // freed here.
                Marshal.FreeHGlobal(inBuffer);
                Marshal.FreeHGlobal(outBuffer);
            }

            return result;
        }


        /// <summary>
        /// Sets an alarm output's state. The struct carries the output number and action, and the
        /// call waits up to 2000 ms.
        /// </summary>
        public static bool ControlDevice(int lLoginID, ALARMCTRL_PARAM alarm)
        {
            // This overload does not call alarm.Init(), so dwSize is whatever the caller set.
            return SendNativeStruct("Output pin state.", alarm,
                p => CLIENT_ControlDevice(lLoginID, CtrlType.DH_TRIGGER_ALARM_OUT, p, 2000));
        }


        /// <summary>
        /// Marshals any blittable struct into a temporary buffer, hands the pointer to setFunc and
        /// frees it afterwards. The pointer must not be kept past setFunc.
        /// </summary>
        private static bool SendNativeStruct<T>(string description, T obj, Func<IntPtr, bool> setFunc)
        {
            bool result = false;
            IntPtr buffer = IntPtr.Zero;
            try
            {
                buffer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(T)));
               
                if (buffer != IntPtr.Zero)
                {
                    // fDeleteOld true makes DestroyStructure run on uninitialised memory. For
                    // all-value structs like ALARMCTRL_PARAM there is nothing to destroy.
                    Marshal.StructureToPtr(obj, buffer, true);
                    result = setFunc.Invoke(buffer);

                    if (!result)
                        TraceLastError(description);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }

            return result;
        }



        /// <summary>
        /// Logs message, the SDK error code without the bit-31 origin flag, and a readable name for
        /// it. It must be called right after the failing SDK call, before any other SDK call on
        /// this thread resets the error.
        /// </summary>
        public static void TraceLastError(string message)
        {
            // Example: a raw value of 0x8000017f, which is 0x17f with the origin bit set, is
            // logged as error 383 with the name "get data failed".
            uint error = (uint)CLIENT_GetLastError() & 0x7fffffff;
            string errorString = string.Format(
                "{0} Error {1}: {2}.",
                message,
                error,
                GetLastErrorName(error));
            // Guid.Empty is passed because this static layer knows no unit identity.
            DebugTrace.Error("Dahua Driver", Guid.Empty, errorString);
        }


        /// <summary>
        /// Maps the masked SDK error code to a readable name. Codes with no entry give "Unknown
        /// Error".
        /// </summary>
        private static string GetLastErrorName(uint errorCode)
        {
            switch (errorCode)
            {
                case 0x00000000: return "Success";
                case 0x00000001: return "Windows system error";
                case 0x00000002: return "network error,Probably because the network timeout";
                case 0x00000003: return "Device protocol does not match";
                case 0x00000004: return "Handle is invalid";
                case 0x00000005: return "Failed to open channel";
                case 0x00000006: return "Failed to close channel";
                case 0x00000007: return "The user parameter is illegal";
                case 0x00000008: return "SDK Initialization error";
                case 0x00000009: return "SDK clearing error";
                case 0x0000000a: return "apply for render resource error";
                case 0x0000000b: return "The error of Open the decoding library ";
                case 0x0000000c: return "The error of coles the decoding library";
                case 0x0000000d: return "Detected more picture preview channel number is 0";
                case 0x0000000e: return "The tape library initialization failed";
                case 0x0000000f: return "The tape library uninitialized";
                case 0x00000010: return "the error of sending audio data";
                case 0x00000011: return "Real-time data is in a state of preservation";
                case 0x00000012: return "Unsaved real time data";
                case 0x00000013: return "Error of  Reading Form";
                case 0x00000014: return "Start the yuntai timer control failure";
                case 0x00000015: return "Error occurs when verify returned data";
                case 0x00000016: return "There is not enough cache";
                case 0x00000017: return "The current SDK does not support this feature";
                case 0x00000018: return "Can't find the video";
                case 0x00000019: return "No operation permissions";
                case 0x0000001a: return "Temporarily unable to perform";
                case 0x0000001b: return "There is no audio talk channel";
                case 0x0000001c: return "There is no audio.";
                case 0x0000001d: return "The network SDK has not been initialized";
                case 0x0000001e: return "The download has finished";
                case 0x0000001f: return "The query result is empty";
                case 0x00000020: return "Failed to get the configuration location：system property";
                case 0x00000021: return "Failed to get the configuration location：serial number";
                case 0x00000022: return "Failed to get the configuration location： General Properties";
                case 0x00000023: return "Failed to get the configuration location：DSPcapability description";
                case 0x00000024: return "Failed to get the configuration location：Network Properties";
                case 0x00000025: return "Failed to get the configuration location：Channel Names";
                case 0x00000026: return "Failed to get the configuration location：video attribute";
                case 0x00000027: return "Failed to get the configuration location：The video timing configuration";
                case 0x00000028: return "Failed to get the configuration location：Decoder protocol name";
                case 0x00000029: return "Failed to get the configuration location：232serial port function name";
                case 0x0000002a: return "Failed to get the configuration location：Decoder properties";
                case 0x0000002b: return "Failed to get the configuration location：232serial port attributes";
                case 0x0000002c: return "Failed to get the configuration location：External alarm input attribute";
                case 0x0000002d: return "Failed to get the configuration location：Image detection alarm properties";
                case 0x0000002e: return "Failed to get the configuration location： Equipment Time";
                case 0x0000002f: return "Failed to get the configuration location：Preview the parameters";
                case 0x00000030: return "Failed to get the configuration location：Automatic maintenance configuration";
                case 0x00000031: return "Failed to get the configuration location：Video matrix configuration";
                case 0x00000037: return "Failed to set the configuration location：General Properties";
                case 0x00000038: return "Failed to set the configuration location：Network Properties";
                case 0x00000039: return "Failed to set the configuration location：Channel Names";
                case 0x0000003a: return "Failed to set the configuration location：video attribute";
                case 0x0000003b: return "Failed to set the configuration location：The video timing configuration";
                case 0x0000003c: return "Failed to set the configuration location：Decoder properties";
                case 0x0000003d: return "Failed to set the configuration location：232serial port attributes";
                case 0x0000003e: return "Failed to set the configuration location：External alarm input attribute";
                case 0x0000003f: return "Failed to set the configuration location：Image detection alarm properties";
                case 0x00000040: return "Failed to set the configuration location：Equipment Time";
                case 0x00000041: return "Failed to set the configuration location：Preview the parameters";
                case 0x00000042: return "Failed to set the configuration location：Automatic maintenance configuration";
                case 0x00000043: return "Failed to set the configuration location：Video matrix configuration";
                case 0x00000046: return "Audio coding interface failed initialization";
                case 0x00000047: return "Data too large";
                case 0x00000048: return "The device does not support this operation";
                case 0x00000049: return "Lack of equipment resources";
                case 0x0000004a: return "he server has been started";
                case 0x0000004b: return "The server has not been successful";
                case 0x00000050: return "Enter the serial number is wrong";
                case 0x00000064: return "wrong password";
                case 0x00000065: return "There is no account";
                case 0x00000066: return "Return to timeout waiting for login";
                case 0x00000067: return "The account is logged in";
                case 0x00000068: return "The account has been locked";
                case 0x00000069: return "Account has been listed as blacklist";
                case 0x0000006a: return "Insufficient resources, the system is busy";
                case 0x0000006b: return "Connection host failed";
                case 0x0000006c: return "network connection is failed";
                case 0x00000078: return "Render open audio error";
                case 0x00000079: return "Render close audio error";
                case 0x0000007a: return "Render Control the volume error";
                case 0x0000007b: return "Render Set the picture parameter error";
                case 0x0000007c: return "Render Pause playback error";
                case 0x0000007d: return "Render Grasp the figure error";
                case 0x0000007e: return "Render Step wrong";
                case 0x0000007f: return "Render Set the frame error rate";
                case 0x00000080: return "Error occurs when Render lib setting show region";
                case 0x00000081: return "Render";
                case 0x0000008c: return "Group name has been existed";
                case 0x0000008d: return "The group name does not exist";
                case 0x0000008e: return "The group right exceeds the right list!";
                case 0x0000008f: return "The group can not be removed since there is user in it!";
                case 0x00000090: return "The user has used one of the group right. It can not be removed";
                case 0x00000091: return "New group name has been existed";
                case 0x00000092: return "The user name has been existed";
                case 0x00000093: return "The account does not exist";
                case 0x00000094: return "User right exceeds the group right ";
                case 0x00000095: return "Reserved account. It does not allow to be modified";
                case 0x00000096: return "password is not correct";
                case 0x00000097: return "Password is invalid";
                case 0x00000098: return "account in use";
                case 0x0000012c: return "Failed to get network card setup";
                case 0x0000012d: return "Failed to get wireless network information";
                case 0x0000012e: return "Failed to get wireless network device";
                case 0x0000012f: return "Failed to get actively registration parameter";
                case 0x00000130: return "Failed to get camera property ";
                case 0x00000131: return "Failed to get IR alarm setup";
                case 0x00000132: return "Failed to get audio alarm setup";
                case 0x00000133: return "Failed to get storage position ";
                case 0x00000134: return "Failed to get mail setup";
                case 0x00000135: return "Can not set right now ";
                case 0x00000136: return "The configuration setup data are illegal";
                case 0x00000137: return "Failed to get DST setup";
                case 0x00000138: return "Failed to set DST";
                case 0x00000139: return "Failed to get video osd setup";
                case 0x0000013a: return "Failed to set video osd ";
                case 0x0000013b: return "Failed to get CDMA/GPRS configuration";
                case 0x0000013c: return "Failed to set CDMA/GPRS configuration";
                case 0x0000013d: return "Failed to get IP Filter configuration";
                case 0x0000013e: return "Failed to set IP Filter configuration";
                case 0x0000013f: return "Failed to get Talk Encode configuration";
                case 0x00000140: return "Failed to set Talk Encode configuration";
                case 0x00000141: return "Failed to get The length of the video package configuration";
                case 0x00000142: return "Failed to set The length of the video package configuration";
                case 0x00000143: return "Not support Network hard disk partition";
                case 0x00000144: return "Failed to get the register server information";
                case 0x00000145: return "Failed to control actively registration";
                case 0x00000146: return "Failed to disconnect actively registration";
                case 0x00000147: return "Failed to get mms configuration";
                case 0x00000148: return "Failed to set mms configuration";
                case 0x00000149: return "Failed to get SMS configuration";
                case 0x0000014a: return "Failed to set SMS configuration";
                case 0x0000014b: return "Failed to get activation of a wireless connection";
                case 0x0000014c: return "Failed to set activation of a wireless connection";
                case 0x0000014d: return "Failed to get the parameter of video output";
                case 0x0000014e: return "Failed to set the configuration of video output";
                case 0x0000014f: return "Failed to get osd overlay enabling";
                case 0x00000150: return "Failed to set OSD overlay enabling";
                case 0x00000151: return "Failed to set digital input configuration of front encoders";
                case 0x00000152: return "Failed to get TV adjust configuration";
                case 0x00000153: return "Failed to set TV adjust configuration";
                case 0x00000154: return "Failed to request to establish a connection";
                case 0x00000155: return "Failed to request to upload burn files";
                case 0x00000156: return "Failed to get capture configuration information";
                case 0x00000157: return "Failed to set capture configuration information";
                case 0x00000158: return "Failed to get download restrictions information";
                case 0x00000159: return "Failed to set download restrictions information";
                case 0x0000015a: return "Failed to query serial port parameters";
                case 0x0000015b: return "Failed to get the preset info";
                case 0x0000015c: return "Failed to set the preset info";
                case 0x0000015d: return "SDK log out the device abnormally";
                case 0x0000015e: return "Failed to get vehicle configuration";
                case 0x0000015f: return "Failed to set vehicle configuration";
                case 0x00000160: return "Failed to get ATM overlay configuration";
                case 0x00000161: return "Failed to set ATM overlay configuration";
                case 0x00000162: return "Failed to get ATM overlay ability";
                case 0x00000163: return "Failed to get decoder tour configuration";
                case 0x00000164: return "Failed to set decoder tour configuration";
                case 0x00000165: return "Failed to control decoder tour";
                case 0x00000166: return "Beyond the device supports for the largest number of user groups";
                case 0x00000167: return "Beyond the device supports for the largest number of users";
                case 0x00000170: return "Failed to get SIP configuration";
                case 0x00000171: return "Failed to set SIP configuration";
                case 0x00000172: return "Failed to get SIP capability";
                case 0x00000173: return "Failed to get 'WIFI ap' configuration";
                case 0x00000174: return "Failed to set 'WIFI ap' configuration";
                case 0x00000175: return "Failed to get decode policy ";
                case 0x00000176: return "Failed to set decode policy ";
                case 0x00000177: return "refuse talk";
                case 0x00000178: return "talk has opened by other client";
                case 0x00000179: return "resource conflict";
                case 0x0000017a: return "unsupported encode type";
                case 0x0000017b: return "no right";
                case 0x0000017c: return "request failed";
                case 0x0000017d: return "Failed to get device relative config";
                case 0x0000017e: return "Failed to set device relative config";
                case 0x0000017f: return "get data failed";
                case 0x00000180: return "MAC validate failed";
                case 0x00000181: return "Failed to get server instance ";
                case 0x00000182: return "Generated json string is error";
                case 0x00000183: return "The responding json string is error";
                case 0x00000184: return "The protocol version is lower than current version";
                case 0x00000185: return "Hotspare disk operation failed. The capacity is low";
                case 0x00000186: return "Display source is used by other output";
                case 0x00000187: return "advanced users grab low-level user resource";
                case 0x00000188: return "net forbid";
                case 0x00000189: return "get MAC filter configuration error";
                case 0x0000018a: return "set MAC filter configuration error";
                case 0x0000018b: return "get IP/MAC filter configuration error";
                case 0x0000018c: return "set IP/MAC filter configuration error";
                case 0x0000018d: return "operation over time ";
                case 0x0000018e: return "senior validation failure";
                case 0x0000018f: return "device ID is not exist";
                case 0x00000190: return "unsupport operation";
                case 0x00000191: return "proxy dll load error";
                case 0x00000192: return "proxy user parameter is not legal";
                case 0x00000193: return "handle invalid";
                case 0x00000194: return "login device error";
                case 0x00000195: return "start proxy server error";
                case 0x00000196: return "request speak failed";
                case 0x00000197: return "unsupport F6";
                case 0x00000198: return "CD is not ready";
                case 0x00000199: return "Directory does not exist";
                case 0x0000019a: return "The device does not support the segmentation model";
                case 0x0000019b: return "Open the window parameter is illegal";
                case 0x0000019c: return "Open the window more than limit";
                case 0x0000019d: return "Request command with the current pattern don't match";
                case 0x0000019e: return "Render Library to enable high-definition image internal adjustment strategy error";
                case 0x0000019f: return "Upgrade equipment failure";
                case 0x000001a0: return "Can't find the target device";
                case 0x000001a1: return "Can't find the verify device ";
                case 0x000001a2: return "No cascade permissions";
                case 0x000001a3: return "low priority";
                case 0x000001a4: return "The remote device request timeout";
                case 0x000001a5: return "Input source beyond maximum route restrictions";
                case 0x000001a6: return "Failed to set log print";
                case 0x000001a7: return "dwSize is not initialized in input param";
                case 0x000001a8: return "TV wall exceed limit";
                case 0x000001a9: return "Fail to execute part of the process";
                case 0x000001aa: return "Fail to transmit due to not supported by target";
                case 0x000001fe: return "Access to the file failed";
                case 0x000001ff: return "Device busy";
                case 0x00000200: return "Fail to change the password";
                case 0x00000201: return "Password strength is not enough";
                case 0x000003e7: return "Temporarily can't set";
                case 0x000003e8: return "The configuration data is illegal";
                default: return "Unknown Error";
            }
        }


        # region interop structs/enums

        /// <summary>
        /// Marks structs whose Init prepares the native size fields and arrays. It is private, so
        /// the generic constraint in DHQueryDevInfo can only be met by nested types.
        /// </summary>
        private interface IInitializable
        {
            void Init();
        }

        /// <summary>
        /// Argument for DH_TRIGGER_ALARM_OUT. dwSize must equal the native size for the SDK to
        /// accept it.
        /// </summary>
        public struct ALARMCTRL_PARAM : IInitializable
        {
            public uint dwSize;
            public Int32 nAlarmNo;
            public Int32 nAction;

            /// <summary>
            /// Sets only dwSize. nAlarmNo and nAction must be set by the caller.
            /// </summary>
            public void Init()
            {
                dwSize = (uint)Marshal.SizeOf(typeof(ALARMCTRL_PARAM));
            }
        }

        /// <summary> Media configuration.</summary>
        public struct NET_IN_ENCODE_CFG_CAPS : IInitializable
        {
            /// <summary> Structure size</summary>        
            public uint dwSize;
            /// <summary> Media configuration.Channel number(from zero)</summary>
            public Int32 nChannelId;
            /// <summary> Media configuration.0-main stream，1－extra stream 1， 2－extra stream 2,3－extra stream 3</summary>
            public Int32 nStreamType;
            /// <summary>string of JSON data.</summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string pchEncodeJson;

            /// <summary>
            /// The SDK identifies the struct by dwSize. On 64-bit the string pointer makes this 24
            /// bytes rather than 16.
            /// </summary>
            public void Init()
            {
                dwSize = (uint)Marshal.SizeOf(typeof(NET_IN_ENCODE_CFG_CAPS));
            }
        }

        /// <summary> Media configuration</summary>
        public struct NET_OUT_ENCODE_CFG_CAPS : IInitializable
        {
            /// <summary> Structure size</summary>
            public uint dwSize;
            /// <summary> Main stream capability</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public NET_STREAM_CFG_CAPS[] stuMainFormatCaps;
            /// <summary> Secondary stream capability</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public NET_STREAM_CFG_CAPS[] stuExtraFormatCaps;
            /// <summary> Snap stream capability</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public NET_STREAM_CFG_CAPS[] stuSnapFormatCaps;
            /// <summary> Main stream capability number</summary>
            public Int32 nMainFormCaps;
            /// <summary> Secondary stream capability number</summary>
            public Int32 nExtraFormCaps;
            /// <summary> Snap stream capability number</summary>
            public Int32 nSnapFormatCaps;

            /// <summary>
            /// Every nested element needs its own dwSize as well as the outer one. The array
            /// lengths must match the SizeConst values (3, 3, 2), or marshalling throws.
            /// </summary>
            public void Init()
            {
                stuMainFormatCaps = new NET_STREAM_CFG_CAPS[3];
                stuExtraFormatCaps = new NET_STREAM_CFG_CAPS[3];
                stuSnapFormatCaps = new NET_STREAM_CFG_CAPS[2];
                // One loop covers both lengths: the snap array has 2 entries, so it is initialised
                // only for i = 0 and 1.
                for (int i = 0; i < 3; ++i)
                {
                    stuMainFormatCaps[i].Init();
                    stuExtraFormatCaps[i].Init();
                    if (i < 2)
                        stuSnapFormatCaps[i].Init();
                }
                // Set last, but the size depends only on layout, so the order has no effect.
                dwSize = (uint)Marshal.SizeOf(typeof(NET_OUT_ENCODE_CFG_CAPS));
            }
        }

        /// <summary> Media configuration sub-structure</summary>
        public struct NET_STREAM_CFG_CAPS : IInitializable
        {
            /// <summary> Structure size</summary>
            public uint dwSize;
            /// <summary> Audio encoding format</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public Int32[] nAudioCompressionTypes;
            /// <summary> Audio encoding format number</summary>
            public Int32 nAudioCompressionTypeNum;
            /// <summary> Support encode mode with mask(0/1) H264:1, SVAC:2, H265:4.</summary>
            public Int32 dwEncodeModeMask;
            /// <summary> Streaming encode resolution</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public DH_RESOLUTION_INFO[] stuResolutionTypes;
            /// <summary> The max encode FPS mapping to Encode Resolution under 4CIF</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public Int32[] nResolutionFPSMax;
            /// <summary> The number of resolutions supported</summary>
            public Int32 nResolutionTypeNum;
            /// <summary> Max encode bit rate options in Kpbs</summary>
            public Int32 nMaxBitRateOptions;
            /// <summary> Min encode bit rate options in Kpbs</summary>
            public Int32 nMinBitRateOptions;
            /// <summary> H264 encoded files that support rank display. For example: High4:4, Main2:2, Baseline1:1</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] bH264ProfileRank;
            /// <summary> Support encoded h264 rank number</summary>
            public Int32 nH264ProfileRankNum;
            /// <summary> Max Size (KB) of i frame under 4CIF</summary>
            public Int32 nCifPFrameMaxSize;
            /// <summary> Min Size (KB) of i frame under 4CIF</summary>
            public Int32 nCifPFrameMinSize;
            /// <summary> Max encoding frame under 1080p, Only used for low frame rate recording</summary>
            public Int32 nFPSMax;
            /// <summary> Independant streaming encode resolution candidates</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public DH_RESOLUTION_INFO[] stuIndivResolutionTypes;
            /// <summary> Whether there are special resolution restrictions for special coding, which requires procssing independently for each mode</summary>
            [MarshalAs(UnmanagedType.Bool)]
            public bool abIndivResolutionTypes;
            /// <summary> Special resolution restriction number for the corresponding special encoded mode</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public Int32[] nIndivResolutionNums;

            /// <summary>
            /// All ByValArray fields must be allocated at their exact SizeConst. A null or short
            /// array makes StructureToPtr throw, which the callers report only as false.
            /// </summary>
            public void Init()
            {
                nAudioCompressionTypes = new Int32[64];
                stuResolutionTypes = new DH_RESOLUTION_INFO[64];
                nResolutionFPSMax = new Int32[64];
                bH264ProfileRank = new byte[4];
                stuIndivResolutionTypes = new DH_RESOLUTION_INFO[1024];
                nIndivResolutionNums = new Int32[16];
                dwSize = (uint)Marshal.SizeOf(typeof(NET_STREAM_CFG_CAPS));
            }
        }

        public struct NET_IN_GET_COMM_PORT_INFO : IInitializable
        {
            public uint dwSize;

            public void Init()
            {
                // Sets only the size field. The struct has no other members.
                dwSize = dwSize = (uint)Marshal.SizeOf(typeof (NET_IN_GET_COMM_PORT_INFO));
            }
        }

        ///<summary>device communication port info by query</summary>
        public struct NET_OUT_GET_COMM_PORT_INFO : IInitializable
        {
            /// <summary>struct size </summary>
            public uint dwSize;
            /// <summary>num of stCommPortInfos, suggest be 8</summary>            
            public Int32 nPortInfosNum;
            /// <summary>commucation port info struct suggest be 8</summary>            
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public NET_COMM_PORT_INFO[] stCommPortInfos;

            /// <summary>
            /// Does not allocate stCommPortInfos. The marshaller writes zeros for the null array on
            /// the way in and creates it on the way back.
            /// </summary>
            public void Init()
            {
                dwSize = (uint)Marshal.SizeOf(typeof(NET_OUT_GET_COMM_PORT_INFO));
            }
        }

        /// <summary>kinds of port type</summary>
        public enum EM_COMM_PORT_TYPE_INFO
        {
            /// <summary>unkonw port type</summary>
            EM_COMM_PORT_TYPE_UNKNOW = 0,
            /// <summary>port type is RS232</summary>
            EM_COMM_PORT_TYPE_RS232,
            /// <summary>port type is RS485</summary>
            EM_COMM_PORT_TYPE_RS485,
            /// <summary>port type is RS422</summary>
            EM_COMM_PORT_TYPE_RS422,
            /// <summary>port type is RS485-422</summary>
            EM_COMM_PORT_TYPE_RS485_422,
        }

        /// <summary>voice talk coding type</summary>
        public struct DHDEV_TALKDECODE_INFO
        {
            /// <summary>coding param</summary>
            public DH_TALK_CODING_TYPE encodeType;
            /// <summary>bit num per sampling-point</summary>
            public Int32 nAudioBit;
            /// <summary>sample rate</summary>
            public uint dwSampleRate;
            /// <summary>reserved data, byte align</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] reserved;
        }

        /// <summary>voice talk coding type list</summary>
        public struct DHDEV_TALKFORMAT_LIST
        {
            /// <summary>num of type supported</summary>
            public Int32 nSupportNum;
            /// <summary>talk coding param support</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public DHDEV_TALKDECODE_INFO[] type;
            /// <summary>reserved data, byte align</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
            public byte[] reserved;
        }

        /// <summary>
        /// Output of the DH_DEVSTATE_SOFTWARE query. The string fields are fixed-width ANSI
        /// buffers, so any text beyond SizeConst is cut off.
        /// </summary>
        public struct DHDEV_VERSION_INFO
        {
            /// <summary> serial no.</summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 48)]            
            public string szDevSerialNo;
            /// <summary> device type</summary>
            public byte byDevType;
            /// <summary> device type ,like: DHDVR9008_16H, DHDVR9008_16YS</summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]            
            public string szDevType;
            ///<summary> device private protocol , no need to use </summary>
            public Int32 nProtocolVer;
            /// <summary> software version</summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]            
            public string szSoftwareVersion;
            /// <summary>software date</summary>
            public uint dwSoftwareBuildDate;
            /// <summary>dsp software's version</summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]            
            public string szDspSoftwareVersion;
            /// <summary>dsp software's date</summary>
            public uint dwDspSoftwareBuildDate;
            /// <summary>pannel version </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]            
            public string szPanelVersion;
            /// <summary>panel software's date</summary>
            public uint dwPanelSoftwareBuildDate;
            /// <summary>hardware version</summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]            
            public string szHardwareVersion;
            /// <summary>hardware date</summary>
            public uint dwHardwareDate;
            /// <summary>web version</summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]            
            public string szWebVersion;
            /// <summary>web date</summary>
            public uint dwWebBuildDate;
            /// <summary>reserve</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
            public byte[] reserved;
        }

        /// <summary>
        /// Argument for CLIENT_SetDeviceMode with the speak-param mode. dwSize has no Init here, so
        /// the caller must fill it in.
        /// </summary>
        public struct NET_SPEAK_PARAM
        {
            /// <summary>structure size</summary>
            public uint dwSize;
            /// <summary>device channel mode, for details see DH_SPEAK_MODE</summary>
            public Int32 nMode;
            /// <summary>index of target device channel when nMode specify transmit mode</summary>
            public Int32 nSpeakerChannel;
        }

        /// <summary>device connected states</summary>
        public struct NET_CLIENT_STATE_EX
        {
            /// <summary>num of video channel</summary>
            public Int32 channelcount;
            /// <summary>num of alarm input channel</summary>
            public Int32 alarminputcount;
            /// <summary>state of alarm, by bit, 0：no alarm， 1：alarm occurs</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] alarm;
            /// <summary>state of motion detection, by bit, 0：no alarm， 1：alarm occurs</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] motiondection;
            /// <summary>state of video lost, by bit, 0：normal， 1：video is lost</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] videolost;
            /// <summary>channel reserved</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] reserved;
        }

        /// <summary> Device communication port info</summary>
        public struct NET_COMM_PORT_INFO
        {
            /// <summary> device type EM_COMM_PORT_TYPE_INFO port type</summary>           
            public EM_COMM_PORT_TYPE_INFO emCommPortType;
            /// <summary>num of device port， 0-means unkown type of port</summary>           
            public Int32 nCommPortNum;
            /// <summary>reserved byte</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public byte[] bReserved;
        }

        /// <summary> Device type</summary>
        public enum NET_DEVICE_TYPE
        {
            /// <summary> NVR. 0</summary>
            NET_PRODUCT_NONE = 0,
            /// <summary> Non-realtime MACE. 1</summary>
            NET_DVR_NONREALTIME_MACE,
            /// <summary> Non-realtime. 2</summary>
            NET_DVR_NONREALTIME,
            /// <summary> NVS. 3</summary>
            NET_NVS_MPEG1,
            /// <summary> MPEG1 2-Ch DVR. 4</summary>
            NET_DVR_MPEG1_2,
            /// <summary> MPEG1 8-Ch DVR. 5</summary>
            NET_DVR_MPEG1_8,
            /// <summary> MPEG4 8-Ch DVR. 6</summary>
            NET_DVR_MPEG4_8,
            /// <summary> MPEG4 16-Ch DVR. 7</summary>
            NET_DVR_MPEG4_16,
            /// <summary> MPEG4 SX2 DVR. 8</summary>
            NET_DVR_MPEG4_SX2,
            /// <summary> MEPG4 ST2 DVR. 9</summary>
            NET_DVR_MEPG4_ST2,
            /// <summary> MEPG4 SH2 DVR. 10</summary>
            NET_DVR_MEPG4_SH2,
            /// <summary> MPEG4 GBE DVR. 11</summary>
            NET_DVR_MPEG4_GBE,
            /// <summary> MPEG4 NVSII DVR. 12</summary>
            NET_DVR_MPEG4_NVSII,
            /// <summary> DVR-New Standard conformable. 13</summary>
            NET_DVR_STD_NEW,
            /// <summary> DDNS. 14</summary>
            NET_DVR_DDNS,
            /// <summary> ATM DVR. 15</summary>
            NET_DVR_ATM,
            /// <summary> TP3B serial device. 16</summary>
            NET_NB_SERIAL,
            /// <summary> IP camera. 17</summary>
            NET_LN_SERIAL,
            /// <summary> Binocular camera. 18</summary>
            NET_BAV_SERIAL,
            /// <summary> SD IP camera (mini-speed dome camera). 19</summary>
            NET_SDIP_SERIAL,
            /// <summary> IPC IP camera (bullet-type all-in-one). 20</summary>
            NET_IPC_SERIAL,
            /// <summary> Network Video server. 21</summary>
            NET_NVS_B,
            /// <summary> Network Video Server. 22</summary>
            NET_NVS_C,
            /// <summary> Network Video Server. 23</summary>
            NET_NVS_S,
            /// <summary> Network Video Encoding Server. 24</summary>
            NET_NVS_E,
            /// <summary> Network Video Decode Server. 25</summary>
            NET_DVR_NEW_PROTOCOL,
            /// <summary> Network keyboard server (working as SDK). 26</summary>
            NET_NVD_SERIAL,
            /// <summary> N5-series device. 27</summary>
            NET_DVR_N5,
            /// <summary> Hybrid (HI3511-based) device. 28</summary>
            NET_DVR_MIX_DVR,
            /// <summary> Network speaker. 29</summary>
            NET_SVR_SERIAL,
            /// <summary>
            /// Value 30. It fills the slot between the network speaker (29) and NET_NVR_SERIAL
            /// (31), so removing it would shift every later value.
            /// </summary>
            NET_SVR_BS,
            /// <summary> Network video recorder. 31</summary>
            NET_NVR_SERIAL,
            /// <summary> N51-seires device. 32</summary>
            NET_DVR_N51,
            /// <summary> Intelligent traffic equipment </summary>
            NET_ITSE_SERIAL,
            /// <summary> Intelligent traffic equipment </summary>
            NET_ITC_SERIAL,
            /// <summary> Hybrid Hard Disk Video Recorder </summary>
            NET_HWS_SERIAL,
            /// <summary> Platform Video Recorder </summary>
            NET_PVR_SERIAL,
            /// <summary> Video Analysis Device </summary>
            NET_IVS_SERIAL,
            /// <summary> Infrared Multi-Detection Analysis Device </summary>
            NET_IVS_B,
            /// <summary> Face Identification Analysis Device </summary>
            NET_IVS_F,
            /// <summary> Traffic Analysis Device </summary>
            NET_IVS_V,
            /// <summary> Matrix Server </summary>
            NET_MATRIX_SERIAL,
            /// <summary> N52-series device. </summary>
            NET_DVR_N52,
            /// <summary> N56-series device. </summary>
            NET_DVR_N56,
            /// <summary> Intelligent Storage Station </summary>
            NET_ESS_SERIAL,
            /// <summary> Analysis Suppression Platform </summary>
            NET_IVS_PC,
            /// <summary> Hybrid NVR </summary>
            NET_PC_NVR,
            /// <summary> Network Video Decode Device </summary>
            NET_DSCON,
            /// <summary> Encoding Server </summary>
            NET_EVS,
            /// <summary> Face Identification Server </summary>
            NET_EIVS,
            /// <summary> N6-series device. </summary>
            NET_DVR_N6,
            /// <summary> Uniform Storage Server </summary>
            NET_UDS,
            /// <summary> AF61 Series Access Control </summary>                
            NET_AF6016,
            /// <summary> AS50 Series Alarm controller </summary>                
            NET_AS5008,
            /// <summary> AH20 Series Alarm Host </summary>                
            NET_AH2008,
            /// <summary> Alarm Product </summary>                                
            NET_A_SERIAL,
            /// <summary> Access Controller </summary>                                
            NET_BSC_SERIAL,
            /// <summary> Encoding Server </summary>                            
            NET_NVS_SERIAL,
            /// <summary> Video intercom  </summary>                            
            NET_VTO_SERIAL,
            /// <summary> Video intercom extension </summary>                
            NET_VTNC_SERIAL,
        }

        /// <summary> query type</summary>
        public enum NET_QUERY_TYPE
        {
            /// <summary> query device storage location name spec struct NET_STORAGE_STATION_NAME</summary>
            NET_QUERY_DEV_STORAGE_NAMES = 1,
            /// <summary> query device storage location info spec struct NET_STORAGE_STATION_INFOS</summary>
            NET_QUERY_DEV_STORAGE_INFOS,
            /// <summary> query info or recent passing vehicle and traffic lights spec struct NET_RECENCY_JUNCTION_CAR_INFO </summary>
            NET_QUERY_RECENCY_JNNCTION_CAR_INFO,
            /// <summary> query the info of lane status spec struct NET_LANES_STATE_INFO</summary>
            NET_QUERY_LANES_STATE,
            /// <summary> query fish eye window partitioning mode spec struct NET_FISHEYE_WININFO </summary>
            NET_QUERY_DEV_FISHEYE_WININFO,
            /// <summary> query remote device information, corresponding data struct NET_QUERY_REMOTEDEV_INFO.</summary>
            NET_QUERY_DEV_REMOTE_DEVICE_INFO,
            /// <summary> query system info, corresponding data struct NET_QUERY_SYSTEM_INFO.</summary>
            NET_QUERY_SYSTEM_INFO,
            /// <summary> Acquire devices registered information,  corresponding data struct info: NET_IN_DEV_REG_NET_INFO/NET_OUT_DEV_REG_NET_INFO.</summary>
            NET_QUERY_REG_DEVICE_NET_INFO,
            /// <summary> Thermal imager device capability information,  corresponding data struct NET_THERMOGRAPHY_CLUSTER_INFO </summary>
            NET_QUERY_DEV_THERMO_GRAPHY_PRESET,
            /// <summary> query thermal imager device information, corresponding data struct NET_THERMOGRAPHY_CLUSTER_INFO </summary>
            NET_QUERY_DEV_THERMO_GRAPHY_OPTREGION,
            /// <summary> query thermal imager device information, corresponding data struct NET_THERMOGRAPHY_EXT_SYS_INFO </summary>
            NET_QUERY_DEV_THERMO_GRAPHY_EXTSYSINFO,
            /// <summary> Query thermal imager device data point temperature, corresponding data struct NET_QUERY_TEMPERATURE_POINT_INFO </summary>
            NET_QUERY_DEV_RADIOMETRY_POINT_TEMPER,
            /// <summary> thermal imager device temperature information, corresponding data struct NET_QUERY_RADIOMETRY_INFO </summary>
            NET_QUERY_DEV_RADIOMETRY_TEMPER,
            /// <summary> nachine camera state , Corresponding data struct NET_QUERY_CAMERA_STATE_INFO </summary>
            NET_QUERY_GET_CAMERA_STATE,
            /// <summary> Audio and video encoding info queried of remote channle (IP Camera supported only currently),  corresponding data struct: NET_QUERY_REMOTE_CHANNEL_AUDIO_ENCODE_INFO </summary>
            NET_QUERY_GET_REMOTE_CHANNEL_AUDIO_ENCODE,
            /// <summary> device communication port info </summary>
            NET_QUERY_GET_COMM_PORT_INFO,
        }

        /// <summary>
        /// Login output. Field order and sizes must match the native layout exactly, because the
        /// SDK writes into it directly.
        /// </summary>
        public struct NET_DEVICEINFO
        {
            /// <summary>Serial number</summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 48)]            
            public string sSerialNumber;
            /// <summary>Number of alarm input channel</summary>
            public byte byAlarmInPortNum;
            /// <summary>Number of alarm output channel</summary>
            public byte byAlarmOutPortNum;
            /// <summary>Number of hard disk </summary>
            public byte byDiskNum;
            /// <summary>Type of device, use it with NET_DEVICE_TYPE</summary>
            public byte byDVRType;
            /// <summary>Number of video channel </summary>
            public byte byChanNum;
        };

        /// <summary> Video compression</summary>
        public enum CFG_VIDEO_COMPRESSION
        {
            /// <summary> MPEG4</summary>
            VIDEO_FORMAT_MPEG4,
            /// <summary> MS-MPEG4</summary>
            VIDEO_FORMAT_MS_MPEG4,
            /// <summary> MPEG2</summary>
            VIDEO_FORMAT_MPEG2,
            /// <summary> MPEG1</summary>
            VIDEO_FORMAT_MPEG1,
            /// <summary> H263</summary>
            VIDEO_FORMAT_H263,
            /// <summary> MJPG</summary>
            VIDEO_FORMAT_MJPG,
            /// <summary> FCC-MPEG4 </summary>
            VIDEO_FORMAT_FCC_MPEG4,
            /// <summary> H264 </summary>
            VIDEO_FORMAT_H264,
        }

        ///<summary> Audio compression </summary>
        public enum CFG_AUDIO_FORMAT
        {
            /// <summary> G711a</summary>
            AUDIO_FORMAT_G711A,    
            /// <summary> PCM</summary>
            AUDIO_FORMAT_PCM,      
            /// <summary> G711u</summary>
            AUDIO_FORMAT_G711U,     
            /// <summary> AMR</summary>
            AUDIO_FORMAT_AMR,        
             /// <summary> AAC</summary>      
            AUDIO_FORMAT_AAC       
        }

        /// <summary> Bitrate type</summary>
        public enum CFG_BITRATE_CONTROL
        {
            /// <summary> Constant bitrate</summary>
            CFG_BITRATE_CBR = 0,
            /// <summary> Variable bitrate</summary>
            CFG_BITRATE_VBR = 1,
        }

        /// <summary> H264 video encoding quality</summary>
        public enum CFG_IMAGE_QUALITY
        {
            /// <summary> 10%</summary>
            IMAGE_QUALITY_Q10 = 1,
            /// <summary> 30%</summary>
            IMAGE_QUALITY_Q30 = 2,
            /// <summary> 50%</summary>
            IMAGE_QUALITY_Q50 = 3,
            /// <summary> 60%</summary>
            IMAGE_QUALITY_Q60 = 4,
            /// <summary> 80%</summary>
            IMAGE_QUALITY_Q80 = 5,
            /// <summary> 100%</summary>
            IMAGE_QUALITY_Q100 = 6,
        }

        /// <summary> H.264 profile. It is only for key frame data format(H264_I_FRAME) by SDK.</summary>
        public enum CFG_H264_PROFILE_RANK
        {
            /// <summary> Baseline</summary>
            PROFILE_BASELINE = 1,
            /// <summary> Main profile</summary>
            PROFILE_MAIN = 2,
            /// <summary> Extended profile</summary>
            PROFILE_EXTENDED = 3,
            /// <summary> High profile</summary>
            PROFILE_HIGH = 4,
        }

        /// <summary> Link type</summary>
        public enum CFG_LINK_TYPE
        {
            /// <summary>
            /// No linkage action.
            /// </summary>
            LINK_TYPE_NONE = 0,
            /// <summary>
            /// Move to the preset given in the link value.
            /// </summary>
            LINK_TYPE_PRESET = 1,
            /// <summary>
            /// Run the tour given in the link value.
            /// </summary>
            LINK_TYPE_TOUR = 2,
            /// <summary>
            /// Run the pattern given in the link value.
            /// </summary>
            LINK_TYPE_PATTERN = 3,
        }

        /// <summary> Video formats</summary>
        public struct CFG_VIDEO_FORMAT
        {
            /// <summary> Whether to modify compression.</summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool abCompression;
            /// <summary> Whether to change the resolution or not.</summary>
            [MarshalAs(UnmanagedType.U1)]
           public bool abWidth;
            /// <summary> Whether to change the resolution or not.</summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool abHeight;
            /// <summary> Whether to change the way of bit rate controlling.</summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool abBitRateControl;
            /// <summary> Whether to modify the bitrate.</summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool abBiteRate;
            /// <summary> Whether to modify the frame rate.</summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool abFrameRate;
            /// <summary> Whether to modify I frame interval.</summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool abIFrameInteval;
            /// <summary> Whether to modify the image quality.</summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool abImageQuality;
            /// <summary> Whether to modify the frame type.</summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool abFrameType;
            /// <summary> Whether to change the name of the video compression.</summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool abProfile;
            /// <summary> Video format.</summary>
            public CFG_VIDEO_COMPRESSION emCompression;
            /// <summary> The width of brightness. </summary>
            public Int32 nWidth;
            /// <summary> The height of brightness.</summary>
            public Int32 nHeight;
            /// <summary> Control bit rate method.</summary>
            public CFG_BITRATE_CONTROL emBitRateControl;
            /// <summary> Bit rate.</summary>
            public Int32 nBitRate;
            /// <summary> Frame rate.</summary>
            public float nFrameRate;
            /// <summary> I frame interval.</summary>
            public Int32 nIFrameInterval;
            /// <summary> Image quality.</summary>
            public CFG_IMAGE_QUALITY emImageQuality;
            /// <summary> Main frame and auxiliary frame for H264 videos</summary>
            public Int32 nFrameType;
            /// <summary> H.264 Encoding Layer (valid only for the key frame (H264_I_FRAME) ) ）．</summary>
            public CFG_H264_PROFILE_RANK emProfile;
        }

        ///<summary> Audio encoding format </summary>
        public struct CFG_AUDIO_ENCODE_FORMAT
        {
            /// <summary> Modify Compressed.</summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool abCompression;
            /// <summary> Modify the depth.</summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool abDepth;
            /// <summary> Modify the frequency.</summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool abFrequency;
            /// <summary> Modify the mode.</summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool abMode;
            /// <summary> Modify frame type.</summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool abFrameType;
            /// <summary> Modify audio packet period.</summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool abPacketPeriod;
            /// <summary> Compressed models.</summary>
            public CFG_AUDIO_FORMAT emCompression;
            /// <summary> Audio data bits.</summary>
            public Int32 nDepth;
            /// <summary> Sampling frequency.</summary>
            public Int32 nFrequency;
            /// <summary> Sampling mode.</summary>
            public Int32 nMode;
            /// <summary> Frame type.</summary>
            public Int32 nFrameType;
            /// <summary> Audio packet period.</summary>
            public Int32 nPacketPeriod;
        }

        ///<summary> Configuration commands </summary>
        public enum CONFIG_COMMAND
        {
            /// <summary> Device configuration. </summary>
            DH_DEV_DEVICECFG = 1,
            /// <summary> Network properties. </summary>                 
            DH_DEV_NETCFG = 2,
            /// <summary> Video configuration. </summary>                   
            DH_DEV_CHANNELCFG = 3,
            /// <summary> Preview device parameters. </summary>                  
            DH_DEV_PREVIEWCFG = 4,
            /// <summary> Record configuration. </summary>                   
            DH_DEV_RECORDCFG = 5,
            /// <summary> Two styles of the COMM configuration. </summary>                   
            DH_DEV_COMMCFG = 6,
            /// <summary> Abandon. Alarm configuration. </summary>          
            DH_DEV_ALARMCFG = 7,
            /// <summary> Devcie time configuration. </summary>                    
            DH_DEV_TIMECFG = 8,
            /// <summary> Talk configuration, abandon. </summary>            
            DH_DEV_TALKCFG = 9,
            /// <summary> Regulary reboot the device configuration. </summary>                  
            DH_DEV_AUTOMTCFG = 10,
            /// <summary> VIDEO_MARTIX configuration. </summary>                  
            DH_DEV_VEDIO_MARTIX = 11,
            /// <summary> DDNS type configuration. </summary>                 
            DH_DEV_MULTI_DDNS = 12,
            /// <summary> Snatch device configuration. </summary>                   
            DH_DEV_SNAP_CFG = 13,
            /// <summary> URL list configuration. </summary>                 
            DH_DEV_WEB_URL_CFG = 14,
            /// <summary> FTP protocol configuration: IPC version. </summary>                
            DH_DEV_FTP_PROTO_CFG = 15,
            /// <summary> Interlink configuration. </summary>                   
            DH_DEV_INTERVIDEO_CFG = 16,
            /// <summary> Alarm input configuration. </summary>                  
            DH_DEV_LOCALALARM_CFG = 57,
            /// <summary> Motion detect. </summary>                  
            DH_DEV_MOTIONALARM_CFG = 59,
            /// <summary> Stream encrypt configuration. </summary>                 
            DH_DEV_STREAM_ENCRYPT_CFG = 85,
            /// <summary> The configuration of IP Authority. </summary>                  
            DH_DEV_IPFILTER_CFG_EX = 86,
            /// <summary> Network properties extended configuration. </summary>                 
            DH_DEV_NETCFG_EX = 91,
            /// <summary> MAC address Authority configuration. </summary>                 
            DH_DEV_MACIPFILTER_CFG = 116,
        }

        /// <summary> Manual control type</summary>
        public enum CtrlType
        {
            /// <summary> Reboot the device</summary>
            DH_CTRL_REBOOT,
            /// <summary> Shut down the device</summary>
            DH_CTRL_SHUTDOWN,
            /// <summary> Close Inert DVR</summary>
            DH_CTRL_DISK,                              
            /// <summary> Keyboard power, DVR press power button</summary>
            DH_KEYBOARD_POWER,
            /// <summary> Keyboard confirm，DVR press SET button</summary>
            DH_KEYBOARD_ENTER,
            /// <summary> Keyboard exit，DVR press MODE button </summary>
            DH_KEYBOARD_ESC,
            /// <summary> Keyboard up, DVR press moving upward orientation </summary>
            DH_KEYBOARD_UP,
            /// <summary> Keyboard down, DVR press moving downward orientation</summary> 
            DH_KEYBOARD_DOWN,       
            /// <summary> Keyboard left, DVR press moving left orientation</summary>
            DH_KEYBOARD_LEFT,       
            /// <summary> Keyboard right, DVR press moving right orientation</summary>
            DH_KEYBOARD_RIGHT,  
            /// <summary> Keyboard 0, DVR press 0 function button</summary>
            DH_KEYBOARD_BTN0,
            /// <summary> Keyboard 1,DVR press 1 button</summary>
            DH_KEYBOARD_BTN1,
            /// <summary> Keyboard 2, DVR press 2 button</summary>
            DH_KEYBOARD_BTN2,
            /// <summary> Keyboard 3, DVR press 3 button</summary>
            DH_KEYBOARD_BTN3,
            /// <summary> Keyboard 4, DVR press 4 button</summary>
            DH_KEYBOARD_BTN4,
            /// <summary> Keyboard 5,DVR press 5 button</summary>
            DH_KEYBOARD_BTN5,
            /// <summary> Keyboard 6, DVR press 6 button</summary>
            DH_KEYBOARD_BTN6,
            ///<summary> Keyboard 7, DVR press 7 button</summary>
            DH_KEYBOARD_BTN7,
            /// <summary> Keyboard 8, DVR press 8 button</summary>
            DH_KEYBOARD_BTN8,
            /// <summary> Keyboard 9, DVR press 9 button</summary>
            DH_KEYBOARD_BTN9,
            /// <summary> Abandon</summary>
            DH_KEYBOARD_BTN10,
            /// <summary> Abandon</summary>
            DH_KEYBOARD_BTN11,
            /// <summary> Abandon</summary>
            DH_KEYBOARD_BTN12,
            /// <summary> Abandon</summary>
            DH_KEYBOARD_BTN13,
            /// <summary> Abandon</summary>
            DH_KEYBOARD_BTN14,
            /// <summary> Abandon</summary>
            DH_KEYBOARD_BTN15,
            /// <summary> Abandon</summary>
            DH_KEYBOARD_BTN16,
            /// <summary> Abandon</summary>
            DH_KEYBOARD_SPLIT,
            /// <summary> Keyboard alt + 1, DVR press function button ALT </summary>
            DH_KEYBOARD_ONE,
            /// <summary> Keyboard alt + 9, DVR press alt + 9 </summary>
            DH_KEYBOARD_NINE,
            /// <summary> Keyboard Address, DVR press SRC button</summary>
            DH_KEYBOARD_ADDR,
            /// <summary> Keyboard Info</summary>
            DH_KEYBOARD_INFO,
            /// <summary> Keyboard REC, DVR press REC button</summary>
            DH_KEYBOARD_REC,
            /// <summary> Keyboard FN1</summary>
            DH_KEYBOARD_FN1,
            /// <summary> Keyboard FN2</summary>
            DH_KEYBOARD_FN2,
            /// <summary> Keyboard play, the DVR's synchronous playback </summary>
            DH_KEYBOARD_PLAY,
            /// <summary> Keyboard stop </summary>
            DH_KEYBOARD_STOP,
            /// <summary> Keyboard slowly play</summary>
            DH_KEYBOARD_SLOW,
            /// <summary> Keyboard fast play</summary>
            DH_KEYBOARD_FAST,
            /// <summary> Keyboard previous</summary>
            DH_KEYBOARD_PREW,
            /// <summary> Keyboard next</summary>
            DH_KEYBOARD_NEXT,
            /// <summary> Keyboard FN2 + down, the camera farther </summary>
            DH_KEYBOARD_JMPDOWN,
            /// <summary> Keyboard FN2 + up, the camera closer</summary>
            DH_KEYBOARD_JMPUP,
            /// <summary> Trigger a local alarm </summary>
            DH_TRIGGER_ALARM_IN = 100,
            /// <summary> Switch local alarm </summary>
            DH_TRIGGER_ALARM_OUT,
            /// <summary> Matrix switch</summary>
            DH_CTRL_MATRIX,
            /// <summary> Set SDCard status </summary>
            DH_CTRL_SDCARD,
            /// <summary> Start burning</summary>
            DH_BURNING_START,
            /// <summary> Stop burning</summary>
            DH_BURNING_STOP,
            /// <summary> Burn device to add a password to the burnt file，user  need not burn reader </summary>
            DH_BURNING_ADDPWD,
            /// <summary> Add File location of online burner address, other equipment offline burn </summary>
            DH_BURNING_ADNETEAD,
            /// <summary> Add a signature to files burnt</summary>
            DH_BURNING_ADDSIGN,
            /// <summary> Add user information in the burning files</summary>
            DH_BURNING_ADDCURSTOMINFO,
            /// <summary> Restore default configuration</summary>
            DH_CTRL_RESTOREDEFAULT,
            /// <summary> Manual recording and timing</summary>
            DH_CTRL_CAPTURE_START,
            ///<summary> clear logs</summary>
            DH_CTRL_CLEARLOG,
            ///<summary> Set wireless alarm device valid/invalid </summary>
            DH_TRIGGER_ALARM_WIRELESS = 200,
            ///<summary> Set a video as one of the important video </summary>
            DH_MARK_IMPORTANT_RECORD,
            ///<summary> Operate hard disk partition</summary>
            DH_CTRL_DISK_SUBAREA,
            ///<summary> Start burning + number file loading by the first time of burning</summary>
            DH_BURNING_ATTACH,
            ///<summary> Burning pause</summary>
            DH_BURNING_PAUSE,
            ///<summary> Burning resumed</summary>
            DH_BURNING_CONTINUE,
            ///<summary> Postponed after completion burning, no longer perform burn script</summary>
            DH_BURNING_POSTPONE,
            ///<summary> equipment OEM control commands, a specific devicel</summary>
            DH_CTRL_OEMCTRL,
            ///<summary> Backup start </summary>
            DH_BACKUP_START,
            ///<summary> Backup stop </summary>
            DH_BACKUP_STOP,
            ///<summary> Add information by the mobile equipment through a wireless </summary>
            DH_VIHICLE_WIFI_ADD,
            ///<summary> Delete information by the mobile equipment through a wirless </summary>
            DH_VIHICLE_WIFI_DEC,
            ///<summary> trigger buzzer to start </summary>
            DH_BUZZER_START,
            ///<summary> Stop the buzzer </summary>
            DH_BUZZER_STOP,
            ///<summary> Reject the user </summary>
            DH_REJECT_USER,
            ///<summary> Shield the user </summary>
            DH_SHIELD_USER,
            ///<summary> Raindrop brush </summary>
            DH_RAINBRUSH,
            ///<summary> Manual snatch </summary>
            DH_MANUAL_SNAP,
            ///<summary> NTP manual adjustment to correct equipment time </summary>
            DH_MANUAL_NTP_TIMEADJUST,
            ///<summary> Send SMS to the target device </summary>
            DH_NAVIGATION_SMS,
            ///<summary> Statistics of crossing </summary>
            DH_CTRL_ROUTE_CROSSING,
            ///<summary> Format the backup device </summary>
            DH_BACKUP_FORMAT,
            ///<summary> Split the preview mode </summary>
            DH_DEVICE_LOCALPREVIEW_SLIPT,
            ///<summary> RAID operation</summary>
            DH_CTRL_INIT_RAID,
            ///<summary> RAID operation</summary>
            DH_CTRL_RAID,
            ///<summary> Obtain a new disk </summary>
            DH_CTRL_SAPREDISK,
            ///<summary> WIFI AP mode proactively connect wifi module </summary>
            DH_WIFI_CONNECT,
            ///<summary> WIFI AP active disconnect wifi module </summary>
            DH_WIFI_DISCONNECT,
        }

        /// <summary> The result of setting config struct. </summary>
        public struct DEV_SET_RESULT
        {
            /// <summary> Struct type, used to identify the details of large structural </summary>
            public uint dwType;
            /// <summary> Consult the error code. </summary>          
            public ushort wResultCode;
            /// <summary> Whether need to reboot the equipment or not. </summary>          
            public ushort wRebootSign;
            /// <summary> Maintain. </summary>          
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public uint[] dwReserved;
        }

        /// <summary> The structure of network config. CLIENT_GetDevConfig </summary>
        public struct DHDEV_NET_CFG_EX
        {
            /// <summary> Size of the structure itself. </summary>
            public uint dwSize;
            /// <summary> The machine's name. </summary>          
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)] 		
            public string sDevName;			
            /// <summary> The max num of socket connect. </summary>          
            public ushort wTcpMaxConnectNum;	
            /// <summary> TCP service port. </summary>          
            public ushort wTcpPort;        
            /// <summary> UDP service port. </summary>          
            public ushort wUdpPort;        
            /// <summary> HTTP service port. </summary>          
            public ushort wHttpPort;
            /// <summary> Https service port. </summary>          
            public ushort wHttpsPort;
            /// <summary> SSL service port. </summary>          
            public ushort wSslPort;
            /// <summary> The num of network dapters to get. </summary>          
            public Int32 nEtherNetNum;
            /// <summary> Configuration of network topology structure. </summary>          
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)] 			
            public DH_ETHERNET_EX[] stEtherNet;	
            /// <summary> Alarm server. </summary>          
            public DH_REMOTE_HOST struAlarmHost;		
            /// <summary> Log server. </summary>          
            public DH_REMOTE_HOST struLogHost;		
            /// <summary> SMTP server. </summary>          
            public DH_REMOTE_HOST struSmtpHost;		
            /// <summary> MULTI-Cast server. </summary>          
            public DH_REMOTE_HOST struMultiCast;		
            /// <summary> NFS server. </summary>           
            public DH_REMOTE_HOST struNfs;		
            /// <summary> PPPoE server.</summary>                
            public DH_REMOTE_HOST struPppoe;		
            /// <summary> PPPoE IP.</summary>         
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string sPppoeIP;				
            /// <summary> DDNS server.</summary>          
            public DH_REMOTE_HOST struDdns;		
            /// <summary> DDNS host name which corresponds to IP. </summary>          
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string sDdnsHostName;		
            /// <summary> DNS server address.</summary>          
            public DH_REMOTE_HOST struDns;	
            /// <summary> E-Mail properties.</summary>          
            public DH_MAIL_CFG struMail;	
            /// <summary> Reserved.</summary>          
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public byte[] bReserved;	
        }

        /// <summary> Property of alarm input, consulting the num of alarm to decide the number of channel. </summary>
        public struct DH_ALARMIN_CFG_EX
        {
            /// <summary> Type of alarm input:0-low level of trigger, 1-high level of trigger. </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool byAlarmType;
            /// <summary> 0-no alarm, 1-alarm.</summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool byAlarmEn;
            /// <summary> Maintain.</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] byReserved;
            /// <summary> Arming Time on Alarm Detection. </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 42)]
            public DH_TSECT[] stSect;
            /// <summary> This alarm corresponds to alarm output, video alarm, etc.. </summary>
            public DH_MSG_HANDLE_EX struHandle;
        }

        /// <summary> The time of arming.</summary>
        public struct DH_TSECT
        {
            /// <summary> True-enable, False-disable.</summary>
            public bool bEnable;
            /// <summary>
            /// Start and end of an arming window in 24-hour local device time. Hour, minute and
            /// second are separate fields.
            /// </summary>
            public Int32 iBeginHour;
            public Int32 iBeginMin;
            public Int32 iBeginSec;
            public Int32 iEndHour;
            public Int32 iEndMin;
            public Int32 iEndSec;
        }

        /// <summary> Alarm configurations</summary>
        public struct DH_MSG_HANDLE_EX
        {
            /// <summary>
            /// Bitmask of the actions this handler supports. dwActionFlag selects which of them are
            /// active.
            /// </summary>
            public uint dwActionMask;
            /// <summary> The determination method of alarm action. </summary>
            public uint dwActionFlag;
            /// <summary> Alarm output channel. </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] byRelAlarmOut;
            /// <summary> Delay time of alarm output(s). </summary>
            public uint dwDuration;
            /// <summary> Channel modules. </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] byRecordChannel;
            /// <summary> Recording continues time(sec.) after alarm ends. </summary>
            public uint dwRecLatch;
            /// <summary> Snatch manager. </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] bySnap;
            /// <summary> Tour manager. </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] byTour;
            /// <summary> Commnnd document of video. </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public DH_PTZ_LINK[] struPtzLink;
            /// <summary>Tour2.</summary>
            public uint dwEventLatch;
            /// <summary> Wireless alarm output. </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] byRelWIAlarmOut;
            /// <summary> Whether to upload network. </summary>
            public byte bMessageToNet;
            /// <summary> Enable e-mail or not. </summary>
            public byte bMMSEn;
            /// <summary> Times of snatch. </summary>
            public byte bySnapshotTimes;
            /// <summary> Whether to trigger matrix output. </summary>
            public byte bMatrixEn;
            /// <summary> Mask of Video Input Signal to Matrix </summary>
            public uint dwMatrix;
            /// <summary> Whether to enable the log. </summary>
            public byte bLog;
            /// <summary> Snap Time Interval. </summary>
            public byte bSnapshotPeriod;
            /// <summary>Tour3 .</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] byTour2;
            /// <summary>Email Type. 0-text, 1-M-JPEG</summary>  
            public byte byEmailType;
            /// <summary> Max length of e-mail(MB). </summary>
            public byte byEmailMaxLength;
            /// <summary>Max length of e-mail(sec.). </summary>
            public byte byEmailMaxTime;
            /// <summary> Maintain. </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 475)]
            public byte[] byReserved;
        }

        /// <summary> Linkage parameters</summary>
        public struct DH_PTZ_LINK
        {
            /// <summary> Linkage type.</summary>
            public Int32 iType;
            /// <summary> 
            /// When iType is PTZ_LINK_PRESET, iValue is preset point.
            /// When iType is PTZ_LINK_TOUR, iValue is cruise way.
            /// When iType is PTZ_LINK_PATTERN, iValue is track way.
            /// </summary>
            public Int32 iValue;
        }

        /// <summary> Motion detect</summary>
        public struct DH_MOTION_DETECT_CFG
        {
            /// <summary> 0-the channel disables movement detect, 1-enables. </summary>
            public byte byMotionEn;
            /// <summary> Maintain.</summary>
            public byte byReserved;
            /// <summary> The level of sensibility. </summary>
            public ushort wSenseLevel;
            /// <summary> Arranges of moving partition horizontally. </summary>
            public ushort wMotionRow;
            /// <summary>  Arranges of moving partition vertically. </summary>
            public ushort wMotionCol;
            /// <summary> The partition of vertical pixels value can't exceed 22, horizontal value can't exceed 18.  </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public byte[] byDetected;
            /// <summary> Arming time.</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 42)]
            public DH_TSECT[] stSect;
            /// <summary>  Linkage method when alarm is triggered. </summary>
            public DH_MSG_HANDLE_EX struHandle;
        }

        /// <summary> 云台控制命令（扩展）</summary>
        public enum EXTPTZ_ControlType
        {
            /// <summary> 左上 </summary>
            DH_EXTPTZ_LEFTTOP = 0x20,
            /// <summary> 右上 </summary>
            DH_EXTPTZ_RIGHTTOP,
            /// <summary> 左下 </summary>
            DH_EXTPTZ_LEFTDOWN,
            /// <summary> 右下 </summary>
            DH_EXTPTZ_RIGHTDOWN,
            /// <summary> 增加巡航点 </summary>
            DH_EXTPTZ_ADDTOLOOP,
            /// <summary> 删除巡航点 </summary>
            DH_EXTPTZ_DELFROMLOOP,
            /// <summary> 清除巡航 </summary>
            DH_EXTPTZ_CLOSELOOP,
            /// <summary> 开始自动巡航 </summary>
            DH_EXTPTZ_STARTPANCRUISE,
            /// <summary> 停止自动巡航 </summary>
            DH_EXTPTZ_STOPPANCRUISE,
            /// <summary> 设置左边界 </summary>
            DH_EXTPTZ_SETLEFTBORDER,
            /// <summary> 设置右边界 </summary>
            DH_EXTPTZ_SETRIGHTBORDER,
            /// <summary> 开始线扫 </summary>
            DH_EXTPTZ_STARTLINESCAN,
            /// <summary> 停止线扫 </summary>
            DH_EXTPTZ_CLOSELINESCAN,
            /// <summary> 记录开始点 </summary>
            DH_EXTPTZ_SETMODESTART,
            /// <summary> 记录结束点 </summary>
            DH_EXTPTZ_SETMODESTOP,
            /// <summary> 开始轨迹 </summary>
            DH_EXTPTZ_RUNMODE,
            /// <summary> 停止轨迹 </summary>
            DH_EXTPTZ_STOPMODE,
            /// <summary> 轨迹清除 </summary>
            DH_EXTPTZ_DELETEMODE,
            /// <summary> 翻转命令 </summary>
            DH_EXTPTZ_REVERSECOMM,
            /// <summary> 快速定位 </summary>
            DH_EXTPTZ_FASTGOTO,
            /// <summary> 辅助开关开 </summary>
            DH_EXTPTZ_AUXIOPEN,
            /// <summary> 辅助开关关 </summary>
            DH_EXTPTZ_AUXICLOSE,
            /// <summary> 打开球机菜单 </summary>
            DH_EXTPTZ_OPENMENU,
            /// <summary> 关闭球机菜单 </summary>
            DH_EXTPTZ_CLOSEMENU,
            /// <summary> 菜单确认 </summary>
            DH_EXTPTZ_MENUOK,
            /// <summary> 菜单取消 </summary>
            DH_EXTPTZ_MENUCANCEL,
            /// <summary> 菜单上 </summary>
            DH_EXTPTZ_MENUUP,
            /// <summary> 菜单下 </summary>
            DH_EXTPTZ_MENUDOWN,
            /// <summary> 菜单左 </summary>
            DH_EXTPTZ_MENULEFT,
            /// <summary> 菜单右 </summary>
            DH_EXTPTZ_MENURIGHT,
            /// <summary> 报警联动云台操作 </summary>
            DH_EXTPTZ_ALARMHANDLE = 0x40,
            /// <summary> 矩阵切换，矩阵联动球机 </summary>
            DH_EXTPTZ_MATRIXSWITCH,
            /// <summary> 控制灯光和雨刷 </summary>
            DH_EXTPTZ_LIGHTCONTROL,
            /// <summary> 精确定位 </summary>
            DH_EXTPTZ_EXACTGOTO,
            /// <summary> 电子放大倍数归零 </summary>
            DH_EXTPTZ_RESETZERO,
            /// <summary> 让指定坐标的指定点移动到中心 </summary>
            DH_EXTPTZ_MOVE_ABSOLUTELY,
            /// <summary> 控制速度连续移动，不需要 STOP 指令 </summary>
            DH_EXTPTZ_MOVE_CONTINUOUSLY,
            /// <summary> 转到预置点 </summary>
            DH_EXTPTZ_GOTOPRESET,
            /// <summary> 设置当前视野坐标映射范围 </summary>
            DH_EXTPTZ_SET_VIEW_RANGE = 0x49,
            /// <summary> 精确调节焦距 </summary>
            DH_EXTPTZ_FOCUS_ABSOLUTELY,
            /// <summary> 水平扫描 </summary>
            DH_EXTPTZ_HORSECTORSCAN,
            /// <summary> 垂直扫描 </summary>
            DH_EXTPTZ_VERSECTORSCAN,
            /// <summary> 精确调节焦距和变倍 </summary>    
            DH_EXTPTZ_SET_ABS_ZOOMFOCUS,
            /// <summary> 鱼眼 PTZ </summary>            
            DH_EXTPTZ_SET_FISHEYE_EPTZ,
            /// <summary> 新协议方向镜头大小控制 上键 </summary>
            DH_EXTPTZ_UP_TELE = 0x70,
            /// <summary> 下键 </summary>
            DH_EXTPTZ_DOWN_TELE,
            /// <summary> 左键 </summary>
            DH_EXTPTZ_LEFT_TELE,
            /// <summary> 右键 </summary>
            DH_EXTPTZ_RIGHT_TELE,
            /// <summary> 左上 </summary>
            DH_EXTPTZ_LEFTUP_TELE,
            /// <summary> 左下 </summary>
            DH_EXTPTZ_LEFTDOWN_TELE,
            /// <summary> 右上 </summary>
            DH_EXTPTZ_RIGHTUP_TELE,
            /// <summary> 右下 </summary>
            DH_EXTPTZ_RIGHTDOWN_TELE,
            /// <summary> 新协议方向镜头大小控制 上键 </summary>
            DH_EXTPTZ_UP_WIDE,
            /// <summary> 下键 </summary>
            DH_EXTPTZ_DOWN_WIDE,
            /// <summary> 左键 </summary>
            DH_EXTPTZ_LEFT_WIDE,
            /// <summary> 右键 </summary>
            DH_EXTPTZ_RIGHT_WIDE,
            /// <summary> 左上 </summary>
            DH_EXTPTZ_LEFTUP_WIDE,
            /// <summary> 左下 </summary>
            DH_EXTPTZ_LEFTDOWN_WIDE,
            /// <summary> 右上 </summary>
            DH_EXTPTZ_RIGHTUP_WIDE,
            /// <summary> 右下 </summary>
            DH_EXTPTZ_RIGHTDOWN_WIDE,
            /// <summary> 命令类型总数 </summary>
            DH_EXTPTZ_TOTAL,
        }

        /// <summary> PTZ 控制方向</summary>
        public enum PTZ_ControlType
        {
            /// <summary> 上 </summary>
            DH_PTZ_UP_CONTROL = 0,
            /// <summary> 下 </summary>
            DH_PTZ_DOWN_CONTROL,
            /// <summary> 左 </summary>
            DH_PTZ_LEFT_CONTROL,
            /// <summary> 右 </summary>
            DH_PTZ_RIGHT_CONTROL,
            /// <summary> 方向镜头放大 </summary>
            DH_PTZ_ZOOM_ADD_CONTROL,
            /// <summary> 方向镜头缩小 </summary>
            DH_PTZ_ZOOM_DEC_CONTROL,
            /// <summary> 方向聚焦近 </summary>
            DH_PTZ_FOCUS_ADD_CONTROL,
            /// <summary> 方向聚焦远 </summary>
            DH_PTZ_FOCUS_DEC_CONTROL,
            /// <summary> 光圈扩大 </summary>
            DH_PTZ_APERTURE_ADD_CONTROL,
            /// <summary> 光圈缩小 </summary>
            DH_PTZ_APERTURE_DEC_CONTROL,
            /// <summary> 转至预置点 </summary>
            DH_PTZ_POINT_MOVE_CONTROL,
            /// <summary> 预置点设置 </summary>
            DH_PTZ_POINT_SET_CONTROL,
            /// <summary> 预置点删除 </summary>
            DH_PTZ_POINT_DEL_CONTROL,
            /// <summary> 开始巡航 </summary>
            DH_PTZ_POINT_LOOP_CONTROL,
            /// <summary> 灯光雨刷控制 </summary>
            DH_PTZ_LAMP_CONTROL,
            // The names below are used by DahuaPtz and were not declared; each takes the SDK code
            // of the command its caller sends it for (a stop is the start code with dwStop set).
            UP = DH_PTZ_UP_CONTROL, DOWN = DH_PTZ_DOWN_CONTROL, DOWN_LEFT = DH_PTZ_LEFT_CONTROL, DOWN_RIGHT = DH_PTZ_RIGHT_CONTROL,
            LEFT_DOWN = EXTPTZ_ControlType.DH_EXTPTZ_LEFTTOP, RIGHT_DOWN = EXTPTZ_ControlType.DH_EXTPTZ_RIGHTTOP,
            LEFT_UP = EXTPTZ_ControlType.DH_EXTPTZ_LEFTDOWN, RIGHT_UP = EXTPTZ_ControlType.DH_EXTPTZ_RIGHTDOWN, STOP = DH_PTZ_UP_CONTROL,
            ZOOM_ADD = DH_PTZ_ZOOM_ADD_CONTROL, ZOOM_OUT = DH_PTZ_ZOOM_DEC_CONTROL, ZOOM_STOP = DH_PTZ_ZOOM_ADD_CONTROL,
            FOCUS_NEAR = DH_PTZ_FOCUS_ADD_CONTROL, FOCUS_FAR = DH_PTZ_FOCUS_DEC_CONTROL, FOCUS_STOP = DH_PTZ_FOCUS_ADD_CONTROL,
            IRISE_LARGE = DH_PTZ_APERTURE_ADD_CONTROL, IRISE_SAMLL = DH_PTZ_APERTURE_DEC_CONTROL, IRISE_STOP = DH_PTZ_APERTURE_ADD_CONTROL,
            NEXT_TOUR = DH_PTZ_POINT_SET_CONTROL, CLEAR_PIP = DH_PTZ_POINT_MOVE_CONTROL,
            LIGHT_CONTROL_ON = EXTPTZ_ControlType.DH_EXTPTZ_STARTPANCRUISE, LIGHT_CONTROL_OFF = EXTPTZ_ControlType.DH_EXTPTZ_STOPPANCRUISE, AUTO_STOP = EXTPTZ_ControlType.DH_EXTPTZ_STOPPANCRUISE,
            POINT_MOVE_ON = EXTPTZ_ControlType.DH_EXTPTZ_RUNMODE, CLEAR_ALL_RESET_LINE = EXTPTZ_ControlType.DH_EXTPTZ_STARTLINESCAN,
            FRAME_ZOOM = EXTPTZ_ControlType.DH_EXTPTZ_CLOSELINESCAN, FRAME_ZOOM_EXIT = EXTPTZ_ControlType.DH_EXTPTZ_STARTLINESCAN,
        }

        /// <summary>系统能力枚举类型（跟json对应）</summary>
        public enum DH_SYS_ABILITY
        {
            ///<summary>支持动态数量连接</summary>
            ABILITY_DYNAMIC_CONNECT = 1,
            /// <summary> 系统支持的水印配置功能,对应结构体为 CFG_WATERMARK_INFO </summary>
            ABILITY_WATERMARK_CFG = 17,
            /// <summary> 系统支持的无线配置功能,对应结构体为 CFG_WLAN_INFO </summary>
            ABILITY_WIRELESS_CFG = 18,
            /// <summary> 设备模块详细信息,对应结构体为 DH_DEVALL_INFO </summary>
            ABILITY_DEVALL_INFO = 26,
            /// <summary> 查卡功能,对应结构体为 DH_QUERY_ABILITY_INFO </summary>
            ABILITY_CARD_QUERY = 0x0100,
            /// <summary> 多画面预览,对应结构体为 DH_MULTIPLAY_ABILITY </summary>
            ABILITY_MULTIPLAY = 0x0101,
            /// <summary> 现场快速查询配置,对应结构体为 CFG_QUICKRECORDSET_INFO </summary>
            ABILITY_QUICK_QUERY_CFG = 0x0102,
            /// <summary> 支持红外能力,对应结构体为 DH_IR_ABILITY_INFO </summary>
            ABILITY_INFRARED = 0x0121,
            /// <summary> 支持的触发录像模式,对应结构体为 DH_TRIGGERMODE_ABILITY_INFO </summary>
            ABILITY_TRIGGER_MODE = 0x0131,
            /// <summary> 用以判断设备是否支持分区功能,对应结构体为 DH_DISKSUBAREA_ABILITY_INFO </summary>
            ABILITY_DISK_SUBAREA = 0x0141,
            /// <summary> 支持的 DSP 规格配置能力集,对应结构体为 DH_DSP_ENCODECAP_ABILITY </summary>
            ABILITY_DSP_CFG = 0x0151,
            /// <summary> 多媒体平台能力集,对应结构体为 DH_STREAM_MEDIA_ABILITY </summary>
            ABILITY_STREAM_MEDIA = 0x0161,
            /// <summary> 智能跟踪仪能力,对应结构体为 DH_INTELLI_TRACKER_ABILITY </summary>
            ABILITY_INTELLI_TRACKER = 0x0171,
        }

        /// <summary> Enumerated type</summary>
        [Flags]
        public enum Resolution
        {
            /// <summary> 
            ///NONE 
            /// </summary>
            IMAGE_SIZE_NONE = 0x00,

            /// <summary> 
            ///D1
            /// </summary>
            [ResolutionAttribute(Pal="704x576",Ntsc="704x480")]
            IMAGE_SIZE_D1 = 0x1,

            /// <summary> 
            ///HD1
            /// </summary>
            [ResolutionAttribute(Pal="352x576",Ntsc="352x480")]
            IMAGE_SIZE_HD1 = 0x2,

            /// <summary> 
            ///BCIF
            /// </summary>
            [ResolutionAttribute(Pal="704x288",Ntsc="704x240")]
            IMAGE_SIZE_BCIF = 0x4,

            /// <summary> 
            ///CIF
            /// </summary>
            [ResolutionAttribute(Pal="352x288",Ntsc="352x240",Name="CIF")]
            IMAGE_SIZE_CIF = 0x8,

            /// <summary> 
            ///QCIF
            /// </summary>
            [ResolutionAttribute(Pal="176x144",Ntsc="176x120",Name="QCIF")]
            IMAGE_SIZE_QCIF = 0x10,

            /// <summary> 
            ///VGA
            /// </summary>
            [ResolutionAttribute(Pal="640x480",Ntsc="640x480")]
            IMAGE_SIZE_VGA = 0x20,

            /// <summary> 
            ///QVGA
            /// </summary>
            [ResolutionAttribute(Pal="320x240",Ntsc="320x240")]
            IMAGE_SIZE_QVGA = 0x40,

            /// <summary> 
            ///SVCD
            /// </summary>
             [ResolutionAttribute(Pal="480x480",Ntsc="480x480")]
            IMAGE_SIZE_SVCD = 0x80,

            /// <summary> 
            ///QQVGA
            /// </summary>
             [ResolutionAttribute(Pal="160x128",Ntsc="160x128")]
            IMAGE_SIZE_QQVGA = 0x100,

            /// <summary> 
            ///SVGA
            /// </summary>
             [ResolutionAttribute(Pal="800x592",Ntsc="800x592")]
            IMAGE_SIZE_SVGA = 0x200,

            /// <summary> 
            ///XVGA
            /// </summary>
             [ResolutionAttribute(Pal="1024x768",Ntsc="1024x768")]
            IMAGE_SIZE_XVGA = 0x400,

            /// <summary> 
            ///WXGA
            /// </summary>
             [ResolutionAttribute(Pal="1280x800",Ntsc="1280x800")]
            IMAGE_SIZE_WXGA = 0x800,

            /// <summary> 
            ///SXGA
            /// </summary>
             [ResolutionAttribute(Pal="1280x1024",Ntsc="1280x1024")]
            IMAGE_SIZE_SXGA = 0x1000,

            /// <summary> 
            ///WSXGA
            /// </summary>
             [ResolutionAttribute(Pal="1600x1024",Ntsc="1600x1024")]
            IMAGE_SIZE_WSXGA = 0x2000,

            /// <summary> 
            ///UXGA
            /// </summary>
             [ResolutionAttribute(Pal="1600x1200",Ntsc="1600x1200")]
            IMAGE_SIZE_UXGA = 0x4000,

            /// <summary> 
            ///WUXGA
            /// </summary>
             [ResolutionAttribute(Pal="1920x1200",Ntsc="1920x1200")]
            IMAGE_SIZE_WUXGA = 0x8000,

            /// <summary> 
            ///LTF
            /// </summary>
             [ResolutionAttribute(Pal="240x192",Ntsc="240x192")]
            IMAGE_SIZE_LTF = 0x10000,

            /// <summary> 
            ///720
            /// </summary>
             [ResolutionAttribute(Pal="1280x720",Ntsc="1280x720")]
            IMAGE_SIZE_720 = 0x20000,

            /// <summary> 
            ///1080
            /// </summary>
             [ResolutionAttribute(Pal="1920x1080",Ntsc="1920x1080")]
            IMAGE_SIZE_1080 = 0x40000,

            /// <summary> 
            ///1_3M
            /// </summary>
             [ResolutionAttribute(Pal="1280x960",Ntsc="1280x960")]
            IMAGE_SIZE_1_3M = 0x80000,

            /// <summary> 
            ///2M
            /// </summary>
             [ResolutionAttribute(Pal="1872x1408",Ntsc="1872x1408")]
            IMAGE_SIZE_2M = 0x100000,

            /// <summary> 
            ///5M
            /// </summary>
             [ResolutionAttribute(Pal="3744x1408",Ntsc="3744x1408")]
            IMAGE_SIZE_5M = 0x200000,

            /// <summary> 
            ///3M
            /// </summary>
             [ResolutionAttribute(Pal="2048x1536",Ntsc="2048x1536")]
            IMAGE_SIZE_3M = 0x400000,

            /// <summary> 
            ///5_0M
            /// </summary>
             [ResolutionAttribute(Pal="2432x2048",Ntsc="2432x2048")]
            IMAGE_SIZE_5_0M = 0x800000,

            /// <summary> 
            ///1_2M
            /// </summary>
             [ResolutionAttribute(Pal="1216x1024",Ntsc="1216x1024")]
            IMAGE_SIZE_1_2M = 0x1000000,
            /// <summary> 
            ///1408_1024M
            /// </summary>
             [ResolutionAttribute(Pal="1408x1024",Ntsc="1408x1024")]
            IMAGE_SIZE_1408_1024M = 0x2000000,

            /// <summary> 
            ///8M 3296x2472
            /// </summary>
             [ResolutionAttribute(Pal="3296x2472",Ntsc="3296x2472")]
            IMAGE_SIZE_8M = 0x4000000,

            /// <summary> 
            ///2560_1920M
            /// </summary>
             [ResolutionAttribute(Pal="2560x1920",Ntsc="2560x1920")]
            IMAGE_SIZE_2560_1920M = 0x8000000,
            
            /// <summary> 
            ///960H
            /// </summary>
             [ResolutionAttribute(Pal="960x576",Ntsc="960x480")]
            IMAGE_SIZE_960H = 0x10000000,

            /// <summary> 
            ///960_720
            /// </summary>
             [ResolutionAttribute(Pal="960x720",Ntsc="960x720")]
            IMAGE_SIZE_960_720 = 0x20000000,        
        }

        /// <summary> Configurations of encode</summary>
        public struct CFG_VIDEOENC_OPT
        {
            /// <summary>Whether to modify the channel video input setting</summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool abVideoEnable;
            /// <summary> Whether to change the method of bit rate control option set method</summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool abAudioEnable;
            /// <summary> Whether to change whether capture option settings</summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool abSnapEnable;
            /// <summary> Whether to change whether to combine audio channels</summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool abAudioAdd;
            /// <summary> Whether to change the audio encoding</summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool abAudioFormat;
            /// <summary> Whether the channel enabled video data</summary>
            public bool bVideoEnable;
            /// <summary> Configuration video encoding</summary>
            public CFG_VIDEO_FORMAT stuVideoFormat;
            /// <summary> Whether the channel enabled audio</summary>
            public bool bAudioEnable;
            /// <summary> Whether the Snap enabled</summary>
            public bool bSnapEnable;
            /// <summary> Audio encoding to join in channel</summary>
            public bool bAudioAddEnable;
            /// <summary> Audio coding</summary>
            public CFG_AUDIO_ENCODE_FORMAT stuAudioFormat;   
        }

        /// <summary> Video blocking</summary>
        public struct CFG_COVER_INFO
        {
            /// <summary> Whether to modify the blocking mode or not </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool abBlockType;
            /// <summary> Whether to modify the encoding or not </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool abEncodeBlend;
            /// <summary> Whether to modify the pre-document is mixed </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool abPreviewBlend;
            /// <summary> Rectangle coordinate values, to a scale of 8192 </summary> 
            public CFG_RECT stuRect;
            /// <summary> Shelter color </summary>
            public CFG_RGBA stuColor;
            /// <summary> Blocking mode: 0-black, 1-mosaic </summary>
            public Int32 nBlockType;
            /// <summary> Whether overlap encoded: 1-superimposed, 0-not superimposed </summary>
            public Int32 nEncodeBlend;
            /// <summary> Whether blocking document is mixed: 1-Blend, 0-Not </summary>
            public Int32 nPreviewBlend;
        }

        /// <summary> Detected area parameter</summary>
        public struct CFG_DETECT_REGION
        {
            /// <summary> Detection area ID </summary>
            public Int32 nRegionID;
            /// <summary> Detection area name </summary>
            [MarshalAs(UnmanagedType.ByValTStr , SizeConst = 64)]
            public string szRegionName;
            /// <summary> Alarm threshold </summary> 
            public Int32 nThreshold;
            /// <summary> Alarm Sensitivity </summary>
            public Int32 nSenseLevel;
            /// <summary> Detected sub areas of row </summary>
            public Int32 nMotionRow;
            /// <summary> Detected sub areas of cols </summary> 
            public Int32 nMotionCol;
            /// <summary> Detection Area (also alarm): 0-Non-test area; 1-test area </summary>
            [MarshalAs(UnmanagedType.ByValArray , SizeConst = 1024)]
            public byte[] byRegion;
        }

        /// <summary> Video cover configuration structure </summary>
        public struct CFG_VIDEO_COVER
        {
            /// <summary> Pieces of cover system support (same for each channel) </summary>
            public Int32 nTotalBlocks;
            /// <summary> System cover the number of blocks supported (channel support may be different) </summary>
            public Int32 nCurBlocks;
            /// <summary> Cover the configuration of the area </summary>
            [MarshalAs(UnmanagedType.ByValArray , SizeConst = 16)]
            public CFG_COVER_INFO[] stuCoverBlock;
        };

        /// <summary> Title displayed overlay parameters </summary> 
        public struct CFG_OSD_INFO
        {
            /// <summary> go to display overlay </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool abShowEnable;
            /// <summary> Title color </summary>
            public CFG_RGBA stuFrontColor;
            /// <summary> Title Background </summary> 
            public CFG_RGBA stuBackColor;
            /// <summary> Where the display </summary>
            public CFG_RECT stuRect;
            /// <summary> Whether or not to overlay display </summary>
            public bool bShowEnable;
        }

        /// <summary> Encoded structure </summary>
        public struct CFG_ENCODE_INFO
        {
            /// <summary> Channel No.,(from 1,from 0 in structure) </summary>
            public Int32 nChannelID;
            /// <summary> Channel Name </summary>
            [MarshalAs(UnmanagedType.ByValTStr , SizeConst = 64)]
            public string szChnName;
            /// <summary> Accepting channel configuration of main stream </summary>
            [MarshalAs(UnmanagedType.ByValArray , SizeConst = 3)]
            public CFG_VIDEOENC_OPT[] stuMainStream;
            /// <summary> Accepting channel configuration of vice stream </summary>
            [MarshalAs(UnmanagedType.ByValArray , SizeConst = 3)]
            public CFG_VIDEOENC_OPT[] stuExtraStream;
            /// <summary> Accepting channel configuration of capture stream  </summary>
            [MarshalAs(UnmanagedType.ByValArray , SizeConst = 3)]
            public CFG_VIDEOENC_OPT[] stuSnapStream;
            /// <summary> Blocking ability </summary>
            public uint dwCoverAbilityMask;	
            /// <summary> Initiatve of cover </summary>
            public uint dwCoverEnableMask;
            /// <summary> Blocking configuration </summary>
            public CFG_VIDEO_COVER stuVideoCover;
            /// <summary> Channel name OSD overlay option </summary>
            public CFG_OSD_INFO	stuChnTitle;
            /// <summary> Time title OSD Overlay option </summary>
            public	CFG_OSD_INFO stuTimeTitle;
            /// <summary> Configuration</summary>
            public CFG_COLOR_INFO stuVideoColor;
            /// <summary> The audio format used by a single scene </summary>
            public CFG_AUDIO_FORMAT emAudiotFormat;
            /// <summary> Display protocol version number </summary>
            public Int32 nProtocolVer;
        }

        /// <summary> Test area structure </summary>
        public struct CFG_RECT
        {
            /// <summary> Coordinate of left scale8192</summary>
            public Int32 nLeft;
            /// <summary> Coordinate of top scale8192</summary>
            public Int32 nTop;
            /// <summary> Coordinate of right scale8192</summary>
            public Int32 nRight;
            /// <summary> Coordinate of bottom scale8192</summary>
            public Int32 nBottom;
        }

        /// <summary>RGBA color </summary>
        public struct CFG_RGBA
        {
            /// <summary> Red </summary>
            public Int32 nRed;
            /// <summary> Green </summary>
            public Int32 nGreen;
            /// <summary> Blue </summary>
            public Int32 nBlue;
            /// <summary> Transparency </summary>
            public Int32 nAlpha;
        }

        /// <summary> Audio and video parameters </summary>
        public struct CFG_COLOR_INFO
        {
            ///<summary> Brightness </summary>
            public Int32 nBrightness; 
            ///<summary> Contrast </summary>
            public Int32 nContrast;      
            ///<summary> Saturation </summary>
            public Int32 nSaturation;  
            ///<summary> Hue </summary>
            public Int32 nHue;               
            ///<summary> Sided pass auto gain </summary>
            public Int32 nGain;             
            ///<summary> Whether manual setting </summary>
            public Int32 nGainEn;      
        }

        ///<summary> Other switch </summary>
        public struct CFG_ALARM_MSG_HANDLE
        {
            /// <summary> Whether trigger alarm acress the channel module (MAX=42*8) </summary>
            [MarshalAs(UnmanagedType.ByValArray , SizeConst = 42)]
            public byte[] flags;
            /// <summary> Corresponding to the number of bits the number of valid flags alarm </summary>
            public Int32 nChannelCount;
            /// <summary> Alarm out number </summary> 
            public Int32 nAlarmOutCount;
            /// <summary> Alarm channel recording flag (system can support up to 128 road, the first bit of dwRecordMask [0] representative of all 32 The first road) </summary>
            [MarshalAs(UnmanagedType.ByValArray , SizeConst = 16)]
            public uint[] dwRecordMask;
            ///<summary>Whether alarm trigger channel recording-enabled</summary> 
            [MarshalAs(UnmanagedType.Bool)]
            public bool bRecordEnable;
            /// <summary> Alarm alarm delay time record of each channel, the millisecond </summary> 
            public Int32 nRecordLatch;
            /// <summary> Alarm output channel (the first byte [0] and the 32 shows the first road resolution) </summary>   
            [MarshalAs(UnmanagedType.ByValArray , SizeConst = 16)]
            public uint[] dwAlarmOutMask;
            /// <summary> Whether to turn on the trigger alarm output </summary>
            [MarshalAs(UnmanagedType.Bool)]
            public bool bAlarmOutEn;			
            /// <summary> Alarm output channel time, the millisecond </summary>  
            public Int32 nAlarmOutLatch;
            ///<summary> Alarm output channel (the first byte [0] and the 32 shows the first road resolution) </summary>
            [MarshalAs(UnmanagedType.ByValArray , SizeConst = 16)]
            public uint[] dwExAlarmOutMask;
            /// <summary> Whether enable the extension of the output channel alarm </summary>
            [MarshalAs(UnmanagedType.Bool)]
            public bool bExAlarmOutEn;
            /// <summary> PTZ link mode (The first byte [0] and the 32 shows the first road which the resolution) </summary>
            [MarshalAs(UnmanagedType.ByValArray , SizeConst = 256)]
            public CFG_PTZ_LINK[] stuPtzLink;
            /// <summary> Whether the triggering PTZ linkage operation </summary> 
            [MarshalAs(UnmanagedType.Bool)]
            public bool bPtzLinkEn;
            /// <summary> Follow the tour way (the first byte [0] and the 32 shows the first road which the resolution) </summary>
            [MarshalAs(UnmanagedType.ByValArray , SizeConst = 16)]
            public uint[] dwTourMask;
            /// <summary> Whether enable trigger tour </summary>
            [MarshalAs(UnmanagedType.Bool)]
            public bool bTourEnable;
            /// <summary> Follow the link snapshot mode (the first byte [0] and the 32 shows the first road which the resolution ) </summary>
            [MarshalAs(UnmanagedType.ByValArray , SizeConst = 16)]
            public uint[] dwSnapshot;
            /// <summary> Whether to enable trigger snatch operation </summary>
            [MarshalAs(UnmanagedType.Bool)]
            public bool bSnapshotEn;
            /// <summary> Capture interval, in seconds; 0 shows capture the continuous operation </summary>
            public Int32 nSnapshotPeriod;
            /// <summary> Times of snap shoot, ntime </summary>
            public Int32 nSnapshotTimes;
            /// <summary> Whether to enable trigger prompts </summary>
            [MarshalAs(UnmanagedType.Bool)]
            public bool bTipEnable;
            /// <summary> Whether triggered to send mail </summary>
            [MarshalAs(UnmanagedType.Bool)]
            public bool bMailEnable;
            /// <summary> Whether sending messages to triggered network </summary>
            [MarshalAs(UnmanagedType.Bool)]
            public bool bMessageEnable;
            /// <summary> Maintained </summary>
            [MarshalAs(UnmanagedType.ByValArray , SizeConst = 334648)]
            public byte[] filler;
        }

        /// <summary> Alarm Input digital channel extension configuration </summary> 
        public struct CFG_ALARMIN_INFO
        {
            /// <summary> Analog alarm channel ID </summary>
            public Int32 nChannelID;				
            /// <summary> Alarm enabled </summary>
            public bool bEnable;					
            /// <summary> IO port name </summary>
            [MarshalAs(UnmanagedType.ByValTStr , SizeConst = 64)]
            public string szChnName;			
            /// <summary> Alarming typesenum AlarmPort_Output_Level|AlarmPort_Pulse|AlarmPort_Print|AlarmPort_YunTai|AlarmPort_Video|AlarmPort_Alarmin|AlarmPort_TvAdjust|AlarmPort_Other|AlarmPort_AlarmSnap </summary>
            public Int32 nAlarmType;
            /// <summary> Alarm event handling </summary>
            public CFG_ALARM_MSG_HANDLE stuEventHandler;		
            /// <summary> Enforement Time Segment</summary>
            [MarshalAs(UnmanagedType.ByValArray , SizeConst = 42)]
            public CFG_TIME_SECTION[] stuTimeSection;
            /// <summary> Whether to use the custom set alarm zones </summary>
            public bool abDevID;	
            /// <summary> Network keyboard ID numbers </summary>
            [MarshalAs(UnmanagedType.ByValTStr , SizeConst = 128)]
            public string szDevID;	
            /// <summary> Network keyboard/vicious alarm location </summary>
            public Int32 nPole;
            /// <summary> Sensitivity configuration alarm input  0：low； 1：medium； 2：high  </summary>
            public Int32 emSense;
            /// <summary> Manual control input 1 for the currently allowed to configure; 0 showing cannot be configured </summary>
            public Int32 emCtrl;
            /// <summary> Alarm input to confirm the delay, as millisecond </summary>
            public Int32 nDisDelay;
            /// <summary> Configuration of alarm input area fortification type:0：immediate alarm, 1：enter the delay zone, 2： go out delay zone,3：24 hours alarm,4：close </summary>
            public Int32 emDefenceAreaType;
            /// <summary>  Dealy processing </summary>
            public Int32 nEnableDelay;
            /// <summary> Alarm sending same slot representative slot currently is not being used </summary>
            public Int32 nSlot;
            /// <summary> Alarm input the user to switch a level; 1 effictive，always close when 0 </summary>
            public Int32 nLevel1;
            /// <summary> Alarm input to determine whether the use of user-level switch 2 , false: use level 1, which is the hardware trigger level, true: use level 2. </summary>
            [MarshalAs(UnmanagedType.U1)]
            public bool abLevel2;
            /// <summary> Properties level 2, the higher the circuit of multi-level alarm priorities, the greater the value of the current level </summary>
            public Int32 nLevel2;
        }

        /// <summary>Query capability collection, and the enumeration value of NET_DEV_ABILITY_TYPE corresponding relationship </summary>
        public enum GetDevCapsType
        {
            ///<summary> Query the electric sequence power consumption via control chains </summary>                        
            NET_DEV_CAP_SEQPOWER = 1,
            /// <summary> Media configuration </summary>            
            NET_ENCODE_CFG_CAPS,
            /// <summary> The fish-eye camera configuration </summary>            
            NET_VIDEOIN_FISHEYE_CAPS,
            /// <summary> Composite function </summary>            
            NET_COMPOSITE_CAPS,
            /// <summary> Moving detection </summary>            
            NET_VIDEO_DETECT_CAPS,
        }

        /// <summary> Video color configuration of a channel</summary>
        public struct AV_CFG_ChannelVideoColor : IInitializable
        {
            /// <summary>size</summary>
            public Int32 nStructSize;
            /// <summary>time period number</summary>
            public Int32 nColorNum;
            /// <summary>Configuration of all of the time periods. %AV_CFG_VIDEO_COLOR_N=24</summary>
            [MarshalAs(UnmanagedType.ByValArray , SizeConst = 24)]
            public AV_CFG_VideoColor[] stuColor;

            /// <summary>
            /// Must run before marshalling. The native side reads nStructSize from the outer struct
            /// and from each of the 24 entries, and a null stuColor array would make StructureToPtr
            /// throw.
            /// </summary>
            public void Init()
            {
                // this works because Init is called on a variable, not on a copy.
                this.nStructSize = Marshal.SizeOf(typeof(AV_CFG_ChannelVideoColor));
                this.stuColor = new AV_CFG_VideoColor[24];
                // 24 must match the SizeConst on stuColor.
                for (Int32 i = 0; i < 24; ++i)
                {
                    this.stuColor[i].Init();
                }
            }
        }

        /// <summary> Configuration information of video parameters in a certain period of time</summary>
        public struct AV_CFG_VideoColor : IInitializable
        {
            /// <summary>size</summary>
            public Int32 nStructSize;
            /// <summary>time</summary>
            public AV_CFG_TimeSection stuTimeSection;
            /// <summary>brightness</summary>
            public Int32 nBrightness;
            /// <summary>contrast</summary>
            public Int32 nContrast;
            /// <summary>saturation</summary>
            public Int32 nSaturation;
            /// <summary>hue</summary>
            public Int32 nHue;
            /// <summary>gamma</summary>
            public Int32 nGamma;

            /// <summary>
            /// Sets this struct's size and the nested time section's size. The parser checks both.
            /// </summary>
            public void Init()
            {
                this.nStructSize = Marshal.SizeOf(typeof(AV_CFG_VideoColor));
                this.stuTimeSection.Init();
            }
        }

        /// <summary> Information of a time period</summary>
        public struct AV_CFG_TimeSection : IInitializable
        {
            /// <summary>size</summary>
            public Int32 nStructSize;
            /// <summary>Configure the use of time information, to the nSchemeTimeInfoIndex as index </summary>
            public Int32 nMask;
            /// <summary>hours </summary>
            public Int32 nBeginHour;
            /// <summary> minutes </summary>
            public Int32 nBeginMinute;
            /// <summary> second </summary>
            public Int32 nBeginSecond;
            /// <summary> hours </summary>
            public Int32 nEndHour;
            /// <summary> minutes </summary>
            public Int32 nEndMinute;
            /// <summary> second</summary>
            public Int32 nEndSecond;

            public void Init()
            {
                this.nStructSize = Marshal.SizeOf(typeof(AV_CFG_TimeSection));
            }
        }

        ///<summary> Time period of the structure</summary>
        public struct CFG_TIME_SECTION
        {
            ///<summary> Recording mark 1-recording</summary> 
            public uint dwRecordMask;		
            /// <summary> Start time</summary>
            public Int32 nBeginHour;			
            /// <summary> Start minute</summary>
            public Int32 nBeginMin;				
            /// <summary> Start seconds</summary>
            public Int32 nBeginSec;				
            /// <summary> End of hours</summary>
            public Int32 nEndHour;				
            /// <summary> End minute</summary>
            public Int32 nEndMin;					
            /// <summary> End seconds</summary>
            public Int32 nEndSec;				
        }

        /// <summary> Alarm callback message types</summary>
        public enum CALLBACK_TYPE
        {
            /// <summary> External alarm</summary>
            DH_ALARM_ALARM_EX = 0x2101,
            /// <summary> Motion detection alarm</summary>
            DH_MOTION_ALARM_EX = 0x2102,
            /// <summary> Video loss alarm</summary>
            DH_VIDEOLOST_ALARM_EX = 0x2103,
            /// <summary> Camera masking alarm</summary>
            DH_SHELTER_ALARM_EX = 0x2104,
            /// <summary> Audio detection alarm</summary>
            DH_SOUND_DETECT_ALARM_EX = 0x2105,
            /// <summary> HDD full alarm</summary>
            DH_DISKFULL_ALARM_EX = 0x2106,
            /// <summary> HDD error alarm</summary>
            DH_DISKERROR_ALARM_EX = 0x2107,
            /// <summary> Encoder alarm</summary>
            DH_ENCODER_ALARM_EX = 0x2108,
            /// <summary> Reboot event</summary>
            DH_REBOOT_EVENT_EX = 0x2109,
            /// <summary> Urgency alarm</summary>
            DH_URGENCY_ALARM_EX = 0x210A,
            /// <summary> Config result event</summary>
            DH_CONFIG_RESULT_EVENT_EX = 0x3000,
        }

        /// <summary> Motion detection configuration</summary>
        public struct CFG_MOTION_INFO
        {
            /// <summary> Channel ID</summary>
            public Int32 nChannelID;
            /// <summary> Enabled</summary>
            public bool bEnable;
            /// <summary> Sensitivity</summary>
            public Int32 nSenseLevel;
            /// <summary> Rows of the detection grid</summary>
            public Int32 nMotionRow;
            /// <summary> Columns of the detection grid</summary>
            public Int32 nMotionCol;
            /// <summary> Detection grid</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1024)]
            public byte[] byRegion;
            /// <summary> Alarm event handling</summary>
            public CFG_ALARM_MSG_HANDLE stuEventHandler;
            /// <summary> Arming time</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 42)]
            public CFG_TIME_SECTION[] stuTimeSection;
            /// <summary> Protocol version</summary>
            public Int32 nVersion;
            /// <summary>
            /// Flags that the matching ratio or sense field beside it holds a value.
            /// </summary>
            public bool bSenseLevelEn;
            public bool bVRatioEn;
            public Int32 nVolumeRatio;
            public bool bSRatioEn;
            public Int32 nSubRatio;
            /// <summary> Whether the window configuration is valid</summary>
            public bool abWindow;
            /// <summary> Window count</summary>
            public Int32 nWindowCount;
            /// <summary> Detection windows</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public CFG_MOTION_WINDOW[] stuWindows;
            /// <summary> Whether the region configuration is valid</summary>
            public bool abDetectRegion;
            /// <summary> Region count</summary>
            public Int32 nRegionCount;
            /// <summary> Detection regions</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public CFG_DETECT_REGION[] stuRegion;
        }

        /// <summary> Motion detection window</summary>
        public struct CFG_MOTION_WINDOW
        {
            /// <summary> Threshold</summary>
            public Int32 nThreshold;
            /// <summary> Sensitivity</summary>
            public Int32 nSensitive;
            /// <summary> Window rectangle</summary>
            public CFG_RECT stuWindow;
        }

        /// <summary> PTZ linkage</summary>
        public struct CFG_PTZ_LINK
        {
            /// <summary> Link type</summary>
            public CFG_LINK_TYPE emType;
            /// <summary> Link value</summary>
            public Int32 nValue;
        }

        /// <summary> Camera masking (tampering) configuration</summary>
        public struct CFG_SHELTER_INFO
        {
            /// <summary> Channel ID</summary>
            public Int32 nChannelID;
            /// <summary> Enabled</summary>
            public bool bEnable;
            /// <summary> Sensitivity</summary>
            public Int32 nSenseLevel;
            /// <summary> Alarm event handling</summary>
            public CFG_ALARM_MSG_HANDLE stuEventHandler;
            /// <summary> Arming time</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 42)]
            public CFG_TIME_SECTION[] stuTimeSection;
        }

        /// <summary> Channel configuration</summary>
        public struct DHDEV_CHANNEL_CFG
        {
            /// <summary> Structure size</summary>
            public uint dwSize;
            /// <summary> Channel name</summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string szChannelName;
            /// <summary> Main stream encoding options</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public DH_VIDEOENC_OPT[] stMainVideoEncOpt;
            /// <summary> Assistant stream encoding options</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public DH_VIDEOENC_OPT[] stAssiVideoEncOpt;
            /// <summary> Color settings</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public DH_COLOR_CFG[] stColorCfg;
            /// <summary> Time OSD</summary>
            public DH_ENCODE_WIDGET stTimeOSD;
            /// <summary> Channel OSD</summary>
            public DH_ENCODE_WIDGET stChannelOSD;
            /// <summary> Blind areas</summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public DH_ENCODE_WIDGET[] stBlindEnable;
            /// <summary> Blind area enabled</summary>
            public byte byBlindEnable;
            /// <summary>
            /// Padding that keeps the native struct's 4-byte alignment after byBlindEnable.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] byReserved;
        }

        /// <summary> Network configuration</summary>
        public struct DHDEV_NET_CFG
        {
            /// <summary>
            /// Older, two-adapter form of the network config. None of the read or write overloads
            /// here use it.
            /// </summary>
            public uint dwSize;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string sDevName;
            public ushort wTcpMaxConnectNum;
            public ushort wTcpPort;
            public ushort wUdpPort;
            public ushort wHttpPort;
            public ushort wHttpsPort;
            public ushort wSslPort;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public DH_ETHERNET[] stEtherNet;
            public DH_REMOTE_HOST struAlarmHost;
            public DH_REMOTE_HOST struLogHost;
            public DH_REMOTE_HOST struSmtpHost;
            public DH_REMOTE_HOST struMultiCast;
            public DH_REMOTE_HOST struNfs;
            public DH_REMOTE_HOST struPppoe;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string sPppoeIP;
            public DH_REMOTE_HOST struDdns;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string sDdnsHostName;
            public DH_REMOTE_HOST struDns;
            public DH_MAIL_CFG struMail;
        }

        /// <summary> OEM information</summary>
        public struct DHDEV_OEM_INFO
        {
            /// <summary> Vendor</summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szVendor;
            /// <summary> Type</summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szType;
            /// <summary>
            /// Reserved tail that keeps the native size.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
            public byte[] reserved;
        }

        /// <summary> Device system attributes</summary>
        public struct DHDEV_SYSTEM_ATTR_CFG
        {
            /// <summary>
            /// Native struct size. The SDK fills it on read.
            /// </summary>
            public uint dwSize;
            /// <summary> Version information</summary>
            public DH_VERSION_INFO stVersion;
            /// <summary> DSP capability</summary>
            public DH_DSP_ENCODECAP stDspEncodeCap;
            /// <summary> Serial number</summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 48)]
            public string szDevSerialNo;
            /// <summary> Device type</summary>
            public byte byDevType;
            /// <summary> Device type name</summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string szDevType;
            /// <summary>
            /// Hardware counts and display flags as single bytes, in native order. Their layout,
            /// not their names, decides which device value lands where.
            /// </summary>
            public byte byVideoCaptureNum;
            public byte byAudioCaptureNum;
            public byte byTalkInChanNum;
            public byte byTalkOutChanNum;
            public byte byDecodeChanNum;
            public byte byAlarmInNum;
            public byte byAlarmOutNum;
            public byte byNetIONum;
            public byte byUsbIONum;
            public byte byIdeIONum;
            public byte byComIONum;
            public byte byLPTIONum;
            public byte byVgaIONum;
            public byte byIdeControlNum;
            public byte byIdeControlType;
            public byte byCapability;
            public byte byMatrixOutNum;
            public byte byOverWrite;
            public byte byRecordLen;
            public byte byStartChanNo;
            public ushort wDevNo;
            public byte byVideoStandard;
            public byte byDateFormat;
            public byte byDateSprtr;
            public byte byTimeFmt;
            public byte byReserved;
        }

        /// <summary> Audio format</summary>
        public enum DH_AUDIO_FORMAT
        {
            /// <summary>
            /// Audio codec ids as the native SDK numbers them.
            /// </summary>
            AUDIO_FORMAT_G711A = 0,
            AUDIO_FORMAT_PCM = 1,
            AUDIO_FORMAT_G711U = 2,
            AUDIO_FORMAT_AMR = 3,
            AUDIO_FORMAT_AAC = 4,
        }

        /// <summary> Color settings of a time period</summary>
        public struct DH_COLOR_CFG
        {
            /// <summary>
            /// Time window in which these color values apply, followed by raw byte levels.
            /// </summary>
            public DH_TSECT stSect;
            public byte byBrightness;
            public byte byContrast;
            public byte bySaturation;
            public byte byHue;
            public byte byGainEn;
            public byte byGain;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] byReserved;
        }

        /// <summary> Device functions</summary>
        public enum DH_DEVICE_FUNCTION
        {
            /// <summary>
            /// Bit indexes into DH_DEV_ENABLE_INFO.IsFucEnable. Order defines each value, so
            /// entries may only be appended.
            /// </summary>
            EN_FTP = 0,
            EN_SMTP,
            EN_NTP,
            EN_AUTO_MAINTAIN,
            EN_VIDEO_COVER,
            EN_AUTO_REGISTER,
            EN_DHCP,
            EN_UPNP,
            EN_COMM_SNIFFER,
            EN_NET_SNIFFER,
            EN_BURN,
            EN_VIDEO_MATRIX,
            EN_AUDIO_DETECT,
            EN_STORAGE_STATION,
            EN_IPSSEARCH,
            EN_SNAP,
            EN_DEFAULTNIC,
            EN_SHOWQUALITY,
            EN_CONFIG_IMEXPORT,
            EN_LOG,
            EN_SCHEDULE,
            EN_NETWORK_TYPE,
            EN_MARK_IMPORTANTRECORD,
            EN_ACFCONTROL,
            EN_MULTIASSIOPTION,
            EN_DAVINCIMODULE,
            EN_GPS,
            EN_MULTIETHERNET,
            EN_LOGIN_ATTRIBUTE,
            EN_RECORD_GENERAL,
            EN_JSON_CONFIG,
            EN_HIDE_FUNCTION,
            EN_DISK_DAMAGE,
            EN_PLAYBACK_SPEED_CTRL,
            EN_HOLIDAYSCHEDULE,
            EN_FETCH_MONEY_TIMEOUT,
            EN_BACKUP_VIDEO_FORMAT,
            EN_QUERY_DISK_TYPE,
            EN_CONFIG_DISPLAY_OUTPUT,
            EN_SUBBITRATE_RECORD_CTRL,
            EN_IPV6,
            EN_SNMP,
            EN_QUERY_URL,
            EN_ISCSI,
            EN_RAID,
            EN_HARDDISK_INFO,
            EN_PICINPIC,
            EN_PLAYBACK_SPEED_CTRL_SUPPORT,
            EN_LF_XDEV,
            EN_DSP_ENCODE_CAP,
            EN_MULTICAST,
            EM_NET_LIMIT,
            EM_COM422,
            EM_PROTOCAL_FRAMEWORK,
            EM_WRITE_DISK_OSD,
            EM_DYNAMIC_MULTI_CONNECT,
            EM_CLOUDSERVICE,
        }

        /// <summary> Device function enable flags</summary>
        public struct DH_DEV_ENABLE_INFO
        {
            /// <summary>
            /// Per-function capability words, indexed by DH_DEVICE_FUNCTION.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 512)]
            public uint[] IsFucEnable;
        }

        /// <summary> DSP encoding capability</summary>
        public struct DH_DSP_ENCODECAP
        {
            /// <summary>
            /// Bitmasks of supported standards, image sizes and encode modes, plus channel limits,
            /// in native order.
            /// </summary>
            public uint dwVideoStandardMask;
            public uint dwImageSizeMask;
            public uint dwEncodeModeMask;
            public uint dwStreamCap;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public uint[] dwImageSizeMask_Assi;
            public uint dwMaxEncodePower;
            public ushort wMaxSupportChannel;
            public ushort wChannelMaxSetSync;
        }

        /// <summary> OSD or cover area</summary>
        public struct DH_ENCODE_WIDGET
        {
            /// <summary>
            /// Colors packed into one 32-bit RGBA value each. The rectangle is in device
            /// coordinates.
            /// </summary>
            public uint rgbaFrontground;
            public uint rgbaBackground;
            public DH_RECT rcRect;
            public byte bShow;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] byReserved;
        }

        /// <summary> Ethernet configuration</summary>
        public struct DH_ETHERNET
        {
            /// <summary>
            /// Fixed 16-byte ANSI fields, enough for a dotted IPv4 address and its terminator.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string sDevIPAddr;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string sDevIPMask;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string sGatewayIP;
            /// <summary>
            /// Byte fields despite the dw prefix. Widening them would break the native layout.
            /// </summary>
            public byte dwNetInterface;
            public byte bTranMedia;
            public byte bValid;
            public byte bDefaultEth;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
            public string byMACAddr;
        }

        /// <summary> Extended ethernet configuration</summary>
        public struct DH_ETHERNET_EX
        {
            /// <summary>
            /// Same leading layout as DH_ETHERNET, followed by mode, interface name and padding.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string sDevIPAddr;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string sDevIPMask;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string sGatewayIP;
            /// <summary>
            /// Byte fields despite the dw prefix. Widening them would break the native layout.
            /// </summary>
            public byte dwNetInterface;
            public byte bTranMedia;
            public byte bValid;
            public byte bDefaultEth;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
            public string byMACAddr;
            public byte bMode;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] bReserved1;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string szEthernetName;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public byte[] bReserved;
        }

        /// <summary> E-mail configuration</summary>
        public struct DH_MAIL_CFG
        {
            /// <summary>
            /// Fixed-width ANSI fields. Longer values are truncated when marshalled out.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string sMailIPAddr;
            public ushort wMailPort;
            public ushort wReserved;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string sSenderAddr;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string sUserName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string sUserPsw;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string sDestAddr;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string sCcAddr;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string sBccAddr;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string sSubject;
        }

        /// <summary> Rectangle</summary>
        public struct DH_RECT
        {
            /// <summary>
            /// Native rectangle edges in device coordinates.
            /// </summary>
            public Int32 left;
            public Int32 top;
            public Int32 right;
            public Int32 bottom;
        }

        /// <summary> Remote host</summary>
        public struct DH_REMOTE_HOST
        {
            /// <summary>
            /// Enable flag and port, then fixed-width host, user and password strings.
            /// </summary>
            public byte byEnable;
            public byte byReserved;
            public ushort wHostPort;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
            public string sHostIPAddr;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
            public string sHostUser;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string sHostPassword;
        }

        /// <summary> Resolution</summary>
        public struct DH_RESOLUTION_INFO
        {
            /// <summary>
            /// Width and height in pixels.
            /// </summary>
            public ushort snWidth;
            public ushort snHeight;
        }

        /// <summary> Real-time play type</summary>
        public enum DH_RealPlayType
        {
            /// <summary>
            /// Stream request kinds for CLIENT_StartRealPlay. Values follow native order, 0 upward.
            /// </summary>
            DH_RType_RealPlay = 0,
            DH_RType_Multiplay,
            DH_RType_Realplay_0,
            DH_RType_RealPlay_1,
            DH_RType_RealPlay_2,
            DH_RType_RealPlay_3,
            DH_RType_Multiplay_1,
            DH_RType_Multiplay_4,
            DH_RType_Multiplay_8,
            DH_RType_Multiplay_9,
            DH_RType_Multiplay_16,
            DH_RType_Multiplay_6,
            DH_RType_Multiplay_12,
        }

        /// <summary> Talk coding type</summary>
        public enum DH_TALK_CODING_TYPE
        {
            /// <summary>
            /// Talk codec ids reported in DHDEV_TALKDECODE_INFO.encodeType.
            /// </summary>
            DH_TALK_DEFAULT = 0,
            DH_TALK_PCM,
            DH_TALK_G711a,
            DH_TALK_AMR,
            DH_TALK_G711u,
            DH_TALK_G726,
            DH_TALK_G723_53,
            DH_TALK_G723_63,
            DH_TALK_AAC,
        }

        /// <summary> Version information</summary>
        public struct DH_VERSION_INFO
        {
            /// <summary>
            /// Packed version numbers and build dates, as the native SDK reports them.
            /// </summary>
            public uint dwSoftwareVersion;
            public uint dwSoftwareBuildDate;
            public uint dwDspSoftwareVersion;
            public uint dwDspSoftwareBuildDate;
            public uint dwPanelVersion;
            public uint dwPanelSoftwareBuildDate;
            public uint dwHardwareVersion;
            public uint dwHardwareDate;
            public uint dwWebVersion;
            public uint dwWebBuildDate;
        }

        /// <summary> Video encoding options</summary>
        public struct DH_VIDEOENC_OPT
        {
            /// <summary>
            /// One legacy encoder profile. Field widths mirror the native struct, and wFormatTag is
            /// a byte despite its prefix.
            /// </summary>
            public byte byVideoEnable;
            public byte byBitRateControl;
            public byte byFramesPerSec;
            public byte byEncodeMode;
            public byte byImageSize;
            public byte byImageQlty;
            public ushort wLimitStream;
            public byte byAudioEnable;
            public byte wFormatTag;
            public ushort nChannels;
            public ushort wBitsPerSample;
            public uint nSamplesPerSec;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] reserved;
        }

        /// <summary> PTZ preset status</summary>
        public enum EM_DH_PTZ_PRESET_STATUS
        {
            /// <summary>
            /// Preset arrival state reported by PTZ queries.
            /// </summary>
            EM_DH_PTZ_PRESET_STATUS_UNKNOWN = 0,
            EM_DH_PTZ_PRESET_STATUS_REACH,
            EM_DH_PTZ_PRESET_STATUS_UNREACH,
        }

        /// <summary> Real-time play disconnect event type</summary>
        public enum EM_REALPLAY_DISCONNECT_EVENT_TYPE
        {
            /// <summary>
            /// Reason passed to fRealPlayDisconnect when a live stream drops.
            /// </summary>
            DISCONNECT_EVENT_REAVE = 0,
            DISCONNECT_EVENT_NETFORBID,
            DISCONNECT_EVENT_SUBCONNECT,
        }

        /// <summary> Device usage mode</summary>
        public enum EM_USEDEV_MODE
        {
            /// <summary>
            /// Mode selector for CLIENT_SetDeviceMode. Its position decides which struct pValue
            /// must point to.
            /// </summary>
            DH_TALK_CLIENT_MODE = 0,
            DH_TALK_SERVER_MODE,
            DH_TALK_ENCODE_TYPE,
            DH_ALARM_LISTEN_MODE,
            DH_CONFIG_AUTHORITY_MODE,
            DH_TALK_TALK_CHANNEL,
            DH_RECORD_STREAM_TYPE,
            DH_TALK_SPEAK_PARAM,
            DH_RECORD_TYPE,
            DH_TALK_MODE3,
        }

        /// <summary> Record file information</summary>
        public struct NET_RECORDFILE_INFO
        {
            /// <summary> Channel</summary>
            public uint ch;
            /// <summary> File name</summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string filename;
            /// <summary> File size</summary>
            public uint size;
            /// <summary> Start time</summary>
            public NET_TIME starttime;
            /// <summary> End time</summary>
            public NET_TIME endtime;
            /// <summary>
            /// Disk location of the recording, kept as returned by the device.
            /// </summary>
            public uint driveno;
            public uint startcluster;
            /// <summary> Record file type</summary>
            public Int32 nRecordFileType;
        }

        /// <summary> Time</summary>
        public struct NET_TIME
        {
            /// <summary>
            /// Calendar time fields as separate integers. Month and day start at 1 in the SDK's
            /// usage.
            /// </summary>
            public Int32 dwYear;
            public Int32 dwMonth;
            public Int32 dwDay;
            public Int32 dwHour;
            public Int32 dwMinute;
            public Int32 dwSecond;
        }

        /// <summary> Device state query types</summary>
        private enum QueryDevStateType
        {
            /// <summary>
            /// Only the state types with a matching struct in this class are listed. Each value
            /// must pair with the struct its QueryDevState overload passes.
            /// </summary>
            DH_DEVSTATE_COMM_ALARM = 1,
            DH_DEVSTATE_TALK_ECTYPE = 9,
            DH_DEVSTATE_SOFTWARE = 15,
        }

        /// <summary>
        /// Native callback signatures. Any delegate passed to the SDK must stay referenced for as
        /// long as the SDK may call it, or the garbage collector can free it while native code
        /// still holds the pointer.
        /// </summary>
        public delegate void fAudioDataCallBack(int lTalkHandle, IntPtr pDataBuf, uint dwBufSize, byte byAudioFlag, IntPtr dwUser);

        /// <summary>
        /// Raised by the SDK when a login connection drops.
        /// </summary>
        public delegate void fDisConnect(int lLoginID, StringBuilder pchDVRIP, int nDVRPort, IntPtr dwUser);

        /// <summary>
        /// Playback progress in bytes. The total is the whole requested span.
        /// </summary>
        public delegate void fDownLoadPosCallBack(int lPlayHandle, uint dwTotalSize, uint dwDownLoadSize, IntPtr dwUser);

        /// <summary>
        /// Playback data chunk. pBuffer is valid only during the callback.
        /// </summary>
        public delegate void fDownloadDataCallBack(int lRealHandle, uint dwDataType, IntPtr pBuffer, uint dwBufSize, IntPtr dwUser);

        /// <summary>
        /// Raised after the SDK's automatic reconnect succeeds.
        /// </summary>
        public delegate void fHaveReConnect(int lLoginID, StringBuilder pchDVRIP, int nDVRPort, IntPtr dwUser);

        /// <summary>
        /// Alarm messages. lCommand is one of CALLBACK_TYPE, and pBuf holds dwBufLen bytes that are
        /// valid only during the call.
        /// </summary>
        public delegate bool fMessCallBack(int lCommand, int lLoginID, IntPtr pBuf, uint dwBufLen, string pchDVRIP, int nDVRPort, IntPtr dwUser);

        /// <summary>
        /// Live stream data. The buffer is owned by the SDK and must be copied if kept.
        /// </summary>
        public delegate void fRealDataCallBackEx(int lRealHandle, uint dwDataType, IntPtr pBuffer, uint dwBufSize, int param, IntPtr dwUser);

        /// <summary>
        /// Live stream dropped. The event type gives the reason.
        /// </summary>
        public delegate void fRealPlayDisconnect(int lOperateHandle, EM_REALPLAY_DISCONNECT_EVENT_TYPE dwEventType, IntPtr param, IntPtr dwUser);

        /// <summary>
        /// Serial pass-through data. The buffer is valid only during the call.
        /// </summary>
        public delegate void fTransComCallBack(int lLoginID, int lTransComChannel, IntPtr pBuffer, uint dwBufLen, IntPtr dwUser);

        #endregion


        // 报警输入 DH_ALARMIN_CFG
        public const string CFG_CMD_ALARMINPUT	= "Alarm";
        // 视频遮挡 DH_VIDEOBLIND_CFG
        public const string CFG_CMD_VIDEOBLIND = "BlindDetect";
        // 动态检测 DH_MOTION_CFG
        public const string CFG_CMD_MOTIONDETECT = "MotionDetect";
        // 码流压缩 DHDEV_COMPRESSION_INFO
        public const string CFG_CMD_ENCODE	= "Encode";
        // 视频能量 DHDEV_VIDEOCOLOR_CFG
        public const string CFG_CMD_VIDEOCOLOR = "VideoColor";
    }
}
