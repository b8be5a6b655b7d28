// Written from its caller in 043 (the input dialog gives a legacy plug-in's input control its areas and settings).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Lantedor.IntrusionDetection.Ddk.Controls;
using Lantedor.IntrusionDetection.Interfaces;

namespace Lantedor.IntrusionDetection.UnitExtensions
{
    /// <summary>A legacy plug-in's input control (the intrusion kit's) as the control a newer plug-in gives.</summary>
    public class DdkInputCtlAdapter : IXMultiSettingsControl
    {
        private IList<XElement> m_settings = new List<XElement>();

        public DdkInputCtlAdapter(InputControl ddkControl)
        {
            DdkControl = ddkControl;
        }

        public InputControl DdkControl { get; private set; }

        /// <summary>The inputs' settings; the kit's control edits the elements it is given in place.</summary>
        public IList<XElement> Settings
        {
            get { return m_settings; }
            set
            {
                m_settings = value.ToList();
                DdkControl.SetSettings(m_settings);
            }
        }

        /// <summary>The kit's input control tells of no change.</summary>
        public event EventHandler Modified
        {
            add { }
            remove { }
        }
    }
}
