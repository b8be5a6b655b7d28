// Written from its callers in 054 and 039: an entry of a tile content's drill-down menu (its icon and title), which
// creates the page it opens.
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Pages;

namespace Lantedor.Epsilon.Common.Interfaces.Reporting
{
    public class DrillDownDescriptor
    {
        public ImageSource Icon { get; set; }

        public string Title { get; set; }

        /// <summary>The page the entry opens; null when it opens none (it acted by itself).</summary>
        public virtual IPage Create()
        {
            return null;
        }
    }
}
