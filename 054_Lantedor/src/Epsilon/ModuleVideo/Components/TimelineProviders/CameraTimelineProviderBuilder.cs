using Lantedor.Synergis.Common.Interfaces.Components;
using Lantedor.Synergis.Common.Interfaces.PlaybackTimeline;

namespace Lantedor.Epsilon.ModuleVideo.Components.TimelineProviders
{
    public sealed class CameraTimelineProviderBuilder : ComponentBase, ITimelineProviderBuilder
    {
        /// <summary>
        /// Gets the name of the current builder
        /// </summary>
        public override string Name => "Camera timeline provider builder";

        /// <summary>
        /// Gets the type of the builder
        /// </summary>
        public override System.Guid Type => Synergis.Common.Interfaces.Components.Components.TimelineProviderBuilder;

        /// <summary>
        /// Gets the UID of the builder.
        /// </summary>
        public override System.Guid UniqueId => new System.Guid("{80E8608D-B2EA-4673-BEBF-D52EF82E976E}");

        /// <summary>
        /// Creates an instance of the builder's corresponding timeline provider.
        /// </summary>
        /// <returns>An instance of <see cref="ITimelineProvider"/>.</returns>
        public ITimelineProvider CreateProvider()
        {
            var provider = new CameraTimelineProvider();
            // Each call builds a fresh provider. Initialize runs before it is returned so the
            // stream start/stop filter is already registered. 10000 is passed as the timeout
            // argument.
            provider.Initialize(this.Workspace, 10000);
            return provider;
        }
    }
}
