// Written from its callers in 054 (the tailing page's designer): the widget that edits the fill and border of the selected zone.
using System;
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.Widgets
{
    public class ColorAndBorderWidget : Control
    {
        /// <summary>Raised when the user changed what the widget edits.</summary>
        public event EventHandler<EventArgs> ConfigurationChanged;

        protected virtual void OnConfigurationChanged() => ConfigurationChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>The fill, its opacity, the border and its thickness a new element starts with.</summary>
        public System.Windows.Media.Brush DefaultFill { get; private set; }
        public double DefaultFillOpacity { get; private set; }
        public System.Windows.Media.Brush DefaultBorder { get; private set; }
        public double DefaultBorderThickness { get; private set; }

        public void InitializeProperties(System.Windows.Media.Brush fill, double fillOpacity, System.Windows.Media.Brush border, double borderThickness)
        {
            DefaultFill = fill;
            DefaultFillOpacity = fillOpacity;
            DefaultBorder = border;
            DefaultBorderThickness = borderThickness;
        }
    }
}
