using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.DrillsDown;

namespace Lantedor.Epsilon.ModuleAccessControl.DrillsDown
{
    /// <summary>
    /// Drill down implementation for the Asset
    /// </summary>
    [EntityDrillDown(EntityType.Asset)]
    public sealed class DrillDownAsset : Lantedor.Synergis.Windows.Data.DrillsDown.DrillDownBase
    {

        /// <summary>
        /// Determines if the specified node can be inserted and kept in the drill down
        /// The filter (assignments etc, as defined with CanInsert()) will not be applied anymore
        /// if the node is under a parent with a drill down that has CustomFilter = true. In that case
        /// the used must also filter the possibility to remove or not with this specific method.
        /// </summary>
        /// <param name="node">The node to analyze</param>
        /// <returns>true if the node can be inserted and kept</returns>
        public override bool CanInsert(Lantedor.Platform.Interfaces.DrillDown.IDrillDownTreeNode node)
        {
            // Assets cannot have anything inserted through this drill down.
            return false;
        }

        /// <summary>
        /// Determines if the specified node can be inserted and kept in the drill down
        /// </summary>
        /// <param name="node">The node to analyse</param>
        /// <returns>true if the node can be inserted and kept</returns>
        public override bool CanRemove(Lantedor.Platform.Interfaces.DrillDown.IDrillDownTreeNode node)
        {
            // Existing nodes under an asset can never be removed either, making this panel
            // read-only.
            return false;
        }
    }
}
