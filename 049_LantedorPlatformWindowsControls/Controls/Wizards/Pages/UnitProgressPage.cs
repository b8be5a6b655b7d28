// Written from its caller in 039 (the add access-control unit wizard's last page: the unit is added as it shows).
using System;
using System.Windows.Controls;
using Lantedor.Sentinel.DSProxy.BO;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Routables.Actions.Unit;
using Lantedor.Windows.Controls.Wizards;

namespace Lantedor.Platform.Windows.Controls.Wizards.Pages
{
    /// <summary>
    /// Sends the enrolment of the unit the wizard describes to its role's application when shown, and shows the
    /// progress the role sends back for that request until it succeeds or fails.
    /// </summary>
    public class UnitProgressPage : WizardPageBase
    {
        /// <summary>
        /// Supplies the destination application, partition, area and unit info for the request; the
        /// area is not sent.
        /// </summary>
        private readonly GetAddUnitParametersDelegate m_getAddParameters;
        /// <summary>
        /// Turns the unit type and device-specific error code of a failure into extra text; it may
        /// be null, and then no extra text is shown.
        /// </summary>
        private readonly Func<byte, int, string> m_getErrorText;
        private readonly TextBlock m_status = new TextBlock();
        /// <summary>
        /// Set anew on each showing; only replies carrying this id are taken.
        /// </summary>
        private Guid m_requestId;

        public UnitProgressPage(WizardStateMachine stateMachine, GetPageDelegate backPage, GetPageDelegate nextPage,
            GetAddUnitParametersDelegate getAddParameters, Func<byte, int, string> getErrorText)
            : base(stateMachine, TLanguage.GetString(518), backPage, nextPage)
        {
            m_getAddParameters = getAddParameters;
            m_getErrorText = getErrorText;
            AcceptCancel = true;
            Content = m_status;
        }

        /// <summary>False once the user may no longer cancel the wizard.</summary>
        public bool AcceptCancel { get; set; }

        /// <summary>The last state the role reported for the request.</summary>
        public ManualUnitEnrollmentState State { get; private set; }

        /// <summary>
        /// True only once the role reports a final state, Success or Fail; Pending and Progress
        /// keep it false.
        /// </summary>
        public override bool IsStateValid
        {
            get { return State == ManualUnitEnrollmentState.Success || State == ManualUnitEnrollmentState.Fail; }
        }

        public override void BeforeShowing()
        {
            base.BeforeShowing();
            Guid application, partition, area;
            AddUnitInfo addUnitInfo;
            m_getAddParameters(out application, out partition, out area, out addUnitInfo);

            // A fresh RequestId per showing means that showing the page again sends a new request
            // and ignores replies to the earlier one.
            var action = new EnrollUnitAction { SourceApplication = Proxy.ApplicationGuid, RequestId = Guid.NewGuid(), Partition = partition, UnitInfo = addUnitInfo };
            action.DestinationApplications.Add(application);
            TBOEntity.InitializeManualAction(action, Proxy.ApplicationGuid, Proxy.CurrentUserGuid);
            m_requestId = action.RequestId;
            // The page shows the pending state before anything is sent, and listeners hear of the
            // state change through Report.
            Report(ManualUnitEnrollmentState.Pending, TLanguage.GetString(1762));

            // The handler is hooked before the action is sent, so a quick reply cannot arrive
            // before anyone listens.
            Proxy.RoutableReceived += OnRoutableReceived;
            // The single action is sent inside its own event transaction: begin, add, end.
            int transaction = Proxy.EventManager.BeginEventTransaction();
            Proxy.EventManager.AddRoutable(transaction, action);
            Proxy.EventManager.EndEventTransaction(transaction);
        }

        public override void AfterHiding()
        {
            base.AfterHiding();
            // The check lets hiding run when no proxy is set.
            if (Proxy != null)
                Proxy.RoutableReceived -= OnRoutableReceived;
        }

        /// <summary>
        /// Runs on the thread that raises the event; it ignores other routables and progress for
        /// other requests.
        /// </summary>
        private void OnRoutableReceived(object sender, RoutableReceivedEventArgs e)
        {
            var progress = e.Routable as AddUnitProgressAction;
            if (progress == null || progress.RequestId != m_requestId)
                return;
            // The update is posted to the page's dispatcher because the text block and state
            // listeners belong to the UI thread.
            Dispatcher.BeginInvoke(new Action(() => Report(progress.State, StatusText(progress))));
        }

        private string StatusText(AddUnitProgressAction progress)
        {
            switch (progress.State)
            {
                case ManualUnitEnrollmentState.Success:
                    return TLanguage.GetString(1764);
                case ManualUnitEnrollmentState.Fail:
                    string specific = m_getErrorText != null ? m_getErrorText(progress.UnitType, progress.DeviceSpecificErrorCode) : string.Empty;
                    // The specific error text, when there is one, is wrapped in parentheses before
                    // it fills the localized failure format; otherwise an empty string fills it.
                    return string.Format(TLanguage.GetString(1765), string.IsNullOrEmpty(specific) ? string.Empty : "(" + specific + ")");
                case ManualUnitEnrollmentState.Progress:
                    // A percentage is added only above zero; 40 gives the localized progress text
                    // followed by "(40%)".
                    return progress.ProgressPercent > 0 ? string.Format("{0} ({1}%)", TLanguage.GetString(1763), progress.ProgressPercent) : TLanguage.GetString(1763);
                default:
                    return TLanguage.GetString(1762);
            }
        }

        private void Report(ManualUnitEnrollmentState state, string text)
        {
            // State is set before RaiseStateChanged, so listeners that re-read IsStateValid see
            // the new state.
            State = state;
            m_status.Text = text;
            RaiseStateChanged();
        }
    }
}
