// The client module framework: the component categories, written from their callers (048, 047, 039, 054).
using System;
using Lantedor.Platform.Interfaces.Components;

namespace Lantedor.Synergis.Common.Interfaces.Components
{
    /// <summary>The categories under which the workspace lists its components.</summary>
    public static class Components
    {
        /// <summary>Tile viewers (048's tiles host them).</summary>
        public static readonly Guid TileViewBuilder = new Guid(ComponentsGuid.TILE_VIEW_BUILDER);
        public static readonly Guid TimelineProviderBuilder = new Guid(ComponentsGuid.TIMELINE_PROVIDER_BUILDER);
        public static readonly Guid MapLayerBuilder = new Guid(ComponentsGuid.MAP_LAYER_BUILDER);
        public static readonly Guid MapNotificationViewBuilder = new Guid("a7f0c1d2-5b3e-4f60-8a91-2c3d4e5f6074");
        public static readonly Guid EventViewerPlugin = new Guid("a7f0c1d2-5b3e-4f60-8a91-2c3d4e5f6075");
        public static readonly Guid HardwareInformationBuilder = new Guid("a7f0c1d2-5b3e-4f60-8a91-2c3d4e5f6076");
        public static readonly Guid KeyHandler = new Guid("a7f0c1d2-5b3e-4f60-8a91-2c3d4e5f6077");
        public static readonly Guid BadgePrinter = new Guid("a7f0c1d2-5b3e-4f60-8a91-2c3d4e5f6078");
        public static readonly Guid CredentialEncoder = new Guid("a7f0c1d2-5b3e-4f60-8a91-2c3d4e5f6079");
        /// <summary>Tile widgets (the side panel of the monitoring page).</summary>
        public static readonly Guid TileWidgetBuilder = new Guid("a7f0c1d2-5b3e-4f60-8a91-2c3d4e5f607b");
        public static readonly Guid CredentialReader = new Guid("a7f0c1d2-5b3e-4f60-8a91-2c3d4e5f607a");
        /// <summary>Cardholder field extractors (039's cardholder creator imports with them); a new guid, the product's is not in the checkout.</summary>
        public static readonly Guid CardholderFieldsExtractor = new Guid("3d5bb240-7e8a-4ed9-a73c-8fa59fb3fe53");
    }
}
