/*
 * Holds a map layer's id, name and priority and builds a map visuals layer from them on request.
 * CreateLayer copies the current values, including IsAlwaysDisplayed, which stays settable after
 * construction; subclasses can override it to produce another layer type.
 */
namespace Lantedor.Platform.Maps.Layers
{
    using System;
    using Lantedor.Mapping.Controls;
    using Lantedor.Mapping.Interface;
    using Lantedor.Mapping.Interface.Layers;
    using Lantedor.Platform.Interfaces.Maps;

    public class LayerDescriptor : ILayerDescriptor
    {
        public Guid Id { get; private set; }

        public string Name { get; private set; }

        public int Priority { get; private set; }

        public bool IsAlwaysDisplayed { get; set; }

        /// <summary>
        /// Chains to the three-argument constructor with priority 0.
        /// </summary>
        public LayerDescriptor(Guid id, string name)
            : this(id, name, 0)
        {

        }

        public LayerDescriptor(Guid id, string name, int priority)
        {
            this.Id = id;
            this.Name = name;
            this.Priority = priority;
        }

        public virtual IMapLayer CreateLayer()
        {
            // Each call returns a new layer, which takes its visibility from zoom levels.
            return new MapVisualsLayer()
            {
                Id = this.Id,
                DisplayName = this.Name,
                Priority = this.Priority,
                VisibilityMode = LayerVisibilityMode.ZoomLevelsVisibility,
                IsAlwaysDisplayed = this.IsAlwaysDisplayed
            };
        }
    }
}
