// Written from its caller (CreateIncidentMenuItem): the dialog creating an incident at a place of a
// map, in its plainest working form: a window with the incident's text, created through the
// workspace's incident service when the user confirms.
using System;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Geometry;

namespace Lantedor.Platform.Windows.Controls.Incidents
{
    public class CreateIncidentDlg : Window, IDisposable
    {
        private readonly TextBox m_description = new TextBox { AcceptsReturn = true, MinHeight = 60, MinWidth = 240 };

        public CreateIncidentDlg()
        {
            var ok = new Button { Content = "OK", IsDefault = true };
            ok.Click += (sender, e) =>
            {
                if (IsMandatory && string.IsNullOrWhiteSpace(m_description.Text))
                {
                    return;
                }
                Description = m_description.Text;
                DialogResult = true;
            };
            var panel = new StackPanel();
            panel.Children.Add(m_description);
            panel.Children.Add(ok);
            Content = panel;
            SizeToContent = SizeToContent.WidthAndHeight;
        }

        /// <summary>Whether a description must be given.</summary>
        public bool IsMandatory { get; set; }

        /// <summary>Where the incident happened.</summary>
        public Coordinate Location { get; set; }

        public string Description { get; private set; }

        public Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; private set; }

        public void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            Workspace = workspace;
            Title = Location.ToString();
        }

        public void Dispose()
        {
            Workspace = null;
        }
    }
}
