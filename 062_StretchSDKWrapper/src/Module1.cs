/*
 * Declares the native entry points this wrapper calls: the board SDK's sdvr_* functions, COM
 * apartment setup from ole32 and the C runtime's abort. Each sdvr_* import uses Cdecl and passes
 * structures as raw pointers, so callers run in an unsafe context and supply the memory the SDK
 * reads or fills. Buffers, channel handles and callbacks travel as pointers or IntPtr, with no
 * marshalling layer between the SDK and its callers.
 */
using System;
using System.Runtime.InteropServices;

namespace StretchSDKWrapper
{
    /// <summary>
    /// The native functions the C++/CLI wrapper called directly (the decompiler gathered them in
    /// Module1): the Stretch SDVR board SDK, COM apartment set-up and the C runtime's abort. The SDK
    /// is a native DLL that no registry serves; it is not written here, so on a machine without it
    /// every sdvr_* call throws DllNotFoundException. Each sdvr_* call returns an sdvr_err_e code,
    /// 0 meaning success. The parameter lists are those this wrapper uses; they are to be checked
    /// against the SDK header where the SDK is installed.
    /// </summary>
    internal static unsafe class Module1
    {
        /// <summary>
        /// The name has no extension; on Windows the runtime appends .dll when it resolves the
        /// library.
        /// </summary>
        const string Sdk = "sdvr_sdk_dll";

