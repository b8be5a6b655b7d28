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

        /// <summary>Whether the user may run the report of that id (054's protected video drill-down).</summary>
        bool HasPrivilege(System.Guid reportId);

        /// <summary>The drill-down entry that opens the report of that id on the entity; null when there is none.</summary>
        DrillDownDescriptor CreateReportDrillDownDescriptor(System.Guid reportId, System.Guid entity);
    }
}
