// Stand-in for the map engine's layer of map items (the engine is a renderer and is not here): the
// views placed in it, shown while the layer is active.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Mapping.Interface;
using Lantedor.Mapping.Interface.Layers;
using Lantedor.Platform.Interfaces.Maps;

namespace Lantedor.Mapping.Controls
{
    public class MapLayer : IMapLayer, INotifyPropertyChanged
    {
        /// <summary>
        /// Backs both IsActive and IsDisplayed, so the two always read alike; a new layer starts
        /// shown.
        /// </summary>
        private bool m_isActive = true;

        public event PropertyChangedEventHandler PropertyChanged;

        public Guid Id { get; set; }

        public int Priority { get; set; }

        public string DisplayName { get; set; }

        public string Title { get; set; }

        public bool IsDisplayed
        {
            get { return m_isActive; }
            // The setter goes through IsActive, so the change check and the notification apply
            // here too.
            set { IsActive = value; }
        }

        public bool IsActive
        {
            get { return m_isActive; }
            set
            {
                // Only a real change notifies, and the notification always names IsActive.
                if (m_isActive != value)
                {
                    m_isActive = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsActive)));
                }
            }
        }

        public bool IsDisplayable { get; set; } = true;

        public bool IsPrintable { get; set; } = true;

        /// <summary>
        /// Collapsed rather than hidden while inactive, so an inactive layer takes no layout space.
        /// </summary>
        public Visibility Visibility => IsActive ? Visibility.Visible : Visibility.Collapsed;

        public LayerVisibilityMode VisibilityMode { get; set; }

        public Panel Panel { get; } = new Canvas();

        /// <summary>
        /// The list object itself never changes; callers add and remove views in it.
        /// </summary>
        public IList<IMapObjectView> Views { get; } = new List<IMapObjectView>();

        public IMapEngine MapEngine { get; private set; }

        public virtual void Initialize(IMapEngine mapEngine)
        {
            // Sets the engine that Reposition passes to each view; until this runs, MapEngine is
            // null.
            MapEngine = mapEngine;
        }

        public virtual void Update(IMapContext context)
        {
        }

        public void MeasurePosition(IEnumerable<IMapObjectView> views)
        {
        }

        public void Reposition(IEnumerable<IMapObjectView> views)
        {
            // Each view works out its own position against the engine.
            foreach (IMapObjectView view in views)
            {
                view.Reposition(MapEngine);
            }
        }
    }
}
