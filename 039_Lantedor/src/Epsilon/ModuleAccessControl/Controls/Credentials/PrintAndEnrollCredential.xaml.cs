using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lantedor.AccessControl.BusinessObjects;
using Lantedor.AccessControl.Extensions.HID.VertX.Common;
using Lantedor.AccessControl.Interfaces.Components;
using Lantedor.AccessControl.Interfaces.Services;
using Lantedor.AccessControl.Resources.Images;
using Lantedor.Epsilon.ModuleAccessControl.Controls.Badges;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.Common.Framework.Options.Scopes;
using Lantedor.Sentinel.Common.Interfaces.Credentials;
using Lantedor.Synergis.Common.Interfaces.Components;
using Lantedor.Synergis.Common.Interfaces.Entities.Models;
using Lantedor.Windows.Controls;
using Lantedor.Workspace.Components;

namespace Lantedor.Epsilon.ModuleAccessControl.Controls.Credentials
{
    /// <summary>
    /// Interaction logic for PrintAndEnrollCredential.xaml
    /// </summary>
    [CredentialEntryControl(8840, CardEntryControlType.FullControl)]
    public partial class PrintAndEnrollCredential : UserControl, ICredentialEntryControl
    {
        #region Dependency properties

        /// <summary>
        /// Backs SelectedBadgePrinter so bindings can follow the chosen printer;
        /// InitializeBadgePrinters sets it to the first listed printer.
        /// </summary>
        public static readonly DependencyProperty SelectedBadgePrinterProperty = DependencyProperty.Register(
            "SelectedBadgePrinter", typeof(IBadgePrinter), typeof(PrintAndEnrollCredential));

        #endregion

        #region Fields

        /// <summary>
        /// Filled once by Initialize and never cleared, so a second Initialize call would list each
        /// printer twice.
        /// </summary>
        private readonly ObservableCollection<IBadgePrinter> m_badgePrinters = new();
        private IWorkspace m_workspace;

        #endregion

        #region Constructors

        public PrintAndEnrollCredential()
        {
            InitializeComponent();
        }

        #endregion

        #region ICredentialEntryControl implementation

        /// <summary>
        /// Occurs after a credential has been printed and enrolled in the system.
        /// </summary>
        public event EventHandler<CredentialEntryEventArgs> CredentialRetrieved;

        #endregion

        #region Properties

        /// <summary>
        /// Available badge printers
        /// </summary>
        public ReadOnlyObservableCollection<IBadgePrinter> BadgePrinters => new ReadOnlyObservableCollection<IBadgePrinter>(m_badgePrinters);

        /// <summary>
        /// Gets or sets the maximum of badge to print during batch creation.
        /// </summary>
        public int BatchCreationMaximum { get; set; }

        /// <summary>
        /// Gets or sets cardholder for the template settings
        /// </summary>
        public ICardholderModel Cardholder
        {
            // Delegates to the template selector declared in XAML; reading or setting this after
            // Dispose dereferences null.
            get => m_badgeTemplateSelector.Cardholder;
            set => m_badgeTemplateSelector.Cardholder = value;
        }

        /// <summary>
        /// True if batch entry mode is enabled. False otherwise.
        /// </summary>
        public bool IsBatchEntryEnabled { get; set; }

        /// <summary>
        /// True if control is valid and returned credential valid. False otherwise.
        /// </summary>
        public bool IsValid { get; private set; }

        /// <summary>
        /// Control operation mode (see <see cref="CardEntryControlType"/>).
        /// </summary>
        public CardEntryControlType OperationMode { get; set; }

        /// <summary>
        /// True if the control should be displayed in read only mode.
        /// </summary>
        public bool ReadOnlyMode { get; set; }

        /// <summary>
        /// Selected badge printer
        /// </summary>
        public IBadgePrinter SelectedBadgePrinter
        {
            get => (IBadgePrinter)GetValue(SelectedBadgePrinterProperty);
            set => SetValue(SelectedBadgePrinterProperty, value);
        }

        #endregion

        #region ICredentialEntryControl implementation

        public void Dispose()
        {
            // Dispose can be called more than once; the null check makes later calls do nothing.
            if (m_badgeTemplateSelector == null)
            {
                return;
            }
            m_badgeTemplateSelector.Dispose();
            m_badgeTemplateSelector = null;
        }

        /// <summary>
        /// Prints the document from the template selector on the chosen printer and raises
        /// CredentialRetrieved only when the printer returns a credential. A missing printer,
        /// missing document or null credential ends the click silently.
        /// </summary>
        private void OnPrintAndEnrollClick(object sender, RoutedEventArgs e)
        {
            var printer = SelectedBadgePrinter;
            if (printer == null)
            {
                return;
            }

            var document = m_badgeTemplateSelector.GetDocument();
            if (document == null)
            {
                return;
            }

            var credential = printer.PrintAndEnroll(document);
            if (credential != null)
            {
                // This event is the only way the enrolled credential leaves the control, because
                // GetCredential always returns null.
                CredentialRetrieved?.Invoke(this, new CredentialEntryEventArgs(new CredentialEntry(credential)));
            }
        }

        /// <summary>
        /// Gets the credential.
        /// </summary>
        /// <returns></returns>
        public CredentialEntry GetCredential()
        {
            // The credential is delivered through CredentialRetrieved instead, so callers must
            // subscribe rather than poll.
            return null;
        }

        /// <summary>
        /// Initializes this instance with specified parameter. This method is called immediately after instantiation.
        /// </summary>
        /// <param name="workspace">Reference to the workspace where the control is to be used</param>
        public void Initialize(IWorkspace workspace)
        {
            // The workspace is stored before loading printers because InitializeBadgePrinters
            // reads components from it.
            m_workspace = workspace;
            m_badgeTemplateSelector.Initialize(workspace);
            InitializeBadgePrinters();
        }

        public void LoadUserSettings()
        {
            // No user settings
        }

        public void SaveUserSettings()
        {
            // No user settings
        }

        #endregion

        #region Methods

        private void InitializeBadgePrinters()
        {
            // Assumes the workspace is the Lantedor.Workspace implementation; any other IWorkspace
            // throws InvalidCastException here.
            var badgePrinters = ((Lantedor.Workspace.IWorkspace)m_workspace).Components[Lantedor.Synergis.Common.Interfaces.Components.Components.BadgePrinter];
            if (badgePrinters == null)
            {
                return;
            }

            // Only printers that can read the card back are listed, ordered by ascending Priority,
            // so a printer with Priority 1 comes before one with Priority 5.
            foreach (var badgePrinter in badgePrinters.OfType<IBadgePrinter>().OrderBy(c => c.Priority).Where(c => c.SupportsDecoding))
            {
                m_badgePrinters.Add(badgePrinter);
            }

            // With no capable printer, SelectedBadgePrinter stays null and the click handler does
            // nothing.
            if (m_badgePrinters.Count > 0)
            {
                SelectedBadgePrinter = m_badgePrinters.FirstOrDefault();
            }
        }

        #endregion
    }
}
