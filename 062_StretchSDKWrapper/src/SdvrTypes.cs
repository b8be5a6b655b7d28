using System;
using System.Runtime.InteropServices;

namespace StretchSDKWrapper
{
    // The SDVR SDK's C types as this wrapper uses them. The SDK header is not here, so the
    // numeric values and layouts below are the wrapper's own reading (members it names, in the
    // order it names them) and are to be checked against the header where the SDK is installed.

    public enum _sdvr_dtype_e
    {
        SDVR_DTYPE_VRC7016L = 1, SDVR_DTYPE_VDC7002L, SDVR_DTYPE_VRC7008LD, SDVR_DTYPE_VRC7008L,
        SDVR_DTYPE_VRC7004HD, SDVR_DTYPE_VRC7032, SDVR_DTYPE_VRC7016LX, SDVR_DTYPE_VDC7004L,
        SDVR_DTYPE_VRC7002HD, SDVR_DTYPE_VRC7001H, SDVR_DTYPE_VRC7008E, SDVR_DTYPE_VRC7016XE,
        SDVR_DTYPE_VRC7032E, SDVR_DTYPE_VDC7010, SDVR_DTYPE_VRC7016E, SDVR_DTYPE_VRC7001HD,
        SDVR_DTYPE_XR5R921, SDVR_DTYPE_XR5R931
    }

    /// <summary>Video standards as bit flags: IsNtsc tests the NTSC bit.</summary>
    [Flags]
    public enum _sdvr_video_std_e : uint
    {
        SDVR_VIDEO_STD_NONE = 0,
        SDVR_VIDEO_STD_D1_PAL = 0x1,
        SDVR_VIDEO_STD_D1_NTSC = 0x2,
        SDVR_VIDEO_STD_CIF_PAL = 0x4,
        SDVR_VIDEO_STD_CIF_NTSC = 0x8,
        SDVR_VIDEO_STD_PAL = SDVR_VIDEO_STD_D1_PAL | SDVR_VIDEO_STD_CIF_PAL,
        SDVR_VIDEO_STD_NTSC = SDVR_VIDEO_STD_D1_NTSC | SDVR_VIDEO_STD_CIF_NTSC,
    }

    public enum _sdvr_video_alarm_e
    {
        SDVR_VIDEO_ALARM_NONE = 0,
        SDVR_VIDEO_ALARM_MOTION,
        SDVR_VIDEO_ALARM_BLIND,
        SDVR_VIDEO_ALARM_NIGHT,
        SDVR_VIDEO_ALARM_LOSS,
        SDVR_VIDEO_ALARM_DETECTED,
    }

    /// <summary>An SDK frame buffer; only reached through its pointer and sdvr_av_buf_payload.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct _sdvr_av_buffer_t { }

    [StructLayout(LayoutKind.Sequential)]
    public struct _sdvr_firmware_ver_ex_t
    {
        public byte fw_major, fw_minor, fw_revision, fw_build;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct _sdvr_board_attrib_t
    {
        public uint board_type;
        public uint num_cameras_supported;
        public uint num_microphones_supported;
        public uint num_sensors;
        public uint num_relays;
        public _sdvr_video_std_e supported_video_stds;
        public byte has_smo;
        public byte has_uart;
    }

    [StructLayout(LayoutKind.Sequential)]
    public unsafe struct _sdvr_pci_attrib_t
    {
        public uint board_type;
        public fixed byte serial_number[32];
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct _sdvr_video_enc_chan_params_t
    {
        public _sdvr_video_std_e res_decimation;
        public byte frame_rate;
        public uint avg_bitrate;
        public uint max_bitrate;
        public uint gop;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct _sdvr_image_ctrl_t
    {
        public byte brightness, contrast, saturation, hue, sharpness;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct _sdvr_motion_detect { public byte enable; public uint threshold; }

    // The decompiler's names for native classes of the C++/CLI half (return-value holders and
    // the active object); the managed code only passes pointers to them.
    public struct ds { } public struct dt { } public struct du { } public struct dv { }
    public struct dw { } public struct dx { } public struct dy { } public struct dz { }
    public struct ea { } public struct TActiveObjectDeluxe { }

    /// <summary>The value handed to the SDK with a stream and given back with its frames.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct StretchContext
    {
        public uint StreamKey;
    }

    /// <summary>The SDK calls whose consecutive failures are counted per board by CheckError.</summary>
    internal enum StretchCalls
    {
        sdvr_sdk_init, sdvr_sdk_close, sdvr_board_connect, sdvr_board_disconnect,
        sdvr_get_board_attributes, sdvr_get_pci_attrib, sdvr_create_chan, sdvr_destroy_chan,
        sdvr_enable_encoder, sdvr_get_av_buffer,
    }
}
