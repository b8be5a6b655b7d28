using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using Lantedor.AccessControl.Interfaces.Components;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Interfaces.Credentials;
using Lantedor.Synergis.Common.Interfaces.Components;
using Lantedor.Workspace.Components;

namespace Lantedor.Epsilon.ModuleAccessControl.Controls.Badges
{
    public partial class PrintBadgeButton : UserControl, IComponentConnector, IStyleConnector
    {
        private IWorkspace m_workspace;

        /// <summary>
        /// Backing field for BadgePrinters
        /// </summary>
        private readonly ObservableCollection<IBadgePrinter> m_badgePrinters = new ObservableCollection<IBadgePrinter>();

        /// <summary>
        /// Available badge printers
        /// </summary>
        public ReadOnlyObservableCollection<IBadgePrinter> BadgePrinters
        {
            get
            {
                // A new read-only wrapper is returned on each get, but it reflects changes to the
                // same underlying collection.
                return new ReadOnlyObservableCollection<IBadgePrinter>(m_badgePrinters);
            }
        }

        /// <summary>
        /// Backing field for HasManyBadgePrinters
        /// </summary>
        public static readonly DependencyProperty HasManyBadgePrintersProperty = DependencyProperty.Register("HasManyBadgePrinters", typeof(bool), typeof(PrintBadgeButton));
        /// <summary>
        /// Indicates whether or not there are more than one badge printer in the system.
        /// </summary>
        public bool HasManyBadgePrinters
        {
            get { return (bool)GetValue(HasManyBadgePrintersProperty); }
            set { SetValue(HasManyBadgePrintersProperty, value); }
        }

        /// <summary>
        /// Backing field for SelectedBadgePrinter
        /// </summary>
        public static readonly DependencyProperty SelectedBadgePrinterProperty = DependencyProperty.Register("SelectedBadgePrinter", typeof(IBadgePrinter), typeof(PrintBadgeButton));
        /// <summary>
        /// Indicates the badge printer currently selected.
        /// </summary>
        public IBadgePrinter SelectedBadgePrinter
        {
            get { return (IBadgePrinter)GetValue(SelectedBadgePrinterProperty); }
            set { SetValue(SelectedBadgePrinterProperty, value); }
        }

        public event EventHandler<CanExecuteRoutedEventArgs> CommandPrintEvaluated;
        public event EventHandler<ExecutedRoutedEventArgs> CommandPrintExecuted;

        public PrintBadgeButton()
        {
            InitializeComponent();
            // The context menu lives outside the control's visual tree, so it shares the control's
            // name scope for ElementName bindings such as BadgePrinters and HasManyBadgePrinters
            // to resolve.
            NameScope.SetNameScope(m_printingContextMenu, NameScope.GetNameScope(this));
        }

        /// <summary>
        /// Handle the user selection of a badge printer in the context menu.
        /// </summary>
        /// <param name="sender">The menu item of the selected badge printer</param>
        /// <param name="e">-</param>
        private void OnButtonPrintingContextMenuItemClicked(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem != null)
            {
                SelectedBadgePrinter = menuItem.DataContext as IBadgePrinter;
                if (SelectedBadgePrinter != null && m_workspace.Options != null)
                {
                    // Persists the choice so InitializeBadgePrinters can restore it next time;
                    // requires Initialize to have set the workspace.
                    m_workspace.Options["CredentialEncoder"]["SelectedPrinter"] = SelectedBadgePrinter.UniqueId;
                }
            }
        }

        private void OnCommandPrintCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (CommandPrintEvaluated != null)
            {
                CommandPrintEvaluated(sender, e);
            }
        }

        private void OnCommandPrintExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (CommandPrintExecuted != null)
            {
                CommandPrintExecuted(sender, e);
            }
        }

        public void Initialize(IWorkspace workspace)
        {
            m_workspace = workspace;
            InitializeBadgePrinters();
        }

        /// <summary>
        /// Encoding printers need the credential and document; others print by credential and badge
        /// IDs. Returns false when no printer is selected or required input is null.
        /// </summary>
        public bool Print(ICredential credential, FixedDocument document, Guid credentialId, Guid badgeId)
        {
            if (SelectedBadgePrinter != null)
            {
                if (SelectedBadgePrinter.SupportsEncoding)
                {
                    if (credential != null && document != null)
                    {
                        return SelectedBadgePrinter.PrintAndEncode(document, credential);
                    }
                }
                else
                {
                    return SelectedBadgePrinter.Print(credentialId, badgeId);
                }
            }

            return false;
        }

        private void InitializeBadgePrinters()
        {
            // Clearing first lets Initialize be called again without duplicating printers.
            m_badgePrinters.Clear();
            ReadOnlyCollection<IComponent> badgePrinters = m_workspace.Components[Lantedor.Synergis.Common.Interfaces.Components.Components.BadgePrinter];
            if (badgePrinters != null && badgePrinters.Count > 0)
            {
                //Get the badge printer selected last time
                Guid badgePrinterId = Guid.Empty;
                if (m_workspace.Options != null)
                {
                    // The stored option is cast straight to Guid, so this expects a GUID to be
                    // stored under this key.
                    badgePrinterId = (Guid)m_workspace.Options["CredentialEncoder"]["SelectedPrinter"];
                }

                //Order the list by priority
                foreach (IBadgePrinter badgePrinter in badgePrinters.OfType<IBadgePrinter>().OrderBy(c =>
                {
                    return c.Priority;
                }))
                {
                    //Check if it is the selected one
                    if (badgePrinterId == badgePrinter.UniqueId)
                    {
                        SelectedBadgePrinter = badgePrinter;
                    }

                    //Add the badge printer
                    m_badgePrinters.Add(badgePrinter);
                }
            }

            //Update HasManyBadgePrinters property which determines the visibility of the context menu
            if (BadgePrinters.Count > 1)
            {
                HasManyBadgePrinters = true;
            }

            //Verify that a default printer has been selected, declared as unselected or is disabled
            if (SelectedBadgePrinter == null)
            {
                SelectedBadgePrinter = m_badgePrinters.FirstOrDefault();
            }
        }
    }
}
