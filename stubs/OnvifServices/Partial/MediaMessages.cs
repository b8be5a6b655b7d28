// Stands in, with Generated/, for the svcutil ONVIF proxy: the body parts of the media requests
// the callers hand on as Items (written beside the generated partial classes).
namespace OnvifServicesLatest.Media
{
    public partial class GetVideoAnalyticsConfigurationsRequest
    {
        /// <summary>The message's body parts, in order.</summary>
        public object[] Items { get { return new object[] { this.GetVideoAnalyticsConfigurations }; } }
    }

    public partial class GetMetadataConfigurationsRequest
    {
        /// <summary>The message's body parts, in order.</summary>
        public object[] Items { get { return new object[] { this.GetMetadataConfigurations }; } }
    }

    public partial class GetAudioOutputConfigurationsRequest
    {
        /// <summary>The message's body parts, in order.</summary>
        public object[] Items { get { return new object[] { this.GetAudioOutputConfigurations }; } }
    }

    public partial class GetAudioDecoderConfigurationsRequest
    {
        /// <summary>The message's body parts, in order.</summary>
        public object[] Items { get { return new object[] { this.GetAudioDecoderConfigurations }; } }
    }

    public partial class GetVideoSourceConfigurationRequest
    {
        /// <summary>The message's body parts, in order.</summary>
        public object[] Items { get { return new object[] { this.GetVideoSourceConfiguration }; } }
    }

    public partial class GetVideoEncoderConfigurationRequest
    {
        /// <summary>The message's body parts, in order.</summary>
        public object[] Items { get { return new object[] { this.GetVideoEncoderConfiguration }; } }
    }

    public partial class GetAudioSourceConfigurationRequest
    {
        /// <summary>The message's body parts, in order.</summary>
        public object[] Items { get { return new object[] { this.GetAudioSourceConfiguration }; } }
    }

    public partial class GetAudioEncoderConfigurationRequest
    {
        /// <summary>The message's body parts, in order.</summary>
        public object[] Items { get { return new object[] { this.GetAudioEncoderConfiguration }; } }
    }

    public partial class GetVideoAnalyticsConfigurationRequest
    {
        /// <summary>The message's body parts, in order.</summary>
        public object[] Items { get { return new object[] { this.GetVideoAnalyticsConfiguration }; } }
    }

    public partial class GetMetadataConfigurationRequest
    {
        /// <summary>The message's body parts, in order.</summary>
        public object[] Items { get { return new object[] { this.GetMetadataConfiguration }; } }
    }

    public partial class GetAudioOutputConfigurationRequest
    {
        /// <summary>The message's body parts, in order.</summary>
        public object[] Items { get { return new object[] { this.GetAudioOutputConfiguration }; } }
    }

    public partial class GetAudioDecoderConfigurationRequest
    {
        /// <summary>The message's body parts, in order.</summary>
        public object[] Items { get { return new object[] { this.GetAudioDecoderConfiguration }; } }
    }

    public partial class GetCompatibleVideoEncoderConfigurationsRequest
    {
        /// <summary>The message's body parts, in order.</summary>
        public object[] Items { get { return new object[] { this.GetCompatibleVideoEncoderConfigurations }; } }
    }

    public partial class GetCompatibleVideoSourceConfigurationsRequest
    {
        /// <summary>The message's body parts, in order.</summary>
        public object[] Items { get { return new object[] { this.GetCompatibleVideoSourceConfigurations }; } }
    }

    public partial class GetCompatibleAudioEncoderConfigurationsRequest
    {
        /// <summary>The message's body parts, in order.</summary>
        public object[] Items { get { return new object[] { this.GetCompatibleAudioEncoderConfigurations }; } }
    }
}
