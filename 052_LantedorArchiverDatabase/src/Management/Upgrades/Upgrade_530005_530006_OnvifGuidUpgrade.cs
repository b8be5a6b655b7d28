/*
 * Upgrade step from 530005 to 530006 whose Execute is empty: it runs no SQL and reports no
 * progress.
 */
using Lantedor.Platform.Common;
using Lantedor.RoleManagement.Utilities.DatabaseManagement.Upgrades;

namespace Lantedor.Archiver.Database.Management.Upgrades
{
    internal class Upgrade_530005_530006_OnvifGuidUpgrade : UpgradeItem
    {
        public Upgrade_530005_530006_OnvifGuidUpgrade()
            : base(530005, 530006)
        {
        }

        protected override void Execute()
        {
        }
    }
}
