// The client application's report task: the page a report (a [Report] class: 040's access-control reports) opens in,
// which creates the report in the workspace, runs it when asked and shows the rows its result receives.
using System;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Synergis.Reporting;
using Lantedor.Synergis.Windows.Data.Layouts;

namespace ClientHost
{
    public class ReportPage : PageLayoutBase, Lantedor.Workspace.Pages.IPage
    {
        private readonly Type m_reportType;

        public ReportPage(Type reportType)
        {
            m_reportType = reportType;
        }

        /// <summary>The report of the page, made when the page is initialized.</summary>
        public ProxyReport Report { get; private set; }

        public override void Initialize()
        {
            base.Initialize();
            Report = (ProxyReport)Activator.CreateInstance(m_reportType);
            Report.Initialize(Workspace);
        }

        /// <summary>A button that runs the report with its filter, over the grid of the rows received.</summary>
        protected override UIElement CreateView()
        {
            var run = new Button { Content = "Generate report" };
            run.Click += (s, e) => Report.Execute();
            DockPanel.SetDock(run, Dock.Top);
            var view = new DockPanel();
            view.Children.Add(run);
            view.Children.Add(new DataGrid { ItemsSource = Report.Result.Data.DefaultView, IsReadOnly = true });
            return view;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && Report != null)
                Report.Dispose();
            base.Dispose(disposing);
        }
    }
}