        [DllImport(Sdk, CallingConvention = CallingConvention.Cdecl)] public static extern int sdvr_sdk_init();
        [DllImport(Sdk, CallingConvention = CallingConvention.Cdecl)] public static extern int sdvr_sdk_close();
        [DllImport(Sdk, CallingConvention = CallingConvention.Cdecl)] public static extern uint sdvr_get_board_count();
        [DllImport(Sdk, CallingConvention = CallingConvention.Cdecl)] public static extern int sdvr_board_connect(uint boardIndex);
        [DllImport(Sdk, CallingConvention = CallingConvention.Cdecl)] public static extern int sdvr_board_disconnect(uint boardIndex);
        [DllImport(Sdk, CallingConvention = CallingConvention.Cdecl)] public static extern int sdvr_get_board_attributes(uint boardIndex, _sdvr_board_attrib_t* attributes);
        [DllImport(Sdk, CallingConvention = CallingConvention.Cdecl)] public static extern int sdvr_get_pci_attrib(uint boardIndex, _sdvr_pci_attrib_t* attributes);
        [DllImport(Sdk, CallingConvention = CallingConvention.Cdecl)] public static extern int sdvr_get_firmware_version_ex(uint boardIndex, _sdvr_firmware_ver_ex_t* version);
        /// <summary>
        /// The new channel's handle is written through the pointer, so the caller passes the
        /// address of a local int; later channel calls take that int.
        /// </summary>
        [DllImport(Sdk, CallingConvention = CallingConvention.Cdecl)] public static extern int sdvr_create_chan(uint boardIndex, uint channelNumber, int* channelHandle);
        [DllImport(Sdk, CallingConvention = CallingConvention.Cdecl)] public static extern int sdvr_destroy_chan(int channelHandle);
        /// <summary>
        /// enable crosses as a single byte, so a C# bool must be turned into a byte value before
        /// the call.
        /// </summary>
        [DllImport(Sdk, CallingConvention = CallingConvention.Cdecl)] public static extern int sdvr_enable_encoder(int channelHandle, uint streamId, byte enable);
        [DllImport(Sdk, CallingConvention = CallingConvention.Cdecl)] public static extern int sdvr_enable_audio_encoder(int channelHandle, byte enable);
        /// <summary>
        /// The SDK returns its buffer through the double pointer; sdvr_av_buf_payload takes that
        /// same pointer to fill a payload pointer and byte count, and sdvr_release_av_buffer takes
        /// it back.
        /// </summary>
        [DllImport(Sdk, CallingConvention = CallingConvention.Cdecl)] public static extern int sdvr_get_av_buffer(int channelHandle, byte frameType, uint streamId, _sdvr_av_buffer_t** buffer);
        [DllImport(Sdk, CallingConvention = CallingConvention.Cdecl)] public static extern int sdvr_av_buf_payload(_sdvr_av_buffer_t* buffer, byte** payload, uint* payloadSize);
        [DllImport(Sdk, CallingConvention = CallingConvention.Cdecl)] public static extern int sdvr_release_av_buffer(_sdvr_av_buffer_t* buffer);
        /// <summary>
        /// When the IntPtr comes from Marshal.GetFunctionPointerForDelegate, the delegate must stay
        /// referenced while registered; otherwise the garbage collector may free it under the
        /// native caller.
        /// </summary>
        [DllImport(Sdk, CallingConvention = CallingConvention.Cdecl)] public static extern int sdvr_set_stream_callback(IntPtr callback);
        [DllImport(Sdk, CallingConvention = CallingConvention.Cdecl)] public static extern int sdvr_set_sensor_callback(IntPtr callback);
        [DllImport(Sdk, CallingConvention = CallingConvention.Cdecl)] public static extern int sdvr_set_video_alarm_callback(IntPtr callback);
        [DllImport(Sdk, CallingConvention = CallingConvention.Cdecl)] public static extern int sdvr_get_video_encoder_channel_params(int channelHandle, uint streamId, _sdvr_video_enc_chan_params_t* parameters);
        [DllImport(Sdk, CallingConvention = CallingConvention.Cdecl)] public static extern int sdvr_set_video_encoder_channel_params(int channelHandle, uint streamId, _sdvr_video_enc_chan_params_t* parameters);
        [DllImport(Sdk, CallingConvention = CallingConvention.Cdecl)] public static extern int sdvr_get_video_in_params(int channelHandle, _sdvr_image_ctrl_t* parameters);
        [DllImport(Sdk, CallingConvention = CallingConvention.Cdecl)] public static extern int sdvr_set_video_in_params(int channelHandle, _sdvr_image_ctrl_t* parameters);
        [DllImport(Sdk, CallingConvention = CallingConvention.Cdecl)] public static extern int sdvr_trigger_relay(uint boardIndex, uint relayNumber, uint isTriggered);
        /// <summary>
        /// Sensors travel as a 64-bit mask in a ulong; the get form writes the mask through its
        /// pointer.
        /// </summary>
        [DllImport(Sdk, CallingConvention = CallingConvention.Cdecl)] public static extern int sdvr_config_sensors_64(uint boardIndex, ulong sensorEnableMap);
        [DllImport(Sdk, CallingConvention = CallingConvention.Cdecl)] public static extern int sdvr_get_sensors_64(uint boardIndex, ulong* sensorMap);
        [DllImport(Sdk, CallingConvention = CallingConvention.Cdecl)] public static extern int sdvr_init_uart(uint boardIndex, uint baudRate, byte dataBits, byte stopBits, byte parityEnable, byte parityEven);
        /// <summary>
        /// data must point at count bytes; a managed array has to stay pinned, for example with
        /// fixed, for the whole call.
        /// </summary>
        [DllImport(Sdk, CallingConvention = CallingConvention.Cdecl)] public static extern int sdvr_write_uart(uint boardIndex, uint count, byte* data);

        /// <summary>
        /// Returns an HRESULT: S_OK, S_FALSE when the thread is already initialized, or
        /// RPC_E_CHANGED_MODE when it uses another apartment model; each success, including
        /// S_FALSE, needs a matching CoUninitialize on the same thread.
        /// </summary>
        [DllImport("ole32.dll")] public static extern int CoInitializeEx(void* reserved, uint coInit);
        /// <summary>The stream channel's call passes the reserved pointer as the literal 0.</summary>
        public static int CoInitializeEx(int reserved, uint coInit) { return CoInitializeEx((void*)reserved, coInit); }
        /// <summary>
        /// Balances one successful CoInitializeEx and must run on the thread that made it.
        /// </summary>
        [DllImport("ole32.dll")] public static extern void CoUninitialize();
        /// <summary>
        /// Ends the process at once, so managed finally blocks and finalizers do not run.
        /// </summary>
        [DllImport("msvcrt.dll", CallingConvention = CallingConvention.Cdecl)] public static extern void abort();
    }
}
