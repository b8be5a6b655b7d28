using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.CopyConfig;
using Lantedor.Synergis.Windows.Data.CopyConfig.Providers;

namespace Lantedor.Epsilon.ModuleVideo.CopyConfig.Providers
{
    /// <summary>
    /// Class to copy config from one camera to many cameras
    /// </summary>
    [CopyConfigProvider(EntityType.Camera)]
    public sealed class CopyConfigCameraProvider : CopyConfigProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CopyConfigCameraProvider"/> class.
        /// </summary>
        public CopyConfigCameraProvider()
        {
            // One collection defines both source and destination, so settings only copy between
            // cameras of these five subtypes.
            var typeCollection = new EntityTypeCollection
            {
                { EntityType.Camera, new[] { (byte)ExtensionCameraSubType.Custom, (byte)ExtensionCameraSubType.Front, (byte)ExtensionCameraSubType.Rear, (byte)ExtensionCameraSubType.Side, (byte)ExtensionCameraSubType.Fisheye } }
            };

            SourceType = typeCollection;
            DestinationTypes = typeCollection;

            // Source and destination subtype lists share the same array instance.
            SourceSubType = typeCollection[EntityType.Camera];
            DestinationSubType = typeCollection[EntityType.Camera];
        }
    }
}
