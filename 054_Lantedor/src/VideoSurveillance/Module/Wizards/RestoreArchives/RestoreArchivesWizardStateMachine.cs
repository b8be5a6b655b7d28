using Lantedor.Sentinel.Resources;
using Lantedor.Platform.Windows.Controls.Wizards;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.Windows.Controls.Wizards;
using Lantedor.Workspace;
using Lantedor.VideoSurveillance.Interfaces;
using System;
using System.Collections.Generic;

namespace Lantedor.VideoSurveillance.Module.Wizards.RestoreArchives
{
    /// <summary>
    /// Represents the state machine for the Restore wizard.
    /// </summary>
    public class RestoreArchivesWizardStateMachine : WorkspaceDependantWizardStateMachine
    {
        #region Fields
        private readonly RestoreArchivesFoundPage m_archivesFoundPage;

        private readonly RestoreFilterPage m_filterPage;

        private readonly IArchiveTransferService m_archiveTransferService;

        private bool m_isBackupQueryInProgress;
        #endregion

        #region Properties
        public override IWizard WizardDialog
        {
            get
            {
                return base.WizardDialog;
            }
            set
            {
                base.WizardDialog = value;
                if (value != null)
                {
                    value.Caption = TLanguage.GetString(268435469);
                    // Step indicators are hidden to match SupportsSteps returning false.
                    value.AreStepsVisible = false;
                }
            }
        }

        protected override IWizardPage InitialWizardPage
        {
            get
            {
                return m_filterPage;
            }
        }

