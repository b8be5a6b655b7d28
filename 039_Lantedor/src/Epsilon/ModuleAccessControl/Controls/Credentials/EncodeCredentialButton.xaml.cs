/*
 * Lists the workspace's credential encoder components, ordered by priority, and keeps track of
 * which one is selected, storing that choice by unique id in the workspace options under
 * "CredentialEncoder"/"SelectedCredentialEncoder". Initialize must be called first: it stores the
 * workspace and builds the list, which the other members then rely on. Picking a context menu item
 * changes and saves the selection. Clicking the button is only forwarded through Click, and Encode
 * hands the credential to the selected encoder.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lantedor.AccessControl.Interfaces.Components;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.Common.Framework.Options.Scopes;
using Lantedor.Sentinel.Common.Interfaces.Credentials;
using Lantedor.Synergis.Common.Interfaces.Components;
using Lantedor.Windows.Controls;
using Lantedor.Workspace.Components;

namespace Lantedor.Epsilon.ModuleAccessControl.Controls.Credentials
{
    /// <summary>
    /// Interaction logic for EncodeCredentialButton.xaml
    /// </summary>
    public partial class EncodeCredentialButton : UserControl
    {
        #region Dependency properties

        /// <summary>
        /// Set by InitializeCredentialEncoders to whether at least one encoder was listed.
        /// </summary>
        public static readonly DependencyProperty HasCredentialEncodersProperty = DependencyProperty.Register(
            "HasCredentialEncoders", typeof(bool), typeof(EncodeCredentialButton));

        /// <summary>
        /// Set to true by InitializeCredentialEncoders when more than one encoder is listed.
        /// </summary>
        public static readonly DependencyProperty HasManyCredentialEncodersProperty = DependencyProperty.Register(
            "HasManyCredentialEncoders", typeof(bool), typeof(EncodeCredentialButton));

        /// <summary>
        /// Encoder used by Encode; restored from and written to the workspace options by its
        /// UniqueId.
        /// </summary>
        public static readonly DependencyProperty SelectedCredentialEncoderProperty =
            DependencyProperty.Register("SelectedCredentialEncoder", typeof(ICredentialEncoder), typeof(EncodeCredentialButton));

        #endregion
        #region Fields

        /// <summary>
        /// Backing list rebuilt by InitializeCredentialEncoders and exposed through
        /// CredentialEncoders as a read-only wrapper.
        /// </summary>
        private readonly ObservableCollection<ICredentialEncoder> m_credentialEncoders = new();
        /// <summary>
        /// Null until Initialize; the methods cast it to Lantedor.Workspace.IWorkspace.
        /// </summary>
        private IWorkspace m_workspace;

        #endregion

        #region Constructors

        public EncodeCredentialButton()
        {
            InitializeComponent();
            // Shares this control's name scope with the context menu, so element names registered
            // in this control can be resolved from inside the menu.
            NameScope.SetNameScope(m_encodeContextMenu, NameScope.GetNameScope(this));
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised with the button's own sender and arguments; the control does not encode by
        /// itself, so subscribers decide when to call Encode.
        /// </summary>
        public event EventHandler<RoutedEventArgs> Click;

        #endregion

        #region Properties

        /// <summary>
        /// Credential encoders.
        /// </summary>
        public ReadOnlyObservableCollection<ICredentialEncoder> CredentialEncoders => new ReadOnlyObservableCollection<ICredentialEncoder>(m_credentialEncoders);

        public bool HasCredentialEncoders
        {
            get => (bool)GetValue(HasCredentialEncodersProperty);
            set => SetValue(HasCredentialEncodersProperty, value);
        }

        public bool HasManyCredentialEncoders
        {
            get => (bool)GetValue(HasManyCredentialEncodersProperty);
            set => SetValue(HasManyCredentialEncodersProperty, value);
        }

        public ICredentialEncoder SelectedCredentialEncoder
        {
            get => (ICredentialEncoder)GetValue(SelectedCredentialEncoderProperty);
            set => SetValue(SelectedCredentialEncoderProperty, value);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Each menu item's DataContext is expected to be an encoder; the chosen one's UniqueId is
        /// saved so the next InitializeCredentialEncoders restores it.
        /// </summary>
        private void OnButtonEncodeContextMenuItemClicked(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            if (menuItem == null)
            {
                return;
            }

            // A DataContext that is not an encoder sets the selection to null, and nothing is
            // saved.
            SelectedCredentialEncoder = menuItem.DataContext as ICredentialEncoder;
            if (SelectedCredentialEncoder == null || ((Lantedor.Workspace.IWorkspace)m_workspace).Options == null)
            {
                return;
            }

            ((Lantedor.Workspace.Options.IDependencyPropertyContainer)((Lantedor.Workspace.IWorkspace)m_workspace).Options["CredentialEncoder"])["SelectedCredentialEncoder"] = ((IComponent)SelectedCredentialEncoder).UniqueId;
        }

        private void OnEncodeCredentialClick(object sender, RoutedEventArgs e)
        {
            Click?.Invoke(sender, e);
        }

        public void Encode(ICredential credential)
        {
            // Does nothing when no encoder is selected.
            SelectedCredentialEncoder?.Encode(credential);
        }

        public void Initialize(IWorkspace workspace)
        {
            m_workspace = workspace;
            InitializeCredentialEncoders();
        }

        private void InitializeCredentialEncoders()
        {
            // Clearing first makes a repeated Initialize replace the list instead of appending to
            // it.
            m_credentialEncoders.Clear();
            var credentialEncoders = ((Lantedor.Workspace.IWorkspace)m_workspace).Components[Lantedor.Synergis.Common.Interfaces.Components.Components.CredentialEncoder];
            if (credentialEncoders != null && credentialEncoders.Count > 0)
            {
                var selectedId = Guid.Empty;
                if (((Lantedor.Workspace.IWorkspace)m_workspace).Options != null)
                {
                    // Unboxes the stored option, so it must hold a Guid or this cast throws.
                    selectedId = (Guid)((Lantedor.Workspace.Options.IDependencyPropertyContainer)((Lantedor.Workspace.IWorkspace)m_workspace).Options["CredentialEncoder"])["SelectedCredentialEncoder"];
                }

                // Lower Priority values come first, and components that are not ICredentialEncoder
                // are skipped; for example, priorities 5 and 1 give the order 1, 5.
                foreach (var providerComponent in credentialEncoders.OfType<ICredentialEncoder>().OrderBy(c => c.Priority))
                {
                    if (selectedId == ((IComponent)providerComponent).UniqueId)
                    {
                        SelectedCredentialEncoder = providerComponent;
                    }
                    m_credentialEncoders.Add(providerComponent);
                }
            }

            HasCredentialEncoders = CredentialEncoders.Count > 0;
            if (CredentialEncoders.Count > 1)
            {
                HasManyCredentialEncoders = true;
            }

            // When no stored id matched, the first encoder in priority order is selected, for
            // example the one with priority 1 in the case above; with an empty list the selection
            // stays null.
            if (SelectedCredentialEncoder == null)
            {
                SelectedCredentialEncoder = m_credentialEncoders.FirstOrDefault();
            }
        }

        #endregion
    }
}
