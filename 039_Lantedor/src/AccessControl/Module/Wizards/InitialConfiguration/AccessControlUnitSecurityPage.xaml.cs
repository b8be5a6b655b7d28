using Lantedor.AccessControl.Module.Internal;
using Lantedor.Platform.Windows.Controls.Wizards.Pages;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Windows.Data;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Platform.Interfaces.UnitDiscovery;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
namespace Lantedor.AccessControl.Module.Wizards.InitialConfiguration
{
    /// <summary>
    /// Interaction logic for AccessControlUnitSecurityPage.xaml
    /// </summary>
    ///
    /// <summary>
    /// Initial configuration wizard step for access control unit security.
    /// </summary>
    [FeatureAvailability(new string[] { "3b68e4de-4e4e-406f-9212-41f340717a6a" })]
    public partial class AccessControlUnitSecurityPage : WizardPageBase, IInitialConfigurationWizardPage
    {
        #region Dependency properties

        // Bound by the Caps Lock warning text in the page XAML; false by default, so the warning
        // stays hidden until a refresh reads the keyboard state.
        public static readonly DependencyProperty ShowCapsLockWarningProperty = DependencyProperty.Register(
            name: "ShowCapsLockWarning",
            propertyType: typeof(bool),
            ownerType: typeof(AccessControlUnitSecurityPage),
            typeMetadata: new PropertyMetadata(false)
            );

        // Bound two-way to the user name box and updated on every keystroke, so Save and
        // BuildSummary see the current text without waiting for focus to leave.
        public static readonly DependencyProperty UsernameProperty = DependencyProperty.Register(
            name: "Username",
            propertyType: typeof(string),
            ownerType: typeof(AccessControlUnitSecurityPage),
            typeMetadata: new PropertyMetadata(string.Empty)
        );

        #endregion

        #region Public properties

        public string Username
        {
            get
            {
                return (string)GetValue(UsernameProperty);
            }

            set
            {
                SetValue(UsernameProperty, value);
            }
        }

        // Read straight from the password box at the moment of the call, with no dependency
        // property behind it, so it holds no copy of the text.
        public string Password
        {
            get
            {
                return m_txtPassword.Password;
            }
        }

        public bool ShowCapsLockWarning
        {
            get
            {
                return (bool)GetValue(ShowCapsLockWarningProperty);
            }

            set
            {
                SetValue(ShowCapsLockWarningProperty, value);
            }
        }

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
            get { return 300; }
        }

        /// <summary>
        /// Gets the title of the wizard step in the initial configuration wizard.
        /// </summary>
        public override string StepTitle
        {
            get
            {
                return TLanguage.GetString(11073);
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Initializes a new instance of <see cref="AccessControlUnitSecurityPage"/>.
        /// </summary>
        public AccessControlUnitSecurityPage()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Builds the summary information based on the page state.
        /// </summary>
        /// <param name="summary">
        /// The collection to which the summary entries are added.
        /// </param>
        public override void BuildSummary(ref Collection<TreeViewItem> summary)
        {
            // An empty user name shows a placeholder string in the summary instead of a blank
            // after the colon.
            var usernameToDisplay = string.IsNullOrEmpty(Username) ? TLanguage.GetString(570) : Username;
            var usernameItem = string.Format("{0}: {1}", TLanguage.GetString(11074), usernameToDisplay);
            var item = new TreeViewItem { Header = usernameItem };
            summary.Add(item);
        }

        /// <inheritdoc/>
        public override void Initialize()
        {
            base.Initialize();
            // Runs on every Initialize, so coming back to this page clears both fields;
            // credentials typed earlier must be entered again.
            CleanUp();
            // The key handlers only catch changes made while the page has focus, so the state is
            // read again here when the page opens.
            RefreshCapsLockWarning();
        }

        /// <summary>
        /// Applies the entered credentials to the discovered access control units.
        /// </summary>
        /// <remarks>
        /// Note that the wizard framework is responsible for calling this method.
        /// </remarks>
        public override void Save()
        {
            base.Save();

            if (Workspace != null)
            {
                var unitExtensionManager = Workspace.Services.Get<IUnitExtensionService>();
                if (unitExtensionManager != null)
                {
                    // Names are in lower case because each manufacturer name is lowered before the
                    // lookup; a mixed-case entry here would never match.
                    var manufacturers = new List<string> { "smc", "hid vertx" };

                    foreach (var manufacturer in unitExtensionManager.Manufacturers)
                    {
                        if (manufacturers.Contains(manufacturer.Name.ToLower()))
                        {
                            // Drivers in the list are switched on but never switched off; a driver
                            // that was already active is kept and also gets the credentials when
                            // it is an access control driver.
                            manufacturer.IsActive = true;
                        }
                        // Checked after the activation above so a driver turned on in this same
                        // pass still gets the credentials on its discovered units.
                        if (manufacturer.IsActive && manufacturer.TypeOfUnit == UnitType.AccessControlUnit)
                        {
                            foreach (var unit in manufacturer.Discoveries)
                            {
                                var discoverable = unit.Value;

                                // A discovery entry may have no unit object; such entries are
                                // skipped.
                                if (discoverable != null)
                                {
                                    discoverable.ChangeUsernameAndPassword(Username, Password, false);
                                }
                            }
                        }
                    }
                    // Called once after the loop, even when nothing matched, so driver activation
                    // is saved along with the credential changes.
                    unitExtensionManager.SaveExtensionSettings();
                }
            }
        }

        #endregion

        #region Private methods

        private void CleanUp()
        {
            Username = string.Empty;
            m_txtPassword.Reset();
        }

        private void RefreshCapsLockWarning()
        {
            ShowCapsLockWarning = Keyboard.IsKeyToggled(Key.Capital);
        }
        #endregion

        #region Event handlers

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // Only the Caps Lock key changes the warning; other keys leave it as it is.
            if (e.Key == Key.Capital)
            {
                RefreshCapsLockWarning();
            }
        }

        // Wired to both the user name and password boxes, so the warning is correct again after
        // Caps Lock was toggled in another window.
        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            RefreshCapsLockWarning();
        }

        #endregion
    }
}
