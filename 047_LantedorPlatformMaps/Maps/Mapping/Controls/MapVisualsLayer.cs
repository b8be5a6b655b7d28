// Stand-in for the map engine's layer of visuals (the engine is a renderer and is not here): a plain
// element holding the visuals and views that the map library puts in it, shown while displayed; it
// places its views through the engine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Lantedor.Mapping.Interface;
using Lantedor.Mapping.Interface.Layers;
using Lantedor.Platform.Interfaces.Maps;

namespace Lantedor.Mapping.Controls
{
    public class MapVisualsLayer : FrameworkElement, IMapLayer, IDisposable
    {
        /// <summary>
        /// Defaults to true. The change callback turns every new value into the element's
        /// Visibility, so setting IsDisplayed to false collapses the layer.
        /// </summary>
        public static readonly DependencyProperty IsDisplayedProperty = DependencyProperty.Register("IsDisplayed", typeof(bool), typeof(MapVisualsLayer), new PropertyMetadata(true, OnIsDisplayedChanged));

        /// <summary>
        /// The collection is owned by this element, so its visuals join the WPF visual tree. They
        /// are the only children this element draws.
        /// </summary>
        private readonly VisualCollection m_visuals;
        /// <summary>
        /// Holds the visuals and the views together, in insertion order. Views enter only through
        /// InsertChild and are kept here without being drawn by this element.
        /// </summary>
        private readonly List<object> m_children = new List<object>();

        public MapVisualsLayer()
        {
            m_visuals = new VisualCollection(this);
            // A separate canvas that is not among the drawn visuals.
            Panel = new Canvas();
        }

        public Guid Id { get; set; }

        public int Priority { get; set; }

        public string DisplayName { get; set; }

        public string Title { get; set; }

        public ImageSource Icon { get; set; }

        public bool IsDisplayed
        {
            get { return (bool)GetValue(IsDisplayedProperty); }
            set { SetValue(IsDisplayedProperty, value); }
        }

        /// <summary>Whether the layer shows, bound by the KML layers.</summary>
        public bool IsActive => IsDisplayed;

        public bool IsDisplayable { get; set; } = true;

        public bool IsPrintable { get; set; } = true;

        /// <summary>Whether the layer shows whatever the layer selection says.</summary>
        public bool IsAlwaysDisplayed { get; set; }

        public LayerVisibilityMode VisibilityMode { get; set; }

        public Panel Panel { get; }

        /// <summary>The visuals and views in the layer.</summary>
        public IEnumerable<object> Children => m_children;

        public IMapEngine MapEngine { get; private set; }

        /// <summary>
        /// WPF reads these two overrides to render and hit-test the children in m_visuals.
        /// </summary>
        protected override int VisualChildrenCount => m_visuals.Count;

        protected override Visual GetVisualChild(int index)
        {
            return m_visuals[index];
        }

        private static void OnIsDisplayedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var layer = (MapVisualsLayer)d;
            // Collapsed takes no layout space, so a hidden layer does not affect arrangement.
            layer.Visibility = (bool)e.NewValue ? Visibility.Visible : Visibility.Collapsed;
        }

        public virtual void Initialize(IMapEngine mapEngine)
        {
            // Must run before MeasurePosition or Reposition, which hand MapEngine to each view.
            MapEngine = mapEngine;
        }

        public virtual void Update(IMapContext context)
        {
        }

        public void MeasurePosition(IEnumerable<IMapObjectView> views)
        {
            // Only views that also implement IMapVisualObject are measured; the others are
            // skipped.
            foreach (IMapVisualObject visual in views.OfType<IMapVisualObject>())
            {
                visual.MeasurePosition(MapEngine);
            }
        }

        public void Reposition(IEnumerable<IMapObjectView> views)
        {
            foreach (IMapObjectView view in views)
            {
                view.Reposition(MapEngine);
            }
        }

        public virtual void AddVisual(Visual visual)
        {
            // A null or already-added visual is ignored, so each visual appears once in both
            // lists.
            if (visual != null && !m_visuals.Contains(visual))
            {
                m_visuals.Add(visual);
                m_children.Add(visual);
            }
        }

        public virtual void RemoveVisual(Visual visual)
        {
            // A visual is removed from both lists so they stay in step.
            m_visuals.Remove(visual);
            m_children.Remove(visual);
        }

        public bool Contains(Visual visual)
        {
            return m_visuals.Contains(visual);
        }

        public bool Contains(IMapObjectView item)
        {
            // Checks the combined list, so it finds views added through InsertChild as well as
            // visuals.
            return m_children.Contains(item);
        }

        public virtual void InsertChild(int index, IMapObjectView item)
        {
            if (item != null && !m_children.Contains(item))
            {
                // The index is clamped into 0..Count. With 4 children, -3 inserts at the front and
                // 10 appends at the end.
                m_children.Insert(Math.Min(Math.Max(index, 0), m_children.Count), item);
            }
        }

        public virtual void Clear()
        {
            // Both lists are emptied together so they never disagree.
            m_visuals.Clear();
            m_children.Clear();
        }

        public void Dispose()
        {
            Dispose(true);
            // No finalizer is declared; the call follows the standard dispose pattern.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Clears the children and releases the engine reference, so the layer holds
                // nothing after disposal.
                Clear();
                MapEngine = null;
            }
        }
    }
}
