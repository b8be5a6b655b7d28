using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Xml.Linq;

namespace Lantedor.IntrusionDetection.Ddk.Controls
{
    /// <summary>Base of a panel plug-in's Input control; the kit creates it with the culture to show.</summary>
    public class InputControl : UserControl
    {
        // What 043's input dialog hands a legacy plug-in's control before it shows it.
        /// <summary>The areas of the input's unit, that the control offers the input to.</summary>
        public IReadOnlyList<IntrusionArea> IntrusionAreas { get; set; }

        /// <summary>The unit's own settings (its extension XML).</summary>
        public XElement UnitSettings { get; set; }

        /// <summary>The settings of the inputs edited, one element an input.</summary>
        protected IList<XElement> Settings { get; private set; } = new List<XElement>();

        public virtual void SetSettings(IEnumerable<XElement> settings)
        {
            Settings = settings.ToList();
        }

        /// <summary>Called before the dialog hands the control its areas and settings; a plug-in reloads what it shows.</summary>
        public virtual void RefreshData()
        {
        }
    }
}
