/*
 * Builds the menu of card entry control types for creating a credential, and handles the command
 * its items raise. Initialize must run first, because it stores the workspace and the credential
 * management page view that every later call uses. ShowCredentialMenu turns the add and
 * modify-owner privileges of the view's credential creator into an allowed entry mode. It asks the
 * credential management service for matching control types and adds one item per type, each bound
 * to the DisplayControl command with the type as its parameter. The executed-command handler
 * creates a control of that type in credential-only mode, reads a credential from it, disposes it
 * and passes any result to the view.
 */
using Lantedor.AccessControl.Interfaces.Services;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleAccessControl.Controls;
using Lantedor.Epsilon.ModuleAccessControl.Pages.Common.Management;
using Lantedor.Synergis.Windows.Data;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Microsoft.Win32;

namespace Lantedor.Epsilon.ModuleAccessControl.Pages.Credential.Management.Panes
{
    /// <summary>
    /// Interaction logic for BottomPane.xaml
    /// </summary>
    public partial class BottomPane : UserControl, IDisposable
    {
        /// <summary>
        /// Backs Presenter so it can be bound. It has no default value and stays null until
        /// Initialize sets it.
        /// </summary>
        public static readonly DependencyProperty PresenterProperty =
            DependencyProperty.Register(nameof(Presenter), typeof(EntityPagePresenter), typeof(BottomPane));

        /// <summary>
        /// Gets the current page presenter for the <see cref="CardholderPage" />
        /// </summary>
        /// <value>The page's presenter.</value>
        public EntityPagePresenter Presenter
        {
            get { return (EntityPagePresenter)GetValue(PresenterProperty); }
            set { SetValue(PresenterProperty, value); }
        }

        /// <summary>
        /// Set only by Initialize, so ShowCredentialMenu and the command handler both need
        /// Initialize to have run first.
        /// </summary>
        private CredentialManagementPageView m_view;
        private IWorkspace m_workspace;

        /// <summary>
        /// Constructor
        /// </summary>
        public BottomPane()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
        }

        private void OnCommandDisplayControlExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // A parameter that is not a Type makes the handler do nothing, though the event is
            // still marked handled.
            var controlType = e.Parameter as System.Type;

            if (controlType != null)
            {
                var service = m_workspace.Services.Get<ICredentialManagementService>();

                if (service != null)
                {
                    //Show card entry
                    var control = service.CreateCardEntryControl(controlType);
                    // Credential-only mode is forced here whatever entry mode was used to build
                    // the menu the type came from.
                    control.OperationMode = CardEntryControlType.CredentialOnly;
                    var entry = service.GetCredentialFromControl(control);
                    // The control is disposed as soon as the credential has been read; only the
                    // returned entry is used afterwards.
                    control.Dispose();
                    control = null;

                    // A null entry leaves the view unchanged.
                    if (entry != null)
                    {
                        m_view.InitializeCredentials(entry);
                    }
                }
            }
            // Marked handled on every path, including when there is no type or no service.
            e.Handled = true;
        }

        /// <summary>
        /// Initialize the control
        /// </summary>
        public void Initialize(IWorkspace workspace, EntityPagePresenter presenter, CredentialManagementPageView view)
        {
            m_workspace = workspace;
            Presenter = presenter;
            m_view = view;
        }

        /// <summary>
        /// Show the credential creation menu
        /// </summary>
        public void ShowCredentialMenu()
        {
            // Uses the context menu attached to the create button; without one the method does
            // nothing.
            var contextMenu = m_btnCreateCredential.ContextMenu;
            if (contextMenu == null)
            {
                return;
            }

            // Cleared first so that repeated calls rebuild the items instead of appending to them.
            contextMenu.Items.Clear();

            List<System.Type> controlsTypes = null;
            var service = m_workspace.Services.Get<ICredentialManagementService>();
            if (service != null)
            {
                // Null when the user has neither privilege; the list then stays null and no menu
                // opens.
                CardEntryControlType? controlType = RetrieveCurrentAllowedEntryType();

                if (controlType != null)
                {
                    controlsTypes = service.EnumerateCardEntryControls(controlType.Value);
                }
            }

            if (controlsTypes != null)
            {
                foreach (var controlType in controlsTypes)
                {
                    // These two entry types are never offered in this menu.
                    if (controlType != typeof(RequestCardEntry) && controlType != typeof(ExistingCardEntry))
                    {
                        MenuItem item = new MenuItem();
                        item.Header = service.GetCardEntryControlName(controlType);
                        item.Command = Lantedor.Synergis.Windows.Data.SynergisCommands.General.DisplayControl;
                        item.CommandParameter = controlType;

                        contextMenu.Items.Add(item);
                    }
                }

                // Opens whenever the service returned a list, even if every type was filtered out
                // and the menu is empty.
                contextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// Maps the two privileges to an entry mode: add plus modify-owner gives All, add alone
        /// gives CredentialOnly, modify-owner alone gives CredentialOnlyFilterOwner, and neither
        /// gives null.
        /// </summary>
        private CardEntryControlType? RetrieveCurrentAllowedEntryType()
        {
            CardEntryControlType? controlType = null;
            var isAddAllowed = m_view.m_credentialCreator.Presenter.UserPrivileges.Add.IsAllowed;
            var isModifyOwnerAllowed = m_view.m_credentialCreator.Presenter.UserPrivileges.ModifyOwner.IsAllowed;
            if (isAddAllowed)
            {
                controlType = isModifyOwnerAllowed ? CardEntryControlType.All : CardEntryControlType.CredentialOnly;
            }
            else if (isModifyOwnerAllowed)
            {
                controlType = CardEntryControlType.CredentialOnlyFilterOwner;
            }

            return controlType;
        }
    }
}
