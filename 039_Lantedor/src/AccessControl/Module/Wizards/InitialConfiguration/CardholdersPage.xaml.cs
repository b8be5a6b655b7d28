using Lantedor.AccessControl.Module.Internal;
using Lantedor.Platform.Windows.Controls.Wizards.Pages;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
namespace Lantedor.AccessControl.Module.Wizards.InitialConfiguration
{
    /// <summary>
    /// Interaction logic for CardholdersPage.xaml
    /// </summary>
    ///
    /// <summary>
    /// Initial configuration wizard step for cardholders.
    /// </summary>
    [FeatureAvailability(new string[] { "3b68e4de-4e4e-406f-9212-41f340717a6a" })]
    public partial class CardholdersPage : WizardPageBase, IInitialConfigurationWizardPage
    {
        #region Dependency properties

        #region IsCardholderManagementTaskSelected

        // Defaults to true, so management is chosen unless the operator picks import. Only the
        // first radio button is bound; the shared group name clears it when the import button is
        // checked, which makes this false.
        public static readonly DependencyProperty IsCardholderManagementTaskSelectedProperty = DependencyProperty.Register(
            name: "IsCardholderManagementTaskSelected",
            propertyType: typeof(bool),
            ownerType: typeof(CardholdersPage),
            typeMetadata: new PropertyMetadata(true)
            );

        public bool IsCardholderManagementTaskSelected
        {
            get
            {
                return (bool)GetValue(IsCardholderManagementTaskSelectedProperty);
            }

            set
            {
                SetValue(IsCardholderManagementTaskSelectedProperty, value);
            }
        }

        #endregion
        #endregion

        #region Public properties

        /// <summary>
        /// Determines whether the step is shown in the wizard page.
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets a value determining whether the wizard step is valid. This value
        /// is used by the wizard to determine whether the user can advance or
        /// exit the wizard.
        /// </summary>
        public override bool IsStateValid
        {
            get
            {
                return true;
            }
        }

        /// <inheritdoc/>
        public int Priority
        {
            get { return 320; }
        }

        /// <summary>
        /// Gets the title of the wizard step in the initial configuration wizard.
        /// </summary>
        public override string StepTitle
        {
            get
            {
                return TLanguage.GetString(146);
            }
        }

        #endregion
        #region Public methods

        /// <summary>
        /// Initializes a new instance of <see cref="CardholdersPage"/>.
        /// </summary>
        public CardholdersPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the summary information based on the page state.
        /// </summary>
        /// <param name="summary">
        /// The collection to which the summary entries are added.
        /// </param>
        public override void BuildSummary(ref Collection<TreeViewItem> summary)
        {
            string item;
            // The two branches differ only in the second string, one for each of the two choices.
            if (IsCardholderManagementTaskSelected)
            {
                item = string.Format("{0}: {1}", TLanguage.GetString(146), TLanguage.GetString(11077));
                summary.Add(new TreeViewItem { Header = item });
            }
            else
            {
                item = string.Format("{0}: {1}", TLanguage.GetString(146), TLanguage.GetString(11079));
                summary.Add(new TreeViewItem { Header = item });
            }
        }

        /// <summary>
        /// Saves the data from the Wizard page to the stateMachine.
        /// </summary>
        /// <remarks>
        /// Note that the wizard framework is responsible for calling this method.
        /// </remarks>
        public override void Save()
        {
            base.Save();

            // When the wizard's state machine is not the initial configuration type, nothing is
            // saved and the choice is dropped.
            if (StateMachine is IInitialConfigurationWizardStateMachine IcwStateMachine)
            {
                // The two flags are always written as opposites, so exactly one follow-up action
                // is requested: managing cardholders or starting the import tool.
                IcwStateMachine.ShouldStartCardholderManagementTask = IsCardholderManagementTaskSelected;
                IcwStateMachine.ShouldLaunchImportTool = !IsCardholderManagementTaskSelected;
            }
        }

        #endregion
    }
}
