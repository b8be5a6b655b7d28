// Written from its callers in 054 (the tailing page's designer): the widget that edits the size and position of the selected zone.
using System;
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.Widgets
{
    public class SizeAndPositionWidget : Control
    {
        /// <summary>Raised when the user changed what the widget edits.</summary>
        public event EventHandler<EventArgs> ConfigurationChanged;

        protected virtual void OnConfigurationChanged() => ConfigurationChanged?.Invoke(this, EventArgs.Empty);

        /// <summary>Surface units per on-screen pixel: what the widget shows is the element's size and position times it.</summary>
        public double ConversionFactor { get; set; } = 1;

        /// <summary>Reads the selected element's size and position again (it was moved on the surface). This plain form
        /// shows none, so there is nothing to read.</summary>
        public void UpdateElementProperties()
        {
        }
    }
}
