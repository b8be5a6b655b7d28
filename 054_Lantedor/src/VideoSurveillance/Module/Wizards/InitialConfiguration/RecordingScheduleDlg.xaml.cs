/*
 * Dialog for one recording schedule: a name, an archiving mode, a read-only flag and a weekly
 * coverage held by the schedule control. Editing the name keeps IsStateValid equal to "name is not
 * empty". OK and Cancel set DialogResult to true or false and close the window.
 */
namespace Lantedor.VideoSurveillance.Module.Wizards.InitialConfiguration
{
    using System.Windows;
    using System.Windows.Controls;

    using Lantedor.Platform.Windows.Controls;

    using Lantedor.Sentinel.Common.XmlBusinessObjects.Coverage;
    using Lantedor.Sentinel.Resources;

    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.XmlBusinessObjects.Constants;

    [Lantedor.Synergis.Common.Config.Enumerations.FeatureAvailability(new[] { "5fda8299-48d2-413b-98da-f93c07964ddb" })]
    public partial class RecordingScheduleDlg : WorkspaceWindow
    {
        #region Dependency Properties
        // Starts as ArchivingMode.Manual until a caller sets it.
        public static readonly DependencyProperty ArchivingModeProperty =
            DependencyProperty.Register(nameof(RecordingScheduleDlg.ArchivingMode), typeof(ArchivingMode), typeof(RecordingScheduleDlg),
                new UIPropertyMetadata(ArchivingMode.Manual));

        public static readonly DependencyProperty IsScheduleReadOnlyProperty =
            DependencyProperty.Register(nameof(RecordingScheduleDlg.IsScheduleReadOnly), typeof(bool), typeof(RecordingScheduleDlg), new UIPropertyMetadata(false));

        // Starts true before any edit to the name and only changes through OnNameChanged.
        public static readonly DependencyProperty IsStateValidProperty =
            DependencyProperty.Register(nameof(RecordingScheduleDlg.IsStateValid), typeof(bool), typeof(RecordingScheduleDlg), new UIPropertyMetadata(true));

        // The default name is looked up once, when the static field is initialized, and that
        // string is shared by every instance of the dialog.
        public static readonly DependencyProperty ScheduleNameProperty =
            DependencyProperty.Register(nameof(RecordingScheduleDlg.ScheduleName), typeof(string), typeof(RecordingScheduleDlg),
                new UIPropertyMetadata(TLanguage.GetString(268435603)));

        public ArchivingMode ArchivingMode
        {
            get => (ArchivingMode)GetValue(ArchivingModeProperty);
            set => SetValue(ArchivingModeProperty, value);
        }
        // Not a dependency property: it forwards to m_scheduleControl. The getter uses "as", so it
        // returns null when the control's coverage is not a WeeklyCoverage.
        public WeeklyCoverage Coverage
        {
            get => m_scheduleControl.GetCoverage() as WeeklyCoverage;

            set => m_scheduleControl.SetCoverage(value);
        }
        public bool IsScheduleReadOnly
        {
            get => (bool)GetValue(IsScheduleReadOnlyProperty);
            set => SetValue(IsScheduleReadOnlyProperty, value);
        }
        public bool IsStateValid
        {
            get => (bool)GetValue(IsStateValidProperty);
            set => SetValue(IsStateValidProperty, value);
        }
        #endregion

        #region Properties
        public string ScheduleName
        {
            get => (string)GetValue(ScheduleNameProperty);
            set => SetValue(ScheduleNameProperty, value);
        }
        #endregion

        #region Constructors
        public RecordingScheduleDlg()
        {
            InitializeComponent();
        }
        #endregion

        #region Methods
        private void OnButtonCancelClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void OnButtonOkClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        // An empty or null text makes IsStateValid false, and any other text makes it true.
        private void OnNameChanged(object sender, System.EventArgs e)
        {
            IsStateValid = !string.IsNullOrEmpty(m_txtName.Text);
        }
        #endregion
    }
}
