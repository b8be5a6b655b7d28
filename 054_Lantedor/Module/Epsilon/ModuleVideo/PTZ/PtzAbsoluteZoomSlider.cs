// Written from its callers in 054 (the PTZ video control, whose XAML holds it: the slider of the camera's absolute
// zoom). Its value runs from 0 to 100 over the zoom factors 1 to the presenter's maximum (evenly: the callers only
// need the order and the two ends); moving it zooms the camera to the factor it stands for.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Epsilon.ModuleVideo.PTZ
{
    public partial class PtzAbsoluteZoomSlider : Slider, IDisposable
    {
        private bool m_isUpdating;

        public PtzAbsoluteZoomSlider()
        {
            Minimum = 0;
            Maximum = 100;
            Orientation = Orientation.Vertical;
        }

        public PtzControlPresenter Presenter { get; private set; }

        public void Initialize(PtzControlPresenter presenter)
        {
            Presenter = presenter;
            Update();
        }

        /// <summary>Shows the slider for a camera with an absolute zoom, at the zoom the camera is at.</summary>
        public void Update()
        {
            Visibility = Presenter != null && Presenter.SupportAbsoluteZoom ? Visibility.Visible : Visibility.Collapsed;
            if (Presenter == null)
                return;
            m_isUpdating = true;
            try
            {
                Value = GetNormalizedZoomValue(Presenter.TheoricalCurrentZoom);
            }
            finally
            {
                m_isUpdating = false;
            }
        }

        /// <summary>The slider value (0 to 100) of a zoom factor.</summary>
        public double GetNormalizedZoomValue(double zoomValue)
        {
            double maximum = MaximumZoomFactor;
            if (maximum <= 1)
                return 0;
            return Math.Max(0, Math.Min(100, (zoomValue - 1) / (maximum - 1) * 100));
        }

        /// <summary>The zoom factor of a slider value (0 to 100).</summary>
        public double GetZoomValue(double normalizedZoomValue)
        {
            return 1 + Math.Max(0, Math.Min(100, normalizedZoomValue)) / 100 * (MaximumZoomFactor - 1);
        }

        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            if (!m_isUpdating && Presenter != null)
                Presenter.ZoomTo(GetZoomValue(newValue));
        }

        public void Dispose()
        {
            Presenter = null;
        }

        private double MaximumZoomFactor => Presenter != null ? Math.Max(1, Presenter.MaximumZoomFactor) : 1;
    }
}
