/*
 * Holds the one shared table that maps each QuaretiaMsgParam to a ParameterType and to the name
 * sent to the camera. The static constructor creates the instance and fills it through Init before
 * any code can read Instance. QuaretiaValuePair looks a name up through
 * GetUnformattedParameterString and uses it as a string.Format pattern with the pair's format
 * values, so a name containing braces would be read as format items.
 */
namespace DalraVan.HttpPageRetriever
{
    using System;

    using UnitDriverBase;

    using UnitDriverCommon;

    /// <summary>
    /// Конвертор параметров команды для драйвера камеры
    /// </summary>
    internal sealed class QuaretiaParamsConverter
    : ParamsConverter<QuaretiaMsgParam, QuaretiaValuePair, QuaretiaValuePairList>
    {
        /// <summary>
        /// Set once, in the static constructor, and shared by every QuaretiaValuePair.
        /// </summary>
        public static readonly QuaretiaParamsConverter Instance;

        static QuaretiaParamsConverter()
        {
            Instance = new QuaretiaParamsConverter();
            // Init runs after assignment but still inside the static constructor, so readers of
            // Instance see the filled table.
            Instance.Init();
        }

        protected override void Init()
        {
            // Each enum member is mapped to the name used on the wire. Every member of
            // QuaretiaMsgParam needs exactly one entry here for ValidateMap to hold.
            Add(ParameterType.Unknown, QuaretiaMsgParam.Unknown, "");
            // Most entries carry ParameterType.Unknown; only a few, such as BitRate, Codec,
            // FrameRate, GopSize, Port, Quality and Resolution, are tied to a common parameter
            // type.
            Add(ParameterType.Unknown, QuaretiaMsgParam.ErrorCode, "ErrorCode");
            Add(ParameterType.Unknown, QuaretiaMsgParam.ErrorMsg, "ErrorMsg");
            Add(ParameterType.Unknown, QuaretiaMsgParam.Action, "action");
            Add(ParameterType.Unknown, QuaretiaMsgParam.AutoFocus, "autofocus");
            Add(ParameterType.BitRate, QuaretiaMsgParam.BitRate, "bitrate");
            Add(ParameterType.Unknown, QuaretiaMsgParam.BitRateMax, "maxbitrate");
            Add(ParameterType.Brand, QuaretiaMsgParam.Brand, "brand");
            Add(ParameterType.Unknown, QuaretiaMsgParam.ClearPreset, "removedevicepreset");
            // Codec is sent as codec, while replies report it under the videocodec standard key.
            Add(ParameterType.VideoInput_Stream_Codec, QuaretiaMsgParam.Codec, "codec");
            Add(ParameterType.Unknown, QuaretiaMsgParam.Control, "control");
            Add(ParameterType.Unknown, QuaretiaMsgParam.CPanTiltMove, "cpantiltmove");
            Add(ParameterType.Unknown, QuaretiaMsgParam.CZoomMove, "czoommove");
            Add(ParameterType.Unknown, QuaretiaMsgParam.Enable, "enable");
            Add(ParameterType.Unknown, QuaretiaMsgParam.Firmware, "firmware");
            Add(ParameterType.VideoInput_Stream_FrameRate, QuaretiaMsgParam.FrameRate, "maxfps");
            Add(ParameterType.Unknown, QuaretiaMsgParam.GetPosition, "getcurposition");
            // The request name pcount is also the key ParseVideoCodecLine reads for GopSize.
            Add(ParameterType.VideoInput_Stream_GopSize, QuaretiaMsgParam.GopSize, "pcount");
            Add(ParameterType.Unknown, QuaretiaMsgParam.GotoPreset, "gotodevicepreset");
            Add(ParameterType.Unknown, QuaretiaMsgParam.Group, "group");
            Add(ParameterType.Unknown, QuaretiaMsgParam.H264Type, "h264type");
            Add(ParameterType.Unknown, QuaretiaMsgParam.IpAddress, "ipaddress");
            // mac is the last segment of the reply key network.eth0.mac that fills MacAddress.
            Add(ParameterType.Unknown, QuaretiaMsgParam.MacAddress, "mac");
            Add(ParameterType.Unknown, QuaretiaMsgParam.MemorizePattern, "startpattern");
            Add(ParameterType.Brand_ModelName, QuaretiaMsgParam.ModelName, "modelname");
            Add(ParameterType.Unknown, QuaretiaMsgParam.NbRtspChannels, "nbrofchannel");
            // These names are used for building requests. Parsing matches reply keys separately in
            // QuaretiaHttpPageRetriever, so a name here can differ from the key in a reply.
            Add(ParameterType.Unknown, QuaretiaMsgParam.NbRtspServers, "nbrofrtp");
            Add(ParameterType.Unknown, QuaretiaMsgParam.NbVideoEncoders, "nbvideoencoders");
            Add(ParameterType.Unknown, QuaretiaMsgParam.NbVideoStreams, "nbrofstream");
            Add(ParameterType.Unknown, QuaretiaMsgParam.PacketSize, "packetsize");
            Add(ParameterType.Unknown, QuaretiaMsgParam.Pan, "pan");
            Add(ParameterType.Port, QuaretiaMsgParam.Port, "port");
            Add(ParameterType.Unknown, QuaretiaMsgParam.PtzCam, "ptzcam");
            Add(ParameterType.Unknown, QuaretiaMsgParam.PtzId, "ptzid");
            // Requests use qvalue; replies are accepted with either qvalue or quality.
            Add(ParameterType.VideoInput_Stream_Quality, QuaretiaMsgParam.Quality, "qvalue");
            Add(ParameterType.Unknown, QuaretiaMsgParam.Query, "query");
            Add(ParameterType.VideoInput_Stream_Resolution, QuaretiaMsgParam.Resolution, "resolution");
            Add(ParameterType.Unknown, QuaretiaMsgParam.RunPattern, "callpattern");
            Add(ParameterType.Unknown, QuaretiaMsgParam.SetPreset, "storedevicepreset");
            Add(ParameterType.Unknown, QuaretiaMsgParam.StepMove, "stepmove");
            Add(ParameterType.Unknown, QuaretiaMsgParam.StopPattern, "stoppattern");
            Add(ParameterType.Unknown, QuaretiaMsgParam.StreamName, "name");
            Add(ParameterType.Unknown, QuaretiaMsgParam.Tilt, "tilt");
            Add(ParameterType.Unknown, QuaretiaMsgParam.VideoFormat, "videoformat");
            Add(ParameterType.Unknown, QuaretiaMsgParam.Zoom, "zoom");
        }

        private bool ValidateMap()
        {
            // Passes only when the table has as many entries as QuaretiaMsgParam has members and
            // VerifyTable also agrees; a member left out of Init breaks the count.
            return m_UnitParamDict.Count == Enum.GetValues(typeof(QuaretiaMsgParam)).Length && this.VerifyTable();
        }
    }
}
