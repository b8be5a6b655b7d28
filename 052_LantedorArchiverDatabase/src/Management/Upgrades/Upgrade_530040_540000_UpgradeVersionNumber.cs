/*
 * Upgrade step from 530040 to 540000 that runs no SQL. Execute only reports progress as complete,
 * one of one, so this version jump carries no schema change.
 */
using Lantedor.Platform.Common;
using Lantedor.RoleManagement.Utilities.DatabaseManagement.Upgrades;

namespace Lantedor.Archiver.Database.Management.Upgrades
{
    internal class Upgrade_530040_540000_UpgradeVersionNumber : UpgradeItem
    {
        /// <summary>
        /// Update the version number in the version table
        /// </summary>
        public Upgrade_530040_540000_UpgradeVersionNumber()
            : base(530040, 540000)
        {
        }

        protected override void Execute()
        {
            OnProgess(1, 1);
        }
    }
}
