// Written from its caller in 048 (Tile's Reports menu).
using System.Collections.Generic;
using System.Windows.Controls;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Epsilon.Common.Interfaces.Reporting
{
    /// <summary>The workspace's reports.</summary>
    public interface IReportService
    {
        /// <summary>The menu entries that open the reports about what the content shows.</summary>
        IEnumerable<MenuItem> GetDrillDownMenuItems(ITileContentGroup content, bool includeSubContents);
    }
}
