/*
 * Names the RTSP methods as written on the request line, with upper-case aliases that hold the
 * same strings as their mixed-case counterparts.
 */
namespace Lantedor.Net.Streaming.Rtsp
{
    /// <summary>The RTSP methods, as written on the request line.</summary>
    public static class RtspMethodTypes
    {
        public const string Describe = "DESCRIBE";
        public const string Setup = "SETUP";
        public const string Play = "PLAY";
        public const string Pause = "PAUSE";
        public const string Teardown = "TEARDOWN";
        public const string Option = "OPTIONS";
        public const string GetParameter = "GET_PARAMETER";
        /// <summary>
        /// ANNOUNCE has only the upper-case name.
        /// </summary>
        public const string ANNOUNCE = "ANNOUNCE";
        public const string DESCRIBE = Describe;
        public const string SETUP = Setup;
        public const string GET_PARAMETER = GetParameter;
    }
}
