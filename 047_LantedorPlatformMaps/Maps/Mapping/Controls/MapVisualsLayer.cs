// Stand-in for the map engine's layer of visuals (the engine is a renderer and is not here): a plain
// element holding the visuals and the views that the map library puts in it, shown while active.
using System;
using System.Windows;
using System.Windows.Media;
using Lantedor.Mapping.Interface;
using Lantedor.Mapping.Interface.Layers;
using Lantedor.Platform.Interfaces.Maps;

namespace Lantedor.Mapping.Controls
{
    public class MapVisualsLayer : FrameworkElement, IMapLayer, IDisposable
    {
        private readonly VisualCollection m_visuals;

        public MapVisualsLayer()
        {
            m_visuals = new VisualCollection(this);
            IsActive = true;
        }

        public Guid Id { get; set; }

        public int Priority { get; set; }

        public string DisplayName { get; set; }

        public bool IsDisplayed { get; set; } = true;

        public bool IsActive { get; set; }

        public IMapEngine MapEngine { get; private set; }

        protected override int VisualChildrenCount => m_visuals.Count;

        protected override Visual GetVisualChild(int index)
        {
            return m_visuals[index];
        }

        public virtual void Initialize(IMapEngine mapEngine)
        {
            MapEngine = mapEngine;
        }

        public virtual void Update(IMapContext context)
        {
        }

        public virtual void AddVisual(Visual visual)
        {
            if (visual != null && !m_visuals.Contains(visual))
            {
                m_visuals.Add(visual);
            }
        }

        public virtual void RemoveVisual(Visual visual)
        {
            m_visuals.Remove(visual);
        }

        public bool Contains(Visual visual)
        {
            return m_visuals.Contains(visual);
        }

        public virtual void InsertChild(int index, IMapObjectView item)
        {
            var visual = item as Visual;
            if (visual != null && !m_visuals.Contains(visual))
            {
                m_visuals.Insert(Math.Min(Math.Max(index, 0), m_visuals.Count), visual);
            }
        }

        public virtual void Clear()
        {
            m_visuals.Clear();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Clear();
                MapEngine = null;
            }
        }
    }
}
