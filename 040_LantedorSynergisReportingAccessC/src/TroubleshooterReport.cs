/*
 * Lists cardholder guids for the access point and timestamp chosen in the troubleshooter filter.
 * Execute checks the filter data and its access point group, then calls
 * TroubleshooterHelper.GetWhoHasAccess in a background delegate. That delegate copies the guids
 * into a one-column table, merges it into Result, and raises OnDataReceived and then OnCompleted.
 * Cancel signals the CancellationTokenSource that Execute replaces on each run. The report has no
 * query, and its display fields are the cardholder name fields, picture and custom fields, sorted
 * by name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using Lantedor.Epsilon.Common.Interfaces.Tasks;
using Lantedor.Platform.Common.Core.Troubleshooter;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Windows.Data.Fields;
using LargeImage = Lantedor.AccessControl.Resources.Images.LargeImage;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>
    /// Troubleshooter report entry.
    /// </summary>
    [TaskConfiguration(ApplicationType.Config, ApplicationType.SecurityDesk)]
    [FeatureAvailability("3b68e4de-4e4e-406f-9212-41f340717a6a")]
    [PrivilegeSecurity("4c13baf8-cbdc-41a7-8ad4-55aa362670ac")]
    [Report("{0021DD4D-DB1A-43fd-B779-024A8449718F}", 6777, "{340CEF30-B673-48de-A568-5C5E7FD6770B}", Sentinel.Common.Enumerations.Images.SmallImage.SummaryReport, LargeImage.ReportsPersonDetails, 2870, 7068, global::Lantedor.TechnologyType.Both)]
    [ReportConfiguration(typeof(TroubleshooterReportConfiguration))]
    [ReportPageLayout(Common.Enumerations.PageLayout.Portrait)]
    [ExportFullReport(false)]
    public sealed class TroubleshooterReport : AccessControlReport
    {
        /// <summary>
        /// Maximum number of results displayed in the report
        /// </summary>
        private const int MaxResultCount = 10000;

        /// <summary>
        /// The cancel token for the async function
        /// </summary>
        private CancellationTokenSource m_cancellationToken;


        /// <summary>
        /// Cancel
        /// </summary>
        public override void Cancel()
        {
            // The base cancellation runs first; the token source then stops any background row
            // copying still in progress.
            base.Cancel();
            if (m_cancellationToken != null)
            {
                // Execute disposes the previous source before assigning a new one, so a Cancel
                // landing between those steps would find a disposed source; that exception is
                // ignored.
                try
                {
                    m_cancellationToken.Cancel();
                }
                catch (ObjectDisposedException)
                {
                    //We don't care if has been disposed, cancel is a "just in case" call
                }
            }
        }

        /// <summary>
        /// Execute the report.
        /// </summary>
        public override void Execute()
        {
            base.Execute();
            var filter = Filter as TroubleshooterReportFilter;

            // Each run builds a fresh table holding only the cardholder guid per row; the
            // background step merges it into Result and then disposes it.
            var dt = new DataTable();
            dt.Columns.Add("CardholderGuid", typeof(Guid));

            var troubleShooterFilterData = filter.Value;
            // With no filter data, or with a group that can't be resolved, the report completes at
            // once with no rows and no background work.
            if (troubleShooterFilterData == null)
            {
                OnCompleted();
                return;
            }

            var parent = Proxy.EntityManager.GetEntity<Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOAccessPointGroup>(troubleShooterFilterData.AccessPointGroup);
            // The group is only checked here; the lookup below uses the access point and
            // timestamp, not the group.
            if (parent == null)
            {
                OnCompleted();
                return;
            }

            // The delegate receives the token so that a later Cancel can cut short both the error
            // report and the row copying.
            Action<CancellationToken> asynchronousInvocation = delegate (CancellationToken token)
            {
                ICollection<Guid> result = null;
                try
                {
                    // MaxResultCount caps the lookup at 10000 guids.
                    result = TroubleshooterHelper.GetWhoHasAccess(Proxy, troubleShooterFilterData.AccessPoint, troubleShooterFilterData.Timestamp, MaxResultCount);
                }
                catch (TroubleshooterHelper.TooManyResultsException ex)
                {
                    // On overflow, any partial results are kept. If there are none, result stays
                    // null and an empty table is still merged.
                    if (ex.PartialResults != null)
                    {
                        // The number of results is too large, so the results might be incomplete
                        result = ex.PartialResults;
                    }

                    // The truncation error is raised only when the run has not been cancelled.
                    if (!token.IsCancellationRequested)
                    {
                        // Warn the user that the report contains only part of the data
                        ThrowError(new ReportQueryError(ReportError.OutOfMemoryExceptionTruncatedData, string.Empty));
                    }
                }
                finally
                {
                    // The finally block runs for every outcome. If any other exception is thrown,
                    // the table is still merged here, but the exception then leaves the delegate
                    // before OnDataReceived and OnCompleted are raised.
                    if (result != null)
                    {
                        foreach (var guid in result)
                        {
                            // Cancellation is checked before each row, and rows added before it
                            // are still merged.
                            if (token.IsCancellationRequested)
                            {
                                break;
                            }

                            dt.Rows.Add(guid);
                        }
                    }

                    Result.MergeResult(dt);
                    dt.Dispose();
                }

                OnDataReceived(new DataReceivedEventArgs());
                OnCompleted();
            };

            // Each run gets its own token source, so cancelling one run does not affect the next.
            if (m_cancellationToken != null)
            {
                m_cancellationToken.Dispose();
            }

            m_cancellationToken = new CancellationTokenSource();
            // BeginInvoke runs the delegate on a thread-pool thread and Execute returns
            // immediately. EndInvoke, passed as the callback, completes the asynchronous call.
            asynchronousInvocation.BeginInvoke(m_cancellationToken.Token, asynchronousInvocation.EndInvoke, null);
        }

        /// <summary>
        /// Return one field.
        /// </summary>
        public override IField GetField(string fieldName)
        {
            IField field;

            // Fields already inserted are returned through the base class without being rebuilt.
            if (ContainsField(fieldName))
            {
                field = base.GetField(fieldName);
            }
            else
            {
                // CardholderGuid is built here as a Guid field with RealOnly security; any other
                // name is resolved by the base class.
                if (fieldName == "CardholderGuid")
                {
                    field = new Field(fieldName, typeof(Guid), false) { Security = FieldSecurity.RealOnly };
                }
                else
                {
                    field = base.GetField(fieldName);
                }

                // A newly built field is inserted, so the next request for it takes the
                // ContainsField branch. A null field is not inserted.
                if (field != null)
                {
                    InsertField(field);
                }
            }

            return field;
        }

        #region Protected and Private Methods

        /// <summary>
        /// Create the report filter.
        /// </summary>
        protected override Lantedor.Synergis.Reporting.ReportFilterBase CreateReportFilter()
        {
            return new TroubleshooterReportFilter();
        }

        /// <summary>
        /// Create the report result.
        /// </summary>
        protected override Lantedor.Synergis.Reporting.ReportResultBase CreateReportResult()
        {
            return new TroubleshooterReportResult();
        }

        /// <summary>
        /// Create the report query.
        /// </summary>
        protected override Sentinel.Common.Interfaces.ReportQuery.IQuery CreateReportQuery()
        {
            // No report query is created because the data comes from Execute's background lookup,
            // which matches TroubleshooterReportConfiguration returning false for
            // IsReportQueryBased.
            return null;
        }

        /// <summary>
        /// Insert the default field.
        /// </summary>
        protected override void InsertDefaultFields()
        {
            InsertField("CardholderName", true);
            InsertField("CardholderFirstName", true);
            InsertField("CardholderLastName", true);
            InsertField("CardholderPicture", true, true);
            // These calls add the custom fields for cardholders and for primary cards, the latter
            // covering cardholder credential fields.
            AddCorrespondingCustomFields(EntityType.Cardholder);
            AddCorrespondingCustomFields(EntityType.PrimaryCard); // For cardholder credentials custom fields
            // CardholderGuid names the column that Execute fills with the guids from the lookup.
            InsertField("CardholderGuid");

            // Results are sorted by cardholder name in ascending order by default.
            Result.SortDescriptions.Add(new System.ComponentModel.SortDescription("CardholderName", System.ComponentModel.ListSortDirection.Ascending));
        }
        #endregion
    }
}
