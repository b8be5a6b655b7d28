namespace ONVIFUnitDriver.MediaClient.Media2Helpers
{
    using System.Linq;
    using System.Collections.Generic;
    using OnvifServicesLatest.Media2;
    using UnitDriverCommon;

    using Cameras.Common.Parameters;

    /// <summary>
    /// Holds the unit's video encoder template together with its first stream template for each
    /// codec, keyed by lowercase codec name.
    /// </summary>
    internal class DefaultEcc
    {
        public EntityCapsConfiguration Encoder { get; set; }

        public bool Any
        {
            get
            {
                return Stream.Values.Any(item => item != null);
            }
        }

        public Dictionary<string, EntityCapsConfiguration> Stream { get; private set; } = new Dictionary<string, EntityCapsConfiguration>();

        public DefaultEcc(EntityCapsConfiguration encoder )
        {
            this.Encoder = encoder;
            if (encoder != null)
            {
                // A stream template is used only if it has an entity type. When no stream matches
                // a codec, that codec's key is still added with a null value, so Any is true only
                // when at least one codec has a stream template.
                Stream["h264"] = encoder.SubEntitiesCapsConfiguration.FirstOrDefault(item => item != null && item.Capabilities.Contains(ParameterType.EntityType) && item.Capabilities.GetPairOfType(ParameterType.VideoEncodingSupported).Value.ToLower() == "h264");
                Stream["hevc"] = encoder.SubEntitiesCapsConfiguration.FirstOrDefault(item => item != null && item.Capabilities.Contains(ParameterType.EntityType) && item.Capabilities.GetPairOfType(ParameterType.VideoEncodingSupported).Value.ToLower() == "hevc");
                Stream["mpeg4"] = encoder.SubEntitiesCapsConfiguration.FirstOrDefault(item => item != null && item.Capabilities.Contains(ParameterType.EntityType) && item.Capabilities.GetPairOfType(ParameterType.VideoEncodingSupported).Value.ToLower() == "mpeg4");
                Stream["mjpeg"] = encoder.SubEntitiesCapsConfiguration.FirstOrDefault(item => item != null && item.Capabilities.Contains(ParameterType.EntityType) && item.Capabilities.GetPairOfType(ParameterType.VideoEncodingSupported).Value.ToLower() == "mjpeg");
            }
        }
    }
}
