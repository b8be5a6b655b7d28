// Written from its callers in 054 (the preset dialog the Server Admin opens to pick a camera's preset): lists the
// camera's PTZ presets by their ids and names, as its PTZ capabilities number them.
using System;
using System.Linq;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance;

namespace Lantedor.Epsilon.Common.Interfaces.UI
{
    public class PtzPresetSelector : UserControl, IDisposable
    {
        private readonly ComboBox m_presets = new ComboBox { DisplayMemberPath = "Name", SelectedValuePath = "Id", MinWidth = 200 };

        public PtzPresetSelector()
        {
            Content = m_presets;
        }

        /// <summary>The preset chosen; -1 for none (or one the camera does not have).</summary>
        public int PresetId
        {
            get { return m_presets.SelectedValue is int id ? id : -1; }
            set { m_presets.SelectedValue = value; }
        }

        /// <summary>The camera has presets to choose from.</summary>
        public bool IsEditable
        {
            get { return m_presets.Items.Count > 0; }
        }

        /// <summary>Lists the camera's presets, from its preset base on.</summary>
        public void Initialize(IWorkspace workspace, IBOCamera camera)
        {
            var capabilities = camera != null && camera.IsPtz ? camera.PTZCapabilities : null;
            m_presets.ItemsSource = capabilities == null ? null :
                Enumerable.Range(capabilities.PresetBase, capabilities.NumberOfPresets)
                    .Select(i => new XmlPtzNameAndId { Id = i, Name = camera.PtzGetPresetName(i) }).ToList();
        }

        public void Dispose()
        {
            m_presets.ItemsSource = null;
        }
    }
}
