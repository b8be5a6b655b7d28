/*
 * Lets a report be filtered by credential data entered into a card entry control that the
 * workspace's credential management service creates. Initialize builds and hosts that control, and
 * the filter Value is then a CredentialCriteria rebuilt from the control's card format whenever
 * the format or a field value changes. InitializeValue pushes a stored criteria's Builder back
 * into the control. Validity and the summary both depend on the control existing, so the filter
 * stays invalid when no control could be created.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Lantedor.AccessControl.DataModel.Reporting;
using Lantedor.AccessControl.Interfaces.Services;
using Lantedor.AccessControl.Windows.Controls.CredentialManagement;
using Lantedor.AccessControl.Windows.Controls.Reporting;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Synergis.Reporting.AccessControl.Resources;
using Lantedor.Workspace.Interfaces;
using Lantedor.Sentinel.Resources;
using Lantedor.Epsilon.ModuleAccessControl.Controls;

namespace Lantedor.Synergis.Reporting.AccessControl.Filters
{
    /// <summary>
    /// Interaction logic for CredentialFilter.xaml
    /// </summary>
    public partial class CredentialFilter
    {
        #region Members

        /// <summary>
        /// Stays null when the workspace has no credential management service or the created
        /// control is not a ManualCardEntry; the members below check it before reading it.
        /// </summary>
        ManualCardEntry m_credentialControl;

        #endregion

        #region Constructor

        public CredentialFilter()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The base class disposes first, and then the control is released. Setting the field to
        /// null afterwards makes RefreshValue return early and makes UpdateWarnings report an
        /// invalid state.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                if (m_credentialControl != null)
                {
                    // Unsubscribing before disposing stops the control's events from reaching this
                    // filter once it is torn down.
                    m_credentialControl.CardFormatChanged -= this.OnCredentialControlCardFormatChanged;
                    m_credentialControl.FieldValueChanged -= this.OnCredentialControlFieldValueChanged;
                    m_credentialControl.Dispose();
                    m_credentialControl = null;
                }
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Both control events rebuild Value, so the criteria follows each edit of the card format
        /// or a field.
        /// </summary>
        void OnCredentialControlCardFormatChanged(object sender, EventArgs eventArgs)
        {
            RefreshValue();
        }

        void OnCredentialControlFieldValueChanged(object sender, EventArgs eventArgs)
        {
            RefreshValue();
        }

        #endregion

        #region IFilter Implementation

        public override void Initialize(IWorkspace workspace)
        {
            base.Initialize(workspace);

            InitializeCredentialControl();
        }

        /// <summary>
        /// Value is cleared, but when a control exists, RefreshValue immediately replaces it with a
        /// new CredentialCriteria built from the control's current contents, so Value is null
        /// afterwards only if no control exists.
        /// </summary>
        public override void Reset()
        {
            Value = null;
            RefreshValue();
        }

        protected override void InitializeValue()
        {
            base.InitializeValue();

            if (this.Value is CredentialCriteria && m_credentialControl != null)
            {
                // A new CredentialCriteria is constructed from the stored value, and its Builder
                // is the one handed to the control.
                CredentialCriteria credentialCriteria = new CredentialCriteria((CredentialCriteria)this.Value);
                m_credentialControl.CardFormat = credentialCriteria.Builder;
            }
        }

        protected override void RefreshValue()
        {
            base.RefreshValue();

            if (m_credentialControl == null)
                return;

            // A fresh criteria object is built on each refresh rather than editing the previous
            // Value.
            CredentialCriteria credentialCriteria = new CredentialCriteria();
            credentialCriteria.Builder = m_credentialControl.CardFormat;
            // Fields the user left empty are recorded by name as wildcards in the criteria.
            credentialCriteria.WildcardFieldNames = m_credentialControl.GetEmptyFieldNames();

            this.Value = credentialCriteria;
        }

        protected override void UpdateWarnings()
        {
            // A missing control counts as invalid, because the filter could then produce no
            // criteria.
            IsStateValid = m_credentialControl != null && m_credentialControl.IsValid;
        }

        #endregion

        #region Private Methods

        private void InitializeCredentialControl()
        {
            // This is an explicit cast, so a Workspace of another IWorkspace type throws
            // InvalidCastException here. The service lookup itself may return null, which skips
            // setup.
            ICredentialManagementService credentialManagementService = ((Lantedor.Workspace.IWorkspace)Workspace).Services.Get<ICredentialManagementService>();

            if (credentialManagementService != null)
            {
                // The `as` cast leaves the field null if the service returns a control that is not
                // a ManualCardEntry.
                m_credentialControl = credentialManagementService.CreateCardEntryControl(typeof(ManualCardEntry)) as ManualCardEntry;

                if (m_credentialControl != null)
                {
                    m_credentialControl.ShowPINOptionInMenu();
                    // The control is put into select mode with read-only mode on, and then hooked
                    // up and placed in m_container, where it becomes the filter's visible content.
                    m_credentialControl.OperationMode = CardEntryControlType.Select;
                    m_credentialControl.ReadOnlyMode = true;

                    m_credentialControl.CardFormatChanged += OnCredentialControlCardFormatChanged;
                    m_credentialControl.FieldValueChanged += OnCredentialControlFieldValueChanged;

                    m_container.Content = m_credentialControl;
                }
            }
        }

        protected override void UpdateSummary()
        {
            // The card format text is shown only when the filter is applied, holds a
            // CredentialCriteria and has a control. Every other case shows the
            // Report_FilterCommon_All string.
            Summary = IsApplied && this.Value is CredentialCriteria && m_credentialControl != null ? m_credentialControl.CardFormat.ToString() : TLanguage.GetString(Tkey.Report_FilterCommon_All);
        }

        /// <summary>
        /// Factory that returns a credential filter already initialized against the workspace.
        /// Initialization and property assignment sit between BeginSetup and EndSetup, and the
        /// filter starts with IsApplied false under the name "CredentialData".
        /// </summary>
        public static FilterBase GetCredentialDataFilter(IWorkspace workspace)
        {
            CredentialFilter filter = new CredentialFilter();

            filter.BeginSetup();

            filter.Initialize(workspace);

            filter.Title = TLanguage.GetString(552);
            filter.IsApplied = false;
            filter.FilterName = "CredentialData";

            filter.EndSetup();

            return filter;
        }
        #endregion
    }
}
