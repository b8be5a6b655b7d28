/*
 * Checks rules of the driver kit that the config work of the SUNAPI and ONVIF drivers relies on.
 * SUNAPI-specific caps and config objects go through the same XML message serializer the drivers
 * use, and must come back with their concrete parameter types, their values and value equality
 * intact. The codec configuration's text form is checked both ways, including the inputs it must
 * reject.
 */
using System.Collections.Generic;
using System.Linq;
using Cameras.Common.Driver.Common;
using Cameras.Common.Driver.Sunapi;
using Cameras.Common.Drivers.Sunapi.Video;
using UnitDriverCommon;
using Xunit;

namespace Tests.DriverKit
{
    /// <summary>
    /// Rules of the Cameras.Common driver kit that the SUNAPI and ONVIF drivers' config jobs rest on.
    /// </summary>
    public class CommonKitTests
    {
        [Fact]
        public void SunapiSpecificXml_RoundTripsThroughTheMessageSerializer_AndComparesByValue()
        {
            // The mode holds one range parameter and one value-list parameter, both of a shared
            // parameter type, so the round trip must restore each concrete class, as the IsType
            // checks require.
            var caps = new SunapiVideoEncoderSpecificXmlCaps { WizeStreamSupported = true };
            caps.Ptz.AutoRunSupported = true;
            caps.Ptz.SupportedAutoRunParams = new AutoRunCaps();
            var preset = new AutoRunMode { Name = "Preset" };
            preset.Parameters.Add(new AutoRunRangeParameter("Preset", 1, 255));
            preset.Parameters.Add(new AutoRunValueListParameter("ActivationTime", new List<string> { "1m", "5m" }));
            caps.Ptz.SupportedAutoRunParams.Modes.Add(preset);

            // The typed overload is used here, with the target type passed in.
            var readCaps = (SunapiVideoEncoderSpecificXmlCaps)XmlInterfaceHelpers.XMLDeSerializeObject(
                XmlInterfaceHelpers.SerializeObject(caps), typeof(SunapiVideoEncoderSpecificXmlCaps));
            var readPreset = readCaps.Ptz.SupportedAutoRunParams.Modes.Single();
            Assert.Equal("Preset", readPreset.Name);
            var range = Assert.IsType<AutoRunRangeParameter>(readPreset.Parameters[0]);
            Assert.Equal(255, range.Max);
            Assert.Equal(new[] { "1m", "5m" }, Assert.IsType<AutoRunValueListParameter>(readPreset.Parameters[1]).Values);

            var config = new SunapiVideoEncoderSpecificXmlConfig { WiseStreamMode = WiseStreamMode.Medium };
            config.Ptz.AutoRunConfig = new AutoRunConfig
            {
                Mode = "Preset",
                Params = new Dictionary<string, string> { { "ActivationTime", "1m" }, { "Preset", "3;=x" } }
            };

            var read = (SunapiVideoEncoderSpecificXmlConfig)XmlInterfaceHelpers.XMLDeSerializeObject(
                XmlInterfaceHelpers.SerializeObject(config), typeof(SunapiVideoEncoderSpecificXmlConfig));

            Assert.Equal(WiseStreamMode.Medium, read.WiseStreamMode);
            Assert.Equal("3;=x", read.Ptz.AutoRunConfig.Params["Preset"]);
            // SamsungUnit re-applies auto run only when the received config differs from the cached one.
            Assert.True(config.Ptz.AutoRunConfig.Equals(read.Ptz.AutoRunConfig));
            // Equals was true after the round trip and turns false after one Params entry changes,
            // so equality compares contents, not references.
            read.Ptz.AutoRunConfig.Params["ActivationTime"] = "5m";
            Assert.False(config.Ptz.AutoRunConfig.Equals(read.Ptz.AutoRunConfig));
        }

        [Fact]
        public void CodecConfig_RoundTrips_AndMalformedTextIsRejected()
        {
            // Keys are set out of order, 1 before 0.
            var config = new CodecConfig { [1] = "mjpeg", [0] = "h264" };

            Assert.Equal(ErrorCode.NoError, CodecCapabilitiesHelper.SerializeConfig(config, out string text));
            // The text is key:codec pairs joined by ';' in ascending key order, whatever the
            // insertion order was.
            Assert.Equal("0:h264;1:mjpeg", text);
            Assert.Equal(ErrorCode.NoError, CodecCapabilitiesHelper.DeserializeConfig(text, out CodecConfig read));
            // Both sides are sorted by key before comparing, so dictionary order does not matter.
            Assert.Equal(config.OrderBy(e => e.Key), read.OrderBy(e => e.Key));

            // A repeated key 0 is rejected with InvalidFormat and the out value is null.
            Assert.Equal(ErrorCode.InvalidFormat, CodecCapabilitiesHelper.DeserializeConfig("0:h264;0:hevc", out read));
            Assert.Null(read);
            // A key that is not a number is also InvalidFormat.
            Assert.Equal(ErrorCode.InvalidFormat, CodecCapabilitiesHelper.DeserializeConfig("first:h264", out read));
        }
    }
}
