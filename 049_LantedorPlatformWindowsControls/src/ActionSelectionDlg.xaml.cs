/*
 * Wraps ActionSelectionCtl in a window that can also carry a description. The Initialize overloads
 * set up the inner control and, for an existing action, pass it to the control.
 * OnActionSelectionCtlActionModified copies the control's Action and fills the description with
 * the action's localized name, but only while the user has not typed one. IsActionValid,
 * recomputed after each change, combines the description rule with the inner control's validity.
 */
#region Using Directives

using System;
using System.Windows;
using System.Windows.Input;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.Actions;
using Action = Lantedor.Synergis.Routables.Actions.Action;

#endregion Using Directives

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// Interaction logic for ActionSelectionDlg.xaml
    /// </summary>
    public partial class ActionSelectionDlg : WorkspaceWindow
    {
        #region Fields

        /// <summary>
        /// DependencyProperty for Description property
        /// </summary>
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register("Description", typeof(string), typeof(ActionSelectionDlg), new PropertyMetadata(null, OnPropertyDescriptionChanged));

        /// <summary>
        /// DependencyProperty for IsActionValid property
        /// </summary>
        public static readonly DependencyProperty IsActionValidProperty = DependencyProperty.Register("IsActionValid", typeof(bool), typeof(ActionSelectionDlg), new PropertyMetadata(false));

        /// <summary>
        /// SupportsDescription dependency property
        /// </summary>
        public static readonly DependencyProperty SupportsDescriptionProperty = DependencyProperty.Register("SupportsDescription", typeof(bool), typeof(ActionSelectionDlg), new PropertyMetadata(false));

        /// <summary>
        /// Whether the description was edited by the user
        /// </summary>
        private bool m_descriptionChangedByUser;

        #endregion Fields

        #region Constructors

        public ActionSelectionDlg()
        {
            InitializeComponent();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Last Action taken from the inner control, or the one given to Initialize.
        /// </summary>
        public Action Action { get; private set; }

        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }

        public bool IsActionValid
        {
            get { return (bool)GetValue(IsActionValidProperty); }
            set { SetValue(IsActionValidProperty, value); }
        }

        public bool SupportsDescription
        {
            get { return (bool)GetValue(SupportsDescriptionProperty); }
            set { SetValue(SupportsDescriptionProperty, value); }
        }

        #endregion Properties

        #region Public Methods

        public void Initialize(IWorkspace workspace, ActionUsage actionUsage, bool supportsDescription)
        {
            base.Initialize(workspace);
            m_actionSelectionCtl.Initialize(workspace, actionUsage, supportsDescription);
            SupportsDescription = supportsDescription;
        }

        /// <summary>
        /// Action is stored before UpdateAction, so the auto-fill check sees a matching type and
        /// does not overwrite the given description.
        /// </summary>
        public void Initialize(IWorkspace workspace, ActionUsage actionUsage, Action action, string description)
        {
            Initialize(workspace, actionUsage, true);
            Action = action;
            m_actionSelectionCtl.UpdateAction(action);
            SupportsDescription = true;
            Description = description;
        }

        /// <summary>
        /// Same as the overload above, but the description box is hidden, so validity depends only
        /// on the inner control.
        /// </summary>
        public void Initialize(IWorkspace workspace, ActionUsage actionUsage, Action action)
        {
            Initialize(workspace, actionUsage, true);
            Action = action;
            m_actionSelectionCtl.UpdateAction(action);
            SupportsDescription = false;
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Disposing the inner control unsubscribes it from the proxy and releases its
        /// configuration control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && m_actionSelectionCtl != null)
            {
                m_actionSelectionCtl.Dispose();
            }
        }

        #endregion Protected Methods

        #region Event Handlers

        private static void OnPropertyDescriptionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var dialog = d as ActionSelectionDlg;
            if (dialog != null)
            {
                dialog.OnDescriptionChanged();
            }
        }

        private void OnActionSelectionCtlActionModified(object sender, EventArgs e)
        {
            // The localized name is written only when the type differs from the previous Action's.
            // For example, picking A fills in A's name, and picking B without typing replaces it
            // with B's name.
            if (string.IsNullOrWhiteSpace(Description) || !m_descriptionChangedByUser)
            {
                if (Action == null || Action.ActionType != m_actionSelectionCtl.ActionType)
                {
                    Description = TLanguage.GetString(m_actionSelectionCtl.Action.ActionName);
                    m_descriptionChangedByUser = false;
                }
            }

            // Copied only after the comparison above, which needs the previous Action.
            Action = m_actionSelectionCtl.Action;
            // Validity is recomputed from the control here, and an empty description blocks OK
            // when the description box is shown.
            IsActionValid = (!SupportsDescription || !string.IsNullOrEmpty(Description)) && m_actionSelectionCtl.IsActionConfigCtlStateValid;
        }

        private void OnButtonOkClicked(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void OnDescriptionChanged()
        {
            // This path always requires a non-empty description, whether or not descriptions are
            // supported.
            IsActionValid = !string.IsNullOrEmpty(Description) && m_actionSelectionCtl.IsActionConfigCtlStateValid;
        }

        private void DescriptionChangedByUser(object sender, KeyEventArgs e)
        {
            // Any key press counts as an edit, even one that leaves the text unchanged.
            m_descriptionChangedByUser = true;
        }

        #endregion Event Handlers
    }
}
