// Written from its callers in 049 (search and report filters, the search dialog).
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;

namespace Lantedor.Platform.Windows.Controls.Filters
{
    /// <summary>
    /// Base of the report and search filters: a control that edits one <see cref="Value"/>, with a title, an
    /// applied check, a summary of the value and the warnings the value raises.
    /// </summary>
    public class FilterBase : UserControl, IDisposable
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(FilterBase), new PropertyMetadata(null, OnPropertySummaryInputChanged));

        public static readonly DependencyProperty IsAppliedProperty =
            DependencyProperty.Register("IsApplied", typeof(bool), typeof(FilterBase), new PropertyMetadata(false, OnPropertyIsAppliedChanged));

        public static readonly DependencyProperty SummaryProperty =
            DependencyProperty.Register("Summary", typeof(string), typeof(FilterBase), new PropertyMetadata(null));

        public static readonly DependencyProperty ShortSummaryProperty =
            DependencyProperty.Register("ShortSummary", typeof(string), typeof(FilterBase), new PropertyMetadata(null));

        public static readonly DependencyProperty IsStateValidProperty =
            DependencyProperty.Register("IsStateValid", typeof(bool), typeof(FilterBase), new PropertyMetadata(true));

        private readonly ObservableCollection<Lantedor.Synergis.Common.Interfaces.Reporting.Warning> m_warnings = new ObservableCollection<Lantedor.Synergis.Common.Interfaces.Reporting.Warning>();
        private object m_value;
        private int m_setupCount;
        private bool m_isInitializingValue;
        private bool m_isDisposed;

        /// <summary>Raised when the user asks, from the filter, to run the report or search.</summary>
        public event EventHandler LaunchReport;

        /// <summary>The title shown above the filter.</summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>The name the filter's value is known by in the query (the criteria's field name).</summary>
        public string FilterName { get; set; }

        /// <summary>True when the filter takes part in the query.</summary>
        public bool IsApplied
        {
            get { return (bool)GetValue(IsAppliedProperty); }
            set { SetValue(IsAppliedProperty, value); }
        }

        /// <summary>The summary of the value, shown when the filter is collapsed.</summary>
        public string Summary
        {
            get { return (string)GetValue(SummaryProperty); }
            set { SetValue(SummaryProperty, value); }
        }

        /// <summary>A one-line summary of the value.</summary>
        public string ShortSummary
        {
            get { return (string)GetValue(ShortSummaryProperty); }
            set { SetValue(ShortSummaryProperty, value); }
        }

        /// <summary>False when the value cannot be queried as it is.</summary>
        public bool IsStateValid
        {
            get { return (bool)GetValue(IsStateValidProperty); }
            protected set { SetValue(IsStateValidProperty, value); }
        }

        /// <summary>
        /// Gets a value indicating whether the filter is vertically stretchable.
        /// </summary>
        public virtual bool IsStretchable
        {
            get { return false; }
        }

        /// <summary>The warnings the current value raises.</summary>
        public ObservableCollection<Lantedor.Synergis.Common.Interfaces.Reporting.Warning> Warnings
        {
            get { return m_warnings; }
        }

        /// <summary>
        /// The filter's value. Setting it from outside shows it in the controls (<see cref="InitializeValue"/>);
        /// the controls set it through <see cref="RefreshValue"/>.
        /// </summary>
        public object Value
        {
            get { return m_value; }
            set
            {
                m_value = value;

                if (!m_isInitializingValue)
                {
                    m_isInitializingValue = true;
                    try
                    {
                        InitializeValue();
                    }
                    finally
                    {
                        m_isInitializingValue = false;
                    }
                }

                if (!IsInSetup)
                {
                    OnValueChanged();
                }
            }
        }

        /// <summary>The workspace given to <see cref="Initialize"/>.</summary>
        public IWorkspace Workspace { get; private set; }

        /// <summary>The workspace's Directory connection; null before <see cref="Initialize"/>.</summary>
        public Lantedor.Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy Proxy
        {
            get { return Workspace != null ? Workspace.Proxy : null; }
        }

        /// <summary>Whether the filter shows its content, and whether the user may fold it (040's troubleshooter filter).</summary>
        public bool IsExpanded { get; set; }

        public bool IsCollapsable { get; set; }

        /// <summary>True between <see cref="BeginSetup"/> and the matching <see cref="EndSetup"/>.</summary>
        protected bool IsInSetup
        {
            get { return m_setupCount > 0; }
        }

        public virtual void Initialize(IWorkspace workspace)
        {
            Workspace = workspace;
        }

        /// <summary>Starts a setup: value changes raise nothing until <see cref="EndSetup"/>.</summary>
        public void BeginSetup()
        {
            m_setupCount++;
        }

        /// <summary>Ends a setup; the last one brings the summary, warnings and state up to date.</summary>
        public void EndSetup()
        {
            if (m_setupCount == 0)
            {
                return;
            }

            m_setupCount--;
            if (m_setupCount == 0)
            {
                UpdateSummary();
                UpdateWarnings();
                ValidateState();
            }
        }

        /// <summary>Sets what the filter offers (entity types, enumeration, configuration), as each filter takes them.</summary>
        public virtual void SetParameters(params object[] objParams)
        {
        }

        /// <summary>Clears what the value raised; derived filters also clear their controls and value.</summary>
        public virtual void Reset()
        {
            Warnings.Clear();
        }

        public void Dispose()
        {
            if (!m_isDisposed)
            {
                m_isDisposed = true;
                Dispose(true);
                GC.SuppressFinalize(this);
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                LaunchReport = null;
            }
        }

        /// <summary>Brings the warnings and state up to date.</summary>
        protected virtual void OnValueChanged()
        {
            RefreshIsEmpty();
            UpdateWarnings();
            ValidateState();
        }

        /// <summary>True when the filter has no value to query (040's troubleshooter filter reads it).</summary>
        public bool IsEmpty { get; protected set; }

        /// <summary>Sets <see cref="IsEmpty"/> for the current value.</summary>
        protected virtual void RefreshIsEmpty()
        {
            IsEmpty = m_value == null;
        }

        /// <summary>Raises <see cref="LaunchReport"/>.</summary>
        protected void OnLaunchReport()
        {
            EventHandler handler = LaunchReport;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>Shows <see cref="Value"/> in the controls.</summary>
        protected virtual void InitializeValue()
        {
        }

        /// <summary>Reads the value from the controls; derived filters set <see cref="Value"/>.</summary>
        protected virtual void RefreshValue()
        {
        }

        /// <summary>Fills <see cref="Warnings"/> for the current value.</summary>
        protected virtual void UpdateWarnings()
        {
        }

        /// <summary>Sets <see cref="IsStateValid"/> for the current value.</summary>
        protected virtual void ValidateState()
        {
            IsStateValid = true;
        }

        /// <summary>Sets <see cref="Summary"/> and <see cref="ShortSummary"/> for the current value.</summary>
        protected virtual void UpdateSummary()
        {
            Summary = m_value == null ? null : m_value.ToString();
            ShortSummary = Summary;
        }

        private static void OnPropertyIsAppliedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var filter = (FilterBase)d;
            if (!filter.IsInSetup)
            {
                filter.UpdateWarnings();
            }
        }

        private static void OnPropertySummaryInputChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var filter = (FilterBase)d;
            if (!filter.IsInSetup)
            {
                filter.UpdateSummary();
            }
        }
    }

    /// <summary>A warning a filter's value raises: the filter's title and the message (the report warning, not blocking).</summary>
    public class Warning : Lantedor.Synergis.Common.Interfaces.Reporting.Warning
    {
        public Warning(string source, string message)
            : base(source, message, false)
        {
        }

        public string Source
        {
            get { return Title; }
        }
    }
}
