/*
 * Runs an upgrade script as separate batches, split on lines that hold only GO in any case, the
 * same way CreatingState splits. Each non-blank batch runs in a command from BuildCommand.
 * Progress is reported after every piece, blank or not, so the count always reaches the total
 * number of pieces.
 */
using System.Text.RegularExpressions;

namespace Lantedor.RoleManagement.Utilities.DatabaseManagement.Upgrades
{
    /// <summary>An upgrade step that runs a script, batch by batch (batches end at lines holding only GO).</summary>
    public class ScriptUpgradeItem : UpgradeItem
    {
        private readonly string m_script;

        public ScriptUpgradeItem(int fromVersion, int toVersion, string script)
            : base(fromVersion, toVersion)
        {
            m_script = script;
        }

        protected override void Execute()
        {
            var batches = Regex.Split(m_script ?? string.Empty, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
            uint done = 0;
            foreach (var batch in batches)
            {
                if (!string.IsNullOrWhiteSpace(batch))
                {
                    using (var command = BuildCommand())
                    {
                        command.CommandText = batch;
                        command.ExecuteNonQuery();
                    }
                }
                // Example: three pieces with a blank last one report 1/3, 2/3 and 3/3.
                OnProgess(++done, (uint)batches.Length);
            }
        }
    }
}