        public override bool SupportsSteps
        {
            get
            {
                // We don't need steps because the wizard is so simple.
                return false;
            }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="RestoreArchivesWizardStateMachine"/> class.
        /// </summary>
        /// <param name="workspace">The current workspace.</param>
        public RestoreArchivesWizardStateMachine(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
            : base(workspace)
        {
            // The service may be absent; every use below checks for null before calling it.
            m_archiveTransferService = ((IWorkspace)workspace).Services.Get<IArchiveTransferService>();
            // Subscribing in the constructor pairs with the unsubscribe in Dispose, so the service
            // does not keep this wizard alive after it is disposed.
            SubscribeArchiveTransferService();

            // Create pages.
            m_filterPage = new RestoreFilterPage(this, new GetPageDelegate(BackFromFilter), new GetPageDelegate(NextFromFilter))
            {
                IsCreationPage = true
            };

            m_filterPage.NextCaption = TLanguage.GetString(268435471);

            m_archivesFoundPage = new RestoreArchivesFoundPage(this, new GetPageDelegate(BackFromArchivesFound), new GetPageDelegate(NextFromArchivesFound))
            {
                NextCaption = TLanguage.GetString(887)
            };

            // Pages are added in the order the wizard moves through them: filter first, then the
            // found list.
            WizardPages.Add(m_filterPage);
            WizardPages.Add(m_archivesFoundPage);
        }
        #endregion

        #region Overridable methods
        protected override void Dispose(bool fDisposing)
        {
            if (fDisposing)
            {
                // Unsubscribing only when disposing managed state, since the event handler is a
                // managed reference.
                UnsubscribeArchiveTransferService();
            }

            base.Dispose(fDisposing);
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Passes the received list of backups which can be restored to the archives found page.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void OnBackupResultsReceived(object sender, BackupResultsEventArgs e)
        {
            // Clearing the flag here keeps a later back or cancel from cancelling a query that has
            // already finished.
            m_isBackupQueryInProgress = false;
            m_archivesFoundPage.UpdateBackupResults(e.ArchiveInfos, e.CompletionResults);
        }

        /// <summary>
        /// Queries the list of backups which can be restored.
        /// </summary>
        public void GetBackups()
        {
            if (m_archiveTransferService != null)
            {
                // An unset start means no lower bound; DateTime.MinValue is never converted, since
                // ToUniversalTime on it stays at the minimum anyway.
                DateTime rangeStart = DateTime.MinValue;
                DateTime rangeEnd = DateTime.MaxValue;

                if (m_filterPage.IsStartTimeEnabled)
                {
                    // The start is widened to local midnight of the chosen day, then converted to
                    // UTC, so a whole local day is covered regardless of the time part the page
                    // holds.
                    rangeStart = new DateTime(m_filterPage.StartTime.Year, m_filterPage.StartTime.Month, m_filterPage.StartTime.Day, 0, 0, 0, 0);
                    rangeStart = rangeStart.ToUniversalTime();
                }

                if (m_filterPage.IsEndTimeEnabled)
                {
                    // The end is widened to the last millisecond of the chosen local day before
                    // conversion to UTC; with a UTC+2 zone, 23:59:59.999 local becomes
                    // 21:59:59.999 UTC.
                    rangeEnd = new DateTime(m_filterPage.EndTime.Year, m_filterPage.EndTime.Month, m_filterPage.EndTime.Day, 23, 59, 59, 999);
                    rangeEnd = rangeEnd.ToUniversalTime();
                }

                m_archiveTransferService.GetBackups(
                    m_filterPage.IncludedEntities, 
                    m_filterPage.ExcludedEntities, 
                    m_filterPage.ArchiveRestoreType, 
                    m_filterPage.CustomSourceArchiverAgent, 
                    m_filterPage.BackupFolder, 
                    rangeStart, 
                    rangeEnd);
                // The flag is raised only after the request is issued; CancelBackupQuery relies on
                // it to avoid cancelling when nothing was requested.
                m_isBackupQueryInProgress = true;
            }
        }

        protected override bool BeforeCancel()
        {
            // As the result of closing the wizard without starting a restore, any ongoing backup query should be cancelled.
            CancelBackupQuery();

            return base.BeforeCancel();
        }

        /// <summary>
        /// Executed when the user goes back from the archives found page.
        /// </summary>
        /// <returns>The page to show.</returns>
        private IWizardPage BackFromArchivesFound()
        {
            // Cancel the query to prevent the UI thread from freezing while destroying the current page UI.
            CancelBackupQuery();

            return m_filterPage;
        }

        /// <summary>
        /// Executed when the user goes back from the filter page.
        /// </summary>
        /// <returns>The page to show (null if there is no "previous" page).</returns>
        private IWizardPage BackFromFilter()
        {
            // Null means there is no page before the filter page.
            return null;
        }

        private void CancelBackupQuery()
        {
            // The service is only reached through this flag, which is set only when the service
            // exists, so no null check is needed here.
            if (m_isBackupQueryInProgress)
            {
                m_archiveTransferService.CancelBackupQuery();
                m_isBackupQueryInProgress = false;
            }
        }

        /// <summary>
        /// Executed when the user goes next from the archives found page.
        /// </summary>
        /// <returns>The page to show.</returns>
        private IWizardPage NextFromArchivesFound()
        {
            List<ArchiveInfo> selectedArchiveInfos = new List<ArchiveInfo>();
            foreach (ArchiveInfoItem archiveInfoItem in m_archivesFoundPage.ArchiveInfoItems)
            {
                if (archiveInfoItem.IsSelected)
                {
                    selectedArchiveInfos.Add(archiveInfoItem.ArchiveInfo);
                }
            }

            // Nothing is restored when no item is selected or the service is absent, yet the
            // wizard still closes because null is returned.
            if (m_archiveTransferService != null && selectedArchiveInfos.Count > 0)
            {
                // TimeSpan.MinValue is what the service receives when protection is off or no end
                // time type matches.
                TimeSpan endTime = TimeSpan.MinValue;
                if (m_archivesFoundPage.IsProtectingArchives)
                {
                    switch (m_archivesFoundPage.EndTimeType)
                    {
                        case Platform.Windows.Controls.Dialogs.EndTimeSelectorCtrl.EndTimeType.Infinite:
                            // TimeSpan.MaxValue stands for protection that never ends.
                            endTime = TimeSpan.MaxValue;
                            break;
                        case Platform.Windows.Controls.Dialogs.EndTimeSelectorCtrl.EndTimeType.NDays:
                            // RelativeEndTime is a count of days; 7 gives a span of 7.00:00:00.
                            endTime = new TimeSpan(m_archivesFoundPage.RelativeEndTime, 0, 0, 0);
                            break;
                        case Platform.Windows.Controls.Dialogs.EndTimeSelectorCtrl.EndTimeType.AbsoluteTime:
                            // The chosen date becomes a span from now; if that date is already
                            // past, the span is negative.
                            endTime = m_archivesFoundPage.AbsoluteEndTime.Subtract(DateTime.UtcNow);
                            break;
                    }
                }

                m_archiveTransferService.StartRestore(selectedArchiveInfos, endTime);
            }

            // Returning null ends the wizard after the restore request.
            return null;
        }

        /// <summary>
        /// Executed when the user goes next from the filter page.
        /// </summary>
        /// <returns>The page to move to.</returns>
        private IWizardPage NextFromFilter()
        {
            GetBackups();
            // The found page is shown at once while results arrive later through
            // OnBackupResultsReceived.
            return m_archivesFoundPage;
        }

        private void SubscribeArchiveTransferService()
        {
            if (m_archiveTransferService != null)
            {
                m_archiveTransferService.BackupResultsReceived += OnBackupResultsReceived;
            }
        }

        private void UnsubscribeArchiveTransferService()
        {
            if (m_archiveTransferService != null)
            {
                m_archiveTransferService.BackupResultsReceived -= OnBackupResultsReceived;
            }
        }
        #endregion
    }
}
