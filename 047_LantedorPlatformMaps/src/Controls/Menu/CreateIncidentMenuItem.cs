/*
 * Context menu item that opens the incident creation dialog, pre-filled with the map coordinate
 * given at construction. It keeps the workspace and location from its constructor and registers a
 * type style based on "PianoGlassMenuItem" in its static constructor. On click it builds,
 * configures and modally shows the dialog, then disposes it.
 */
using System.Windows;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Geometry;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Platform.Windows.Controls.Incidents;

namespace Lantedor.Platform.Maps.Controls.Menu
{
    /// <summary>
    /// Represent the create incident menu item.
    /// </summary>
    internal sealed class CreateIncidentMenuItem : MenuItem
    {
        private readonly IWorkspace m_workspace;
        private readonly Coordinate m_location;

        /// <summary>
        /// Style registration happens once per type. Any failure is ignored, so the item falls back
        /// to the default MenuItem appearance.
        /// </summary>
        static CreateIncidentMenuItem()
        {
            try
            {
                Style dynamicListViewItemStyle = Application.Current.Resources["PianoGlassMenuItem"] as Style;
                if (dynamicListViewItemStyle != null)
                {
                    Style itemContainerControlStyle = new Style(typeof(CreateIncidentMenuItem), dynamicListViewItemStyle);
                    Application.Current.Resources.Add(typeof(CreateIncidentMenuItem), itemContainerControlStyle);
                }
            }
            catch
            {
                //ignore
            }
        }

        /// <summary>
        /// Create a new instance of <see cref="CreateIncidentMenuItem"/> class.
        /// </summary>
        /// <param name="workspace">Current <see cref="IWorkspace"/>.</param>
        /// <param name="location">The location of the item.</param>
        public CreateIncidentMenuItem(IWorkspace workspace, Coordinate location)
        {
            m_workspace = workspace;
            m_location = location;

            Header = TLanguage.GetString(12122);
            Icon = ImageProvider.GetImageWPF(Images.SmallImage.Incident);
        }

        /// <summary>
        /// Called when the menu item is clicked
        /// </summary>
        protected override void OnClick()
        {
            base.OnClick();
            // The using block disposes the dialog once ShowDialog returns, however the dialog was
            // closed.
            using (CreateIncidentDlg createIncidentDlg = new CreateIncidentDlg())
            {
                // The owner comes from the workspace's active monitor window, so the modal dialog
                // belongs to that window and not to the menu. All properties are set before
                // Initialize and ShowDialog are called.
                createIncidentDlg.Owner = m_workspace.ActiveMonitor.Window;
                createIncidentDlg.ShowInTaskbar = false;
                createIncidentDlg.IsMandatory = false;
                createIncidentDlg.Location = m_location;
                createIncidentDlg.Initialize(m_workspace);
                createIncidentDlg.ShowDialog();
            }
        }
    }
}
