// Written from its caller in 039 (the launch import tool command runs it in a wizard dialog): the import tool, which
// creates cardholders from a file. The tool's own pages (column mapping, credentials, groups) are not in the checkout:
// this plain form has one page that names a text file of one cardholder a line, "first name,last name", and its end
// creates them in one Directory update.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls.Wizards;
using Lantedor.Platform.Windows.Controls.Wizards.Pages;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Windows.Controls.Wizards;

namespace Lantedor.AccessControl.Windows.Controls.ImportTool
{
    public class ImportToolWizardStateMachine : WorkspaceDependantWizardStateMachine
    {
        private readonly FilePage m_filePage;

        public ImportToolWizardStateMachine(IWorkspace workspace)
            : base(workspace)
        {
            m_filePage = new FilePage(this) { IsCreationPage = true };
            WizardPages.Add(m_filePage);
        }

        protected override IWizardPage InitialWizardPage => m_filePage;

        /// <summary>The cardholders of the file's lines: the first and last name, separated by a comma; blank lines are
        /// skipped and a line without a comma is a first name only.</summary>
        public static List<KeyValuePair<string, string>> ReadCardholders(IEnumerable<string> lines)
        {
            return lines.Where(line => !string.IsNullOrWhiteSpace(line))
                .Select(line => line.Split(new[] { ',' }, 2))
                .Select(fields => new KeyValuePair<string, string>(fields[0].Trim(), fields.Length > 1 ? fields[1].Trim() : string.Empty))
                .ToList();
        }

        /// <summary>Creates one cardholder a line of the file and writes them to the Directory; false (nothing kept) when
        /// the Directory refuses one.</summary>
        public override bool CreateEntity()
        {
            var manager = Proxy.EntityManager;
            foreach (var names in ReadCardholders(File.ReadAllLines(m_filePage.FilePath)))
            {
                var cardholder = manager.CreateEntity<IBOCardholder>(EntityType.Cardholder);
                if (cardholder == null)
                {
                    manager.Rollback();
                    return false;
                }
                cardholder.FirstName = names.Key;
                cardholder.LastName = names.Value;
                cardholder.Name = (names.Key + " " + names.Value).Trim();
            }

            SystemError error;
            if (manager.UpdateDS(out error))
                return true;
            manager.Rollback();
            return false;
        }

        /// <summary>The page that names the file (titled as the command that opens the tool).</summary>
        private sealed class FilePage : WizardPageBase
        {
            private readonly TextBox m_path = new TextBox { MinWidth = 300 };

            public FilePage(WizardStateMachine stateMachine)
                : base(stateMachine, TLanguage.GetString(1969))
            {
                m_path.TextChanged += (sender, e) => RaiseStateChanged();
                Content = m_path;
            }

            public string FilePath => m_path.Text;

            public override bool IsStateValid => File.Exists(FilePath);
        }
    }
}
