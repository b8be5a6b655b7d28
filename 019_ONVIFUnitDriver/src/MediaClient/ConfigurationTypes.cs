/*
 * Defines string constants that name kinds of configuration: All, plus one each for video encoder
 * and source, audio encoder, source, output and decoder, metadata and PTZ.
 */
namespace ONVIFUnitDriver.MediaClient
{
    internal class ConfigurationTypes
    {
        public const string All = "All";
        public const string VideoEncoder = "VideoEncoder";
        public const string VideoSource = "VideoSource";
        public const string AudioEncoder = "AudioEncoder";
        public const string AudioSource = "AudioSource";
        public const string AudioOutput = "AudioOutput";
        public const string AudioDecoder = "AudioDecoder";
        public const string Metadata = "Metadata";
        public const string PTZ = "PTZ";
    }
}
