// Written from its callers: the reports of 040 (filter, query, result and fields made by the report; Execute,
// the cookie and timeout of the query, the fields' insertion and custom field columns, errors and completion)
// and 054's event extender (BuildField). Here, in 049, beside the date criteria FlattenTime reads.
using System;
using System.Collections.Generic;
using System.Windows;
using Lantedor.Platform.Common.Core.CustomFields;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Windows.Data.Fields;
using Lantedor.Synergis.Windows.Data.Search;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Lantedor.Synergis.Reporting
{
    /// <summary>
    /// A report whose rows come from the Directory: it makes its filter, result and query, and its fields are the
    /// columns the result shows.
    /// </summary>
    public abstract class ProxyReport : IReport, IDisposable
    {
        private readonly FieldCollection m_fields = new FieldCollection();

        protected ProxyReport()
        {
            Timeout = TimeSpan.FromMinutes(2);
            MaximumResultCount = 10000;
        }

        /// <summary>Raised when the report ends with an error.</summary>
        public event EventHandler<ReportQueryErrorEventArgs> Error;

        /// <summary>Raised when the report has all its rows.</summary>
        public event EventHandler Completed;

        /// <summary>Raised when a batch of rows has been merged into the result.</summary>
        public event EventHandler<DataReceivedEventArgs> DataReceived;

        /// <summary>The user the report reads entities for (a system-status page impersonates one); Guid.Empty for the logged-on user.</summary>
        public Guid UserToImpersonate { get; set; }

        public IWorkspace Workspace { get; private set; }

        public IDatastoreProxy Proxy { get; private set; }

        public ReportFilterBase Filter { get; private set; }

        public ReportResultBase Result { get; private set; }

        /// <summary>The query of the last <see cref="Execute"/>.</summary>
        public IQuery ReportQuery { get; private set; }

        /// <summary>Identifies the running query in the replies it gets.</summary>
        public int Cookie { get; protected set; }

        public TimeSpan Timeout { get; set; }

        public int MaximumResultCount { get; set; }

        /// <summary>True to export every row, not only the rows shown.</summary>
        public bool IsExportFullReport { get; set; }

        public IFieldCollection Fields
        {
            get { return m_fields; }
        }

        /// <summary>Connects the report to the workspace and makes its filter, result and default fields.</summary>
        public virtual void Initialize(IWorkspace workspace)
        {
            if (workspace == null)
            {
                throw new ArgumentNullException("workspace");
            }

            Workspace = workspace;
            Proxy = workspace.Proxy;
            Filter = CreateReportFilter();
            Filter.Proxy = Proxy;
            Result = CreateReportResult();
            Result.Proxy = Proxy;
            Result.Report = this;
            InsertDefaultFields();
            SubscribeProxy();
        }

        /// <summary>Clears the rows and makes the query that the report then fills from its filter and sends.</summary>
        public virtual void Execute()
        {
            Result.Data.Clear();
            ReportQuery = CreateReportQuery();
        }

        /// <summary>Stops waiting for the running query: replies with its cookie are no longer taken.</summary>
        public virtual void Cancel()
        {
            Cookie = 0;
        }

        public virtual IField GetField(string fieldName)
        {
            return m_fields.Contains(fieldName) ? m_fields[fieldName] : CreateField(fieldName);
        }

        public virtual IField CreateField(string fieldName)
        {
            return BuildField(Workspace, fieldName);
        }

        /// <summary>The template a field's cells are shown with; none for a plain value.</summary>
        public virtual DataTemplate GetFieldDataTemplate(string fieldName)
        {
            var field = GetField(fieldName) as Field;
            return field != null ? field.DataTemplate : null;
        }

        /// <summary>A field of that name showing the value as it is; null for no name.</summary>
        public static IField BuildField(IWorkspace workspace, string fieldName)
        {
            return string.IsNullOrEmpty(fieldName) ? null : new Field(fieldName);
        }

        /// <summary>The range to query for a date criteria, in UTC.</summary>
        public DataRange<DateTime> FlattenTime(DateTimeCriteria criteria)
        {
            return DateTimeCriteria.FlattenTime(Proxy, criteria);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected abstract IQuery CreateReportQuery();

        protected abstract ReportFilterBase CreateReportFilter();

        protected abstract ReportResultBase CreateReportResult();

        /// <summary>Inserts the fields shown before the user picks others.</summary>
        protected virtual void InsertDefaultFields()
        {
        }

        protected bool ContainsField(string fieldName)
        {
            return m_fields.Contains(fieldName);
        }

        /// <summary>Adds a field; a name already there is kept as it is.</summary>
        protected void InsertField(IField field)
        {
            if (field != null && !m_fields.Contains(field.Name))
            {
                m_fields.Add(field);
            }
        }

        /// <summary>Adds a field that is not shown (an id the drill-downs and merge steps read).</summary>
        protected void InsertField(string fieldName)
        {
            InsertField(fieldName, false, false);
        }

        protected void InsertField(string fieldName, bool isVisible)
        {
            InsertField(fieldName, isVisible, false);
        }

        /// <summary>Adds a field; a null visibility keeps the field's own.</summary>
        protected void InsertField(string fieldName, bool? isVisible)
        {
            IField field = GetField(fieldName);
            if (field != null && isVisible.HasValue && field.IsDisplayable)
            {
                field.IsVisible = isVisible.Value;
            }

            InsertField(field);
        }

        /// <summary>Adds a field; a public one is shown to every user, whatever the field's security.</summary>
        protected void InsertField(string fieldName, bool isVisible, bool isImage = false, bool isPublic = false)
        {
            InsertField(fieldName, isVisible, isImage);
            var field = m_fields[fieldName] as Field;
            if (field != null && isPublic)
            {
                field.Security = FieldSecurity.None;
            }
        }

        protected void InsertField(string fieldName, bool isVisible, bool isImage)
        {
            IField field = GetField(fieldName);
            if (field == null)
            {
                return;
            }

            if (field.IsDisplayable)
            {
                field.IsVisible = isVisible;
            }

            var plainField = field as Field;
            if (plainField != null)
            {
                plainField.IsImage = isImage;
            }

            InsertField(field);
        }

        protected void RemoveField(string fieldName)
        {
            if (m_fields.Contains(fieldName))
            {
                m_fields.Remove(m_fields[fieldName]);
            }
        }

        /// <summary>Adds, hidden, a field for each custom field of the entity type that is shown in reports.</summary>
        protected void AddCorrespondingCustomFields(EntityType entityType)
        {
            foreach (ICustomField customField in CustomFieldHelper.GetRelatedCustomFields(Proxy, entityType, true, Proxy.CurrentUserGuid))
            {
                if (customField.ShowInReports)
                {
                    IField field = SearchResultsHelper.BuildCustomFieldField(Workspace, customField, SearchResultsHelper.GetCustomFieldUniqueColumnName(customField, entityType));
                    field.IsVisible = false;
                    InsertField(field);
                }
            }
        }

        /// <summary>True when a reply belongs to the running query.</summary>
        protected bool VerifyCookie(int cookie)
        {
            return cookie != 0 && cookie == Cookie;
        }

        /// <summary>Takes the replies of the report queries: each batch and the end of each query; and the end of the entity queries.</summary>
        protected virtual void SubscribeProxy()
        {
            Proxy.ReportManager.ReportQueryResultReceived += OnProxyReportQueryResult;
            Proxy.ReportManager.ReportQueryCompleted += OnProxyReportQueryCompleted;
            Proxy.EntityManager.EntityQueryCompleted += OnProxyEntityQueryCompleted;
        }

        protected virtual void UnsubscribeProxy()
        {
            Proxy.ReportManager.ReportQueryResultReceived -= OnProxyReportQueryResult;
            Proxy.ReportManager.ReportQueryCompleted -= OnProxyReportQueryCompleted;
            Proxy.EntityManager.EntityQueryCompleted -= OnProxyEntityQueryCompleted;
        }

        /// <summary>Merges a batch of rows of the running query.</summary>
        protected virtual void OnProxyReportQueryResult(object sender, ReportQueryResultReceivedEventArgs e)
        {
            if (!VerifyCookie(e.MessageId))
            {
                return;
            }

            MergeQueryResult(e);
            OnDataReceived(new DataReceivedEventArgs(e.Progress, e.QueryResultSource, e.ProgressState));
        }

        protected virtual void OnProxyReportQueryCompleted(object sender, ReportQueryCompletedEventArgs e)
        {
            if (!VerifyCookie(e.MessageId))
            {
                return;
            }

            if (!e.Successful)
            {
                ThrowError(new ReportQueryError(e.ErrorSeverity, e.Error, string.Empty, e.SubResults));
            }

            OnCompleted(new ReportCompletedEventArg(e));
        }

        /// <summary>Ends the report when its own entity query ends.</summary>
        protected virtual void OnProxyEntityQueryCompleted(object sender, EntityQueryCompletedEventArgs args)
        {
            if (VerifyCookie(args.UniqueId))
                OnCompleted();
        }

        /// <summary>Merges every table of a batch into the result.</summary>
        protected virtual void MergeQueryResult(ReportQueryResultReceivedEventArgs e)
        {
            if (e.Result == null)
            {
                return;
            }

            foreach (System.Data.DataTable table in e.Result.Tables)
            {
                Result.MergeResult(table);
            }
        }

        protected void ThrowError(ReportQueryError error)
        {
            Errors = error;
            Error?.Invoke(this, new ReportQueryErrorEventArgs(error));
        }

        /// <summary>The entity as the report's user sees it: null when that user cannot reach it.</summary>
        protected T GetSecureEntity<T>(Guid entityId) where T : class, IBOEntity
        {
            return Proxy.GetSecureEntity<T>(entityId, UserToImpersonate == Guid.Empty ? Proxy.CurrentUserGuid : UserToImpersonate);
        }

        /// <summary>The id when the report's user may read that entity, else Guid.Empty.</summary>
        protected Guid ApplySecurity(string columnName, Guid entityId)
        {
            return entityId != Guid.Empty && GetSecureEntity<IBOEntity>(entityId) != null ? entityId : Guid.Empty;
        }

        protected virtual void OnDataReceived(DataReceivedEventArgs e)
        {
            DataReceived?.Invoke(this, e);
        }

        /// <summary>Raises an event handler when one is set.</summary>
        protected static void SafeInvoke(EventHandler handler, object sender, EventArgs e)
        {
            handler?.Invoke(sender, e);
        }

        /// <summary>Calls a delegate with its arguments when one is set.</summary>
        protected static void SafeInvoke(Delegate handler, object[] args)
        {
            handler?.DynamicInvoke(args);
        }

        protected void OnCompleted(ReportCompletedEventArg e)
        {
            OnCompleted();
        }

        protected void OnCompleted()
        {
            Cookie = 0;
            Completed?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && Proxy != null)
            {
                UnsubscribeProxy();
            }
        }

        /// <summary>The error the query ended with (039's troubleshooter reads it once the report completes); null when none.</summary>
        public ReportQueryError Errors { get; private set; }
    }
}
