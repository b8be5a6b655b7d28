/*
 * Lets a report be filtered to a single visitor chosen through a search dialog. The Value is a
 * VisitorCriteria whose IncludedEntities holds the selected visitor's id. RefreshValue is the
 * central step: Reset, InitializeValue and the search button all end in it, and it recomputes the
 * summary from the visitor's name and sets the validity and warnings from the included ids.
 */
using System.Windows;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Synergis.Reporting.AccessControl.Resources;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using System;
using Lantedor.AccessControl.Windows.Controls.Visitors;
using Lantedor.AccessControl.DataModel.Reporting;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Synergis.Reporting.AccessControl.Filters
{
    /// <summary>
    /// Interaction logic for VisitorFilter.xaml
    /// </summary>
    public partial class VisitorFilter
    {
        #region Constructor

        public VisitorFilter()
        {
            InitializeComponent();
        }

        #endregion

        #region Events

        private void OnButtonSearchClick(object sender, RoutedEventArgs e)
        {  
            // The dialog is disposed when the using block ends, and the Value changes only when
            // ShowDialog returns true.
            using (VisitorSearchDlg visitorSearchDlg = new VisitorSearchDlg())
            {
                visitorSearchDlg.Initialize(Workspace);
                if (visitorSearchDlg.ShowDialog().GetValueOrDefault(false))
                {
                    if (Value == null)
                    { 
                        Value = new VisitorCriteria(visitorSearchDlg.Presenter.SelectedVisitor);
                    }
                    else
                    {
                        (Value as VisitorCriteria).IncludedEntities.Clear();
                        (Value as VisitorCriteria).IncludedEntities.Add(visitorSearchDlg.Presenter.SelectedVisitor);
                    }
                }
            }
            
            // This runs even when the dialog is cancelled, so the summary and warnings are
            // recomputed either way.
            RefreshValue();
        }
        
        #endregion

        #region IFilter Implementation

        public override void Reset()
        {
            Value = null;
            RefreshValue();
        }

        protected override void InitializeValue()
        {
            RefreshValue();
        }

        protected override void RefreshValue()
        {
            base.RefreshValue();

            Summary = RetrieveVisitorName();
            // Warnings are cleared first so that repeated refreshes do not pile up duplicates.
            Warnings.Clear();

            VisitorCriteria visitorCriteria = Value as VisitorCriteria;
            if (visitorCriteria != null && visitorCriteria.IncludedEntities != null && visitorCriteria.IncludedEntities.Count > 0)
            {
                // A list whose only entry is Guid.Empty counts as no selection. For example,
                // [Guid.Empty] is invalid, while [Guid.Empty, someId] has a Count of 2 and is
                // valid.
                if (visitorCriteria.IncludedEntities.Count == 1 &&
                    visitorCriteria.IncludedEntities[0] == Guid.Empty)
                {
                    IsStateValid = false;
                    Warnings.Add(new Common.Interfaces.Reporting.Warning(Title, TLanguage.GetString(7574), true));
                }
                else
                {
                    IsStateValid = true;
                }
            }
            else
            {
                IsStateValid = false;
                Warnings.Add(new Common.Interfaces.Reporting.Warning(Title, TLanguage.GetString(7574), true));
            }
        }

        /// <summary>
        /// Looks up only the first included id through Proxy.VisitorManager. When there is no
        /// proxy, no criteria or no visitor found, it falls back to the same string the warnings
        /// use.
        /// </summary>
        private string RetrieveVisitorName()
        {
            if (Proxy != null && Value is VisitorCriteria && (Value as VisitorCriteria).IncludedEntities.Count > 0)
            {
                IVisitorInfo visitor = Proxy.VisitorManager.GetVisitor((Value as VisitorCriteria).IncludedEntities[0]);
                if (visitor != null)
                {
                    return string.Format(TLanguage.GetString(3602), visitor.FirstName, visitor.LastName);
                }
            }
            return TLanguage.GetString(7574);
        }
    }
}
        #endregion
