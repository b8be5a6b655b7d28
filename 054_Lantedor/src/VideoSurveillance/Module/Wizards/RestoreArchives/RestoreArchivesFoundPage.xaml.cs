using Lantedor.Platform.Common.Utils;
using Lantedor.Platform.Windows.Controls.Dialogs;
using Lantedor.Platform.Windows.Controls.Wizards.Pages;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Interfaces.Archiver.ArchiverProxy;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.VideoSurveillance.Module.Configurations.ArchiveTransfer.Converters;
using Lantedor.VideoSurveillance.Reporting.ReportItems;
using Lantedor.Windows.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.Sentinel.Resources;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.VideoSurveillance.Module.Configurations.ArchiveExport;

namespace Lantedor.VideoSurveillance.Module.Wizards.RestoreArchives
{
    /// <summary>
    /// The WizardPage to display the Archives that have to be imported.
    /// </summary>
    public partial class RestoreArchivesFoundPage : WizardPageBase
    {
        #region Fields

        private RestoreArchivesWizardStateMachine m_stateMachine;

        private readonly ObservableCollection<ArchiveInfoItem> m_archiveInfoItems = new ObservableCollection<ArchiveInfoItem>();

        #endregion

        #region Public properties

        /// <summary>
        /// The Absolute End Time of the protection.
        /// </summary>
        public static readonly DependencyProperty AbsoluteEndTimeProperty =
            DependencyProperty.Register("AbsoluteEndTime", typeof(DateTime), typeof(RestoreArchivesFoundPage),
                                          new PropertyMetadata(DateTime.UtcNow.Date.AddDays(5), OnPropertyAbsoluteEndTimeChanged));

        /// <summary>
        /// Gets and sets the Absolute End Time of the protection.
        /// </summary>
        public DateTime AbsoluteEndTime
        {
            // The default absolute end is computed once, when the type is first loaded, as the UTC
            // date at midnight plus five days; a page opened later still starts from that same
            // date.
            get { return (DateTime)GetValue(AbsoluteEndTimeProperty); }
            set { SetValue(AbsoluteEndTimeProperty, value); }
        }

        /// <summary>
        /// Gets the list of ArchiveInfoItems. These represent the source archives with the ArchiveInfo 
        /// of the video to restore.
        /// </summary>
        public ReadOnlyObservableCollection<ArchiveInfoItem> ArchiveInfoItems
        {
            // A new read-only wrapper is made on each get; it views the same backing collection,
            // so added and cleared items still show, but callers cannot add or remove.
            get { return new ReadOnlyObservableCollection<ArchiveInfoItem>(m_archiveInfoItems); }
        }

        /// <summary>
        /// Relative, Absolute or Forever
        /// </summary>
        public static readonly DependencyProperty EndTimeTypeProperty =
            DependencyProperty.Register(
                "EndTimeType",
                typeof(EndTimeSelectorCtrl.EndTimeType),
                typeof(RestoreArchivesFoundPage),
                new PropertyMetadata(EndTimeSelectorCtrl.EndTimeType.Relative, OnPropertyEndTimeTypeChanged));

        /// <summary>
        /// Relative, Absolute or Forever
        /// </summary>
        public EndTimeSelectorCtrl.EndTimeType EndTimeType
        {
            get { return (EndTimeSelectorCtrl.EndTimeType)GetValue(EndTimeTypeProperty); }
            set { SetValue(EndTimeTypeProperty, value); }
        }

        /// <summary>
        /// True if the archives will be imported as protected
        /// </summary>
        public static readonly DependencyProperty IsProtectingArchivesProperty =
            DependencyProperty.Register(
                "IsProtectingArchives",
                typeof(bool),
                typeof(RestoreArchivesFoundPage),
                new PropertyMetadata(true, OnProperyIsProtectingArchivesChanged));

        /// <summary>
        /// True if the archives will be imported as protected
        /// </summary>
        public bool IsProtectingArchives
        {
            get { return (bool)GetValue(IsProtectingArchivesProperty); }
            set { SetValue(IsProtectingArchivesProperty, value); }
        }

