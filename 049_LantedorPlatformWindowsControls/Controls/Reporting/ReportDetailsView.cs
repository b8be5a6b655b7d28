// Written from its caller in 039 (the result pane of the cardholder, credential and visitor management pages).
using System;
using System.Collections;
using System.Windows.Controls;
using System.Windows.Input;
using Lantedor.Synergis.Common.Interfaces.Contents;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;

namespace Lantedor.Synergis.Reporting.Controls
{
    /// <summary>
    /// A report's result as rows: the list shows the rows of the report's result table, one column per shown field,
    /// and hands on the selection, double clicks and context menus of its rows.
    /// </summary>
    public class ReportDetailsView : UserControl, IDisposable
    {
        public ReportDetailsView()
        {
            ReportListView = new ReportingListView();
            ReportListView.SelectionChanged += OnListSelectionChanged;
            ReportListView.MouseDoubleClick += OnListMouseDoubleClick;
            ReportListView.ContextMenuOpening += OnListContextMenuOpening;
            Content = ReportListView;
        }

        public event SelectionChangedEventHandler SelectionChanged;

        /// <summary>Raised on a double click on a row, with the row's content when it is one (null otherwise).</summary>
        public event Action<IContent> ReportItemDoubleClick;

        public event ContextMenuEventHandler ReportContextMenuOpening;

        public ReportingListView ReportListView { get; private set; }

        public ProxyReport Report { get; private set; }

        public IList SelectedItems
        {
            get { return ReportListView.SelectedItems; }
        }

        /// <summary>Whether rows may be dragged out of the list.</summary>
        public bool EnableDragDrop { get; set; }

        /// <summary>Shows the rows of the report's result.</summary>
        public void Initialize(IWorkspace workspace, ProxyReport report)
        {
            Report = report;
            ReportListView.ItemsSource = report != null && report.Result != null ? report.Result.Data.DefaultView : null;
            if (report != null && ReportListView.View == null)
                ReportListView.InitializeFields(null, report.Fields);
        }

        /// <summary>Shows every field the user may show.</summary>
        public void SelectColumns()
        {
            if (Report == null)
                return;
            foreach (var field in Report.Fields)
            {
                if (field.IsDisplayable)
                    field.IsVisible = true;
            }
            ReportListView.InitializeFields(null, Report.Fields);
        }

        public void Dispose()
        {
            ReportListView.SelectionChanged -= OnListSelectionChanged;
            ReportListView.MouseDoubleClick -= OnListMouseDoubleClick;
            ReportListView.ContextMenuOpening -= OnListContextMenuOpening;
            ReportListView.ItemsSource = null;
            Report = null;
        }

        private void OnListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectionChanged?.Invoke(this, e);
        }

        private void OnListMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ReportItemDoubleClick?.Invoke(ReportListView.SelectedItem as IContent);
        }

        private void OnListContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            ReportContextMenuOpening?.Invoke(this, e);
        }
    }
}
