// Written from its caller (GeographicMapCanvas): the dialog of a map's advanced settings, in its plainest
// working form: the scale of an image map's tiles, applied to the map when the user applies it.
using System;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Maps.Controls
{
    public class AdvancedMapSettingsDlg : Window, IDisposable
    {
        private readonly TextBox m_scale = new TextBox();

        public AdvancedMapSettingsDlg()
        {
            var apply = new Button { Content = "OK", IsDefault = true };
            apply.Click += (sender, e) =>
            {
                double scale;
                if (double.TryParse(m_scale.Text, out scale) && scale > 0)
                {
                    ScaleFactor = scale;
                    Apply?.Invoke(this, EventArgs.Empty);
                }
                Hide();
            };
            var panel = new StackPanel();
            panel.Children.Add(m_scale);
            panel.Children.Add(apply);
            Content = panel;
            SizeToContent = SizeToContent.WidthAndHeight;
        }

        /// <summary>Raised when the user applies the settings.</summary>
        public event EventHandler Apply;

        /// <summary>The map's meters per unit, as the user set it.</summary>
        public double ScaleFactor { get; private set; }

        public Guid MapId { get; private set; }

        public void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, Guid mapId)
        {
            MapId = mapId;
            var map = workspace?.Proxy?.EntityManager.GetEntity<IBOMap>(mapId);
            ScaleFactor = map != null ? map.ScaleFactor : 0;
            m_scale.Text = ScaleFactor.ToString();
        }

        public void Dispose()
        {
            Close();
        }
    }
}
