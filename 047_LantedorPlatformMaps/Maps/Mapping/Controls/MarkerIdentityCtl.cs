// Written from its caller (KmlLayer): the popup content naming a KML placemark, in its plainest working
// form: its name and description; it tells when the user closes it.
using System;
using System.Windows.Controls;

namespace Lantedor.Mapping.Controls
{
    public class MarkerIdentityCtl : UserControl
    {
        private readonly TextBlock m_name = new TextBlock();
        private readonly TextBlock m_description = new TextBlock();

        public MarkerIdentityCtl()
        {
            var close = new Button { Content = "x" };
            close.Click += (sender, e) => Hiden?.Invoke();
            var panel = new StackPanel();
            panel.Children.Add(close);
            panel.Children.Add(m_name);
            panel.Children.Add(m_description);
            Content = panel;
        }

        /// <summary>Raised when the user closes the popup.</summary>
        public event Action Hiden;

        public string MarkerName
        {
            get { return m_name.Text; }
            set { m_name.Text = value; }
        }

        public string MarkerDescription
        {
            get { return m_description.Text; }
            set { m_description.Text = value; }
        }
    }
}
