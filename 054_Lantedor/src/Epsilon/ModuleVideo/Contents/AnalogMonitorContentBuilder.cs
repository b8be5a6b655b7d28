using Lantedor.Synergis.Common.Interfaces.Contents;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Fields;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Tiles.Contents;
using Lantedor.Synergis.Tiles.Contents.Extensions;
using System;

namespace Lantedor.Epsilon.ModuleVideo.Contents
{
    /// <summary>
    /// Builds tile content for a device field that names an analog monitor.
    /// </summary>
    public sealed class AnalogMonitorContentBuilder : ContentBuilderExtensionBase
    {
        /// <summary>
        /// Gets the content types for this builder extension
        /// </summary>
        /// <value>
        /// The content types
        /// </value>
        public override ContentTypes ContentTypes => ContentTypes.Device;

		/// <summary>
		/// Gets the execution priority.
		/// </summary>
		/// <value>
		/// The priority of the builder.
		/// </value>
		public override int Priority => 60;

        /// <summary>
        /// Build a new content based on field.
        /// </summary>
        /// <param name="data">The data from which the content is built</param>
        /// <returns>The loaded content.</returns>
        protected override ITileContentGroup Build(FieldsCollection data)
        {
            ITileContentGroup content = null;
            // Content is built only when the field holds a valid monitor Guid and that entity can
            // be resolved; otherwise null is returned.
            if (IsValidGuidField(data, "AnalogMonitorGuid"))
            {
                Guid monitorGuid = data.GetValueOrDefault<Guid>("AnalogMonitorGuid");
                if (Proxy.EntityManager.GetEntity<IBOAnalogMonitor>(monitorGuid) != null)
                {
                    // Initialization needs the workspace, so it must run before the content is
                    // returned.
                    content = new AnalogMonitorContent(monitorGuid);
                    ((IContent)content).Initialize(Workspace);
                }
            }
            return content;
        }
    }
}
