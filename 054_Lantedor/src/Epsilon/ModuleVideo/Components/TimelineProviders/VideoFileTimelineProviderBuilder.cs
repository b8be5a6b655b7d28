using Lantedor.Epsilon.ModuleVideo.Providers;
using Lantedor.Synergis.Common.Interfaces.Components;
using Lantedor.Synergis.Common.Interfaces.PlaybackTimeline;

namespace Lantedor.Epsilon.ModuleVideo.Components.TimelineProviders
{
    public sealed class VideoFileTimelineProviderBuilder : ComponentBase, ITimelineProviderBuilder
    {
        /// <summary>
        /// Gets the name of the current builder
        /// </summary>
        public override string Name => "Video file timeline provider builder";

        /// <summary>
        /// Gets the type of the builder
        /// </summary>
        public override System.Guid Type => Synergis.Common.Interfaces.Components.Components.TimelineProviderBuilder;

        /// <summary>
        /// Gets the UID of the builder.
        /// </summary>
        public override System.Guid UniqueId => new System.Guid("{99AAE552-714E-4DCA-8EBA-3C6EF9EBDDCD}");

        /// <summary>
        /// Creates an instance of the builder's corresponding timeline provider.
        /// </summary>
        /// <returns>An instance of <see cref="ITimelineProvider"/>.</returns>
        public ITimelineProvider CreateProvider()
        {
            var provider = new VideoFileTimelineProvider();
            // Each call returns a new provider that is already initialized against this builder's
            // workspace. 10000 is the timeout argument, the same value the camera builder passes,
            // so both providers start with the same timeout.
            provider.Initialize(this.Workspace, 10000);
            return provider;
        }
    }
}