        /// <summary>
        /// True if the protection end date is in the future, false otherwise
        /// </summary>
        public static readonly DependencyProperty IsProtectionEndDateValidProperty =
            DependencyProperty.Register(
                "IsProtectionEndDateValid",
                typeof(bool),
                typeof(RestoreArchivesFoundPage),
                new PropertyMetadata(true, OnProperyIsProtectionEndDateValidChanged));

        /// <summary>
        /// True if the protection end date is in the future, false otherwise
        /// </summary>
        public bool IsProtectionEndDateValid
        {
            get { return (bool)GetValue(IsProtectionEndDateValidProperty); }
            set { SetValue(IsProtectionEndDateValidProperty, value); }
        }

        /// <inheritdoc />
        public override bool IsStateValid
        {
            get
            {
                // Make sure at least one item is checked
                if (!ArchiveInfoItems.Any(x => x.IsSelected))
                    return false;

                // If protect archives option is checked, make sure the date is in the future 
                return !IsProtectingArchives || IsProtectionEndDateValid;
            }
        }
        
        /// <summary>
        /// True if waiting for the query results from the server, false otherwise
        /// </summary>
        public static readonly DependencyProperty IsWaitingForResultsProperty =
            DependencyProperty.Register(
                "IsWaitingForResults",
                typeof(bool),
                typeof(RestoreArchivesFoundPage),
                new PropertyMetadata(false));

        /// <summary>
        /// True if waiting for the query results from the server, false otherwise
        /// </summary>
        public bool IsWaitingForResults
        {
            get { return (bool)GetValue(IsWaitingForResultsProperty); }
            set { SetValue(IsWaitingForResultsProperty, value); }
        }

        /// <summary>
        /// Relative duration before the protection must end
        /// </summary>
        public static readonly DependencyProperty RelativeEndTimeProperty =
            DependencyProperty.Register("RelativeEndTime", typeof(int), typeof(RestoreArchivesFoundPage),
                                      new PropertyMetadata(5, OnPropertyRelativeEndTimeChanged));

        /// <summary>
        /// Relative duration before the protection must end
        /// </summary>
        public int RelativeEndTime
        {
            get { return (int)GetValue(RelativeEndTimeProperty); }
            set { SetValue(RelativeEndTimeProperty, value); }
        }

        /// <summary>
        /// The severity of the results that were received.
        /// </summary>
        public static readonly DependencyProperty ResultsErrorSeverityProperty =
            DependencyProperty.Register("ResultsErrorSeverity", typeof(Severity), typeof(RestoreArchivesFoundPage),
                                      new PropertyMetadata(Severity.Info));

        /// <summary>
        /// The severity of the results that were received.
        /// </summary>
        public Severity ResultsErrorSeverity
        {
            get { return (Severity)GetValue(ResultsErrorSeverityProperty); }
            set { SetValue(ResultsErrorSeverityProperty, value); }
        }

        /// <summary>
        /// <see cref="StatusMessageProperty"/>
        /// </summary>
        public static readonly DependencyProperty StatusMessageProperty =
            DependencyProperty.Register("StatusMessage", typeof(string), typeof(RestoreArchivesFoundPage), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Gets or sets the message in the status bar of this page.
        /// </summary>
        public string StatusMessage
        {
            get { return (string)GetValue(StatusMessageProperty); }
            set { SetValue(StatusMessageProperty, value); }
        }

        #endregion

        #region Ctor

        /// <summary>
        /// Constructor to initialize the state machine.
        /// </summary>
        public RestoreArchivesFoundPage(RestoreArchivesWizardStateMachine stateMachine,
            GetPageDelegate backPage, GetPageDelegate nextPage)
            : base(stateMachine, backPage, nextPage)
        {
            m_stateMachine = stateMachine;
            // InitializeComponent must come before InitializeConverters, which looks the converter
            // up in the resources it loads.
            InitializeComponent();
            InitializeConverters();
            FlowDirection = TLanguage.CultureFlowDirection;
        }
        #region Methods

        private static void OnPropertyAbsoluteEndTimeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var page = sender as RestoreArchivesFoundPage;
            if (page != null)
            {
                page.EvaluateProtectionEndDateValid();
            }
        }

        private static void OnPropertyEndTimeTypeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var page = sender as RestoreArchivesFoundPage;
            if (page != null)
            {
                page.EvaluateProtectionEndDateValid();
            }
        }

        private static void OnPropertyRelativeEndTimeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var page = sender as RestoreArchivesFoundPage;
            if (page != null)
            {
                page.EvaluateProtectionEndDateValid();
            }
        }

        private static void OnProperyIsProtectingArchivesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var page = d as RestoreArchivesFoundPage;
            if (page != null)
            {
                // IsStateValid reads this value, so the wizard must be told to re-check it.
                page.RaiseStateChanged();
            }
        }

        private static void OnProperyIsProtectionEndDateValidChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var page = d as RestoreArchivesFoundPage;
            if (page != null)
            {
                // IsStateValid reads this value, so the wizard must be told to re-check it.
                page.RaiseStateChanged();
            }
        }

        /// <summary>
        /// Called when an archive info item is unselected or selected
        /// </summary>
        private void OnArchiveInfoItemIsSelectedChanged(object sender, RoutedEventArgs e)
        {
            // Raised from the row check box, not from IsSelected itself, so the Check all and
            // Uncheck all buttons rely on the check boxes firing Checked and Unchecked for visible
            // rows.
            RaiseStateChanged();
        }

        /// <inheritdoc />
        public override bool BeforeProceeding()
        {
            // The range checks only run when the base page allows proceeding; any failure turns
            // the result to false so the wizard stays on this page.
            var ret = base.BeforeProceeding();

            if (ret)
            {
                foreach (var info in ArchiveInfoItems)
                {
                    if (info.IsSelected)
                    {
                        // Checks run in this order and stop at the first failing selected item, so
                        // the operator sees one message at a time. Start before the earliest
                        // available time is reported before end after the latest, and an inverted
                        // range is reported last.
                        if (info.StartTime < info.MinStartTime)
                        {
                            EmoMessageBox.Show(string.Format(TLanguage.GetString(10872), info.Name),
                                string.Format(TLanguage.GetString(10873), info.MinStartTime),
                                TLanguage.GetString(25));
                            ret = false;
                            break;
                        }
                        else if (info.EndTime > info.MaxEndTime)
                        {
                            EmoMessageBox.Show(string.Format(TLanguage.GetString(10874), info.Name),
                                string.Format(TLanguage.GetString(10875), info.MaxEndTime),
                                TLanguage.GetString(25));
                            ret = false;
                            break;
                        }
                        else if (info.StartTime > info.EndTime)
                        {
                            EmoMessageBox.Show(string.Format(TLanguage.GetString(10876), info.Name),
                                string.Format(TLanguage.GetString(10877), info.MinStartTime, info.MaxEndTime),
                                TLanguage.GetString(25));
                            ret = false;
                            break;
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Called when clicking on the check all button
        /// </summary>
        private void OnButtonCheckAllClick(object sender, RoutedEventArgs e)
        {
            foreach (var info in ArchiveInfoItems)
            {
                info.IsSelected = true;
            }
        }

        /// <summary>
        /// Called when clicking on the uncheck all button
        /// </summary>
        private void OnButtonUncheckAllClick(object sender, RoutedEventArgs e)
        {
            foreach (var info in ArchiveInfoItems)
            {
                info.IsSelected = false;
            }
        }
        #endregion

        /// <inheritdoc />
        public override void BeforeShowing()
        {
            base.BeforeShowing();

            // Clear the list of found archives
            m_archiveInfoItems.Clear();

            // By default, there are no search results
            ResultsErrorSeverity = Severity.Info;
            StatusMessage = string.Empty;
            // Stays true until UpdateBackupResults runs, which shows the progress bar in the
            // meantime.
            IsWaitingForResults = true;
        }

        /// <summary>
        /// Called when the search results are returned from the server
        /// </summary>
        public void UpdateBackupResults(IList<ArchiveInfo> archiveInfos, ReportQueryCompletedEventArgs e)
        {
            if (!Dispatcher.CheckAccess())
            {
                // Results arrive from a non-UI thread; the call is re-queued on the dispatcher
                // because the collection and dependency properties below may only be touched from
                // the UI thread. The queued call passes the same arguments, so it runs the full
                // body exactly once.
                Dispatcher.BeginInvoke(new Action(() => UpdateBackupResults(archiveInfos, e)));
                return;
            }

            // Update the search error message
            if (archiveInfos.Count == 0 && e.Error == ReportError.Success)
            {
                ResultsErrorSeverity = Severity.Info;
                StatusMessage = TLanguage.GetString(5035);
            }
            else if (e.Error != ReportError.Success)
            {
                ResultsErrorSeverity = e.ErrorSeverity;
                StatusMessage = Synergis.Reporting.ReportHelper.GetErrorString(e.Error);
            }

            // Update the found archives
            if (archiveInfos.Count > 0)
            {
                // Names for all sources and archive sources are gathered before items are created.
                PrefetchArchiveInfos(archiveInfos);

                foreach (var archiveInfo in archiveInfos)
                {
                    var archiveInfoItem = new ArchiveInfoItem(archiveInfo, Proxy);
                    m_archiveInfoItems.Add(archiveInfoItem);
                }
            }

            // Updating the backup results is the last step of the query data step so looking for results is done
            IsWaitingForResults = false;
        }

        /// <summary>
        /// Evaluate whether the protection end time is valid
        /// </summary>
        private void EvaluateProtectionEndDateValid()
        {
            // Each end type is judged only by its own input: Forever is always valid, Relative
            // needs a count above zero (0 or negative fails), Absolute needs a moment after now in
            // UTC. A change to any of the three properties re-runs this, and a change in the
            // result raises the wizard state change.
            IsProtectionEndDateValid = (EndTimeType == EndTimeSelectorCtrl.EndTimeType.Forever ||
                                        (EndTimeType == EndTimeSelectorCtrl.EndTimeType.Relative && RelativeEndTime > 0) ||
                                        (EndTimeType == EndTimeSelectorCtrl.EndTimeType.Absolute && AbsoluteEndTime > DateTime.UtcNow));
        }

        /// <summary>
        /// Initializes converter instances
        /// </summary>
        private void InitializeConverters()
        {
            if (Resources["TransferEntityDateTimeToStringConverter"] is TransferEntityDateTimeToStringConverter transferEntityToDateTimeConverter)
            {
                // The converter is declared in the page resources, so it exists only after
                // InitializeComponent; the constructor calls this afterwards for that reason.
                transferEntityToDateTimeConverter.Initialize(Workspace);
            }
        }

        /// <summary>
        /// Prefetch the source and archive names
        /// </summary>
        private void PrefetchArchiveInfos(IEnumerable<ArchiveInfo> archiveInfos)
        {
            var query = new Sentinel.Common.DataSet.EntityQuery.EntityGuidQuery();
            foreach (var archiveInfo in archiveInfos)
            {
                // Empty IDs are skipped and each ID is added to the query at most once, even when
                // several archives share a source.
                if (archiveInfo.SourceId != Guid.Empty && !query.QueryData.ContainsKey(archiveInfo.SourceId))
                {
                    query.AddQuery(archiveInfo.SourceId, EntityType.All, Synergis.Common.Enumerations.ValidFlags.LocalName);
                }
                // The archive source gets the same empty-ID and duplicate checks as the source.
                if (archiveInfo.ArchiveSourceId != Guid.Empty && !query.QueryData.ContainsKey(archiveInfo.ArchiveSourceId))
                {
                    query.AddQuery(archiveInfo.ArchiveSourceId, EntityType.All, Synergis.Common.Enumerations.ValidFlags.LocalName);
                }
            }

            Proxy.EntityManager.ExecuteEntityQuery(query);
        }
        #endregion
    }

    /// <summary>
    /// IMultiValueConverter on which we have the value of ArchiveInfo.SourceId and the value of ArchiveInfo.StartTime. 
    /// </summary>
    internal sealed class ArchiveInfoDateTimeConverter : IMultiValueConverter
    {
        #region Members

        private readonly DateTimeToStringConverter m_dateTimeToStringConverter = new DateTimeToStringConverter();

        #endregion

        #region IMultiValueConverter Members

        /// <summary>
        /// Converts a set of values from binding sources to a value to be passed to a target binding.
        /// </summary>
        /// <param name="values">The set of SourceId and StartTime as passed by the binding source.</param>
        /// <param name="targetType">The type of the target property, as a type object.</param>
        /// <param name="parameter">A parameter passed to the converter.</param>
        /// <param name="culture">The culture information of the converter.</param>
        /// <returns>A converted value; or null.</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // values[0] is the row item itself and values[1] is the start or end time to show;
            // anything else gives null, which leaves the cell blank.
            var archiveInfoItem = values[0] as ArchiveInfoItem;
            if (archiveInfoItem != null && values[1] is DateTime)
            {
                // One shared inner converter serves every row, so its entity is set right before
                // each conversion and the result depends on the row being converted.
                m_dateTimeToStringConverter.EntityGuid = archiveInfoItem.SourceId;
                return m_dateTimeToStringConverter.Convert((DateTime)values[1], targetType, parameter, culture);
            }

            return null;
        }

        /// <summary>
        /// Converts a target value back to a set of values that are passed by the binding sources. Not used.
        /// </summary>
        /// <param name="value">The generated target value.</param>
        /// <param name="targetTypes">The types to compute for the source values.</param>
        /// <param name="parameter">A parameter passed to the converter (not used).</param>
        /// <param name="culture">The culture information of the converter (not used).</param>
        /// <returns>Always null.</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }

        #endregion
    }

    /// <summary>
    /// Converts the search result set severity to sentinel's labels.
    /// </summary>
    internal sealed class ReportErrorSeverityToLabelStyleConverter : IValueConverter
    {
        #region Members

        private static Label s_tempLabel;
        #endregion
        #region Ctor

        /// <summary>
        /// Static constructor.
        /// </summary>
        static ReportErrorSeverityToLabelStyleConverter()
        {
            // Created once and used only as a starting point for resource lookup, so label styles
            // resolve through the application resources without a visual tree.
            s_tempLabel = new Label();
        }
        #endregion

        #region IValueConverter Members

        /// <summary>
        /// Converts the input value to a Label style.
        /// </summary>
        /// <param name="value">The result set severity to convert.</param>
        /// <param name="targetType">The type of value to convert to.</param>
        /// <param name="parameter">Optional parameter.</param>
        /// <param name="culture">Culture info.</param>
        /// <returns>The appropriate style.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Convert the severity to a label style.
            var labelValue = value as Severity?;
            if (labelValue != null)
            {
                switch (labelValue.Value)
                {
                    case Severity.Error:
                        return s_tempLabel.FindResource("LabelHintError");
                    case Severity.Warning:
                        return s_tempLabel.FindResource("LabelHintWarning");
                    case Severity.Info:
                        return s_tempLabel.FindResource("LabelHintInfo");
                }
            }
            // Null and any severity not listed above fall back to the normal label style.
            return s_tempLabel.FindResource("LabelNormal");
        }

        /// <summary>
        /// Converts back the input value. Not used.
        /// </summary>
        /// <param name="value">The value to convert back.</param>
        /// <param name="targetType">The type to convert back.</param>
        /// <param name="parameter">Optional parameter.</param>
        /// <param name="culture">Culture info.</param>
        /// <returns>Always null.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
        #endregion
    }
}
