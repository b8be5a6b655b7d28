using System;
using System.Windows;
using System.Windows.Media;
using Lantedor.Platform.Windows.Controls.Configurations;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    /// <summary>
    /// Elevator Unlock Schedule.
    /// </summary>
    public class ElevatorUnlockSchedule : DependencyObject
    {
        #region Dependency proeprty

        /// <summary>
        /// Floor DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty FloorProperty =
            DependencyProperty.Register("Floor", typeof(Guid), typeof(ElevatorUnlockSchedule),
                new PropertyMetadata(Guid.Empty, OnFloorPropertyChanged));

        /// <summary>
        /// ForceAllFloors DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty ForceAllFloorsProperty =
            DependencyProperty.Register(
                "ForceAllFloors",
                typeof(bool),
                typeof(ElevatorUnlockSchedule),
                new PropertyMetadata(false, OnForceAllFloorsPropertyChanged));

        /// <summary>
        /// Name DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register(
            "Name", typeof(string), typeof(ElevatorUnlockSchedule), new PropertyMetadata("Floor"));

        /// <summary>
        /// Mode DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty ModeProperty =
            DependencyProperty.Register("Mode", typeof(UnlockMode), typeof(ElevatorUnlockSchedule),
                new PropertyMetadata(UnlockMode.DenyAccess, OnModePropertyChanged));

        #endregion Dependency proeprty

        #region Properties

        /// <summary>
        /// Floor.
        /// </summary>
        public Guid Floor
        {
            get => (Guid)GetValue(FloorProperty);
            set => SetValue(FloorProperty, value);
        }

        /// <summary>
        /// Floor Logical Order.
        /// </summary>
        public int FloorLogicalOrder
        {
            get
            {
                // Computed on each read and not a dependency property, so bindings are not told
                // when the floor or presenter changes.
                if (Presenter != null)
                {
                    var floor = Presenter.FindFloor(Floor);

                    if (floor != null)
                    {
                        return floor.LogicalOrder;
                    }
                }

                // Returns -1 when there is no presenter or FindFloor returns null for the current
                // Floor.
                return -1;
            }
        }

        /// <summary>
        /// Force elevator reader to be assigned to all floors.
        /// This depends on the UnlockMode.
        /// This properties will be equals True if mode is DenyAccess and the current reader is a VertX elevator module.
        /// </summary>
        public bool ForceAllFloors
        {
            get => (bool)GetValue(ForceAllFloorsProperty);
            set => SetValue(ForceAllFloorsProperty, value);
        }

        /// <summary>
        /// Gets or sets if the reader is a VertX reader.
        /// </summary>
        public bool IsReaderVertX { get; set; }

        /// <summary>
        /// Guid.
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// Unlock Mode.
        /// </summary>
        public UnlockMode Mode
        {
            get => (UnlockMode)GetValue(ModeProperty);
            set => SetValue(ModeProperty, value);
        }

        /// <summary>
        /// Name.
        /// </summary>
        public string Name
        {
            get => (string)GetValue(NameProperty);
            set => SetValue(NameProperty, value);
        }

        /// <summary>
        /// Presenter.
        /// </summary>
        public ElevatorAccessPagePresenter Presenter { get; set; }

        /// <summary>
        /// Unlock Schedule Icon.
        /// </summary>
        public ImageSource UnlockScheduleIcon { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Initialize.
        /// </summary>
        public void Initialize()
        {
            // UnlockScheduleIcon stays null until this is called.
            UnlockScheduleIcon = ImageProvider.GetImageSource(Images.SmallImage.CardReader);
        }

        /// <summary>
        /// On Floor Changed.
        /// </summary>
        /// <param name="e"></param>
        public void OnFloorChanged(DependencyPropertyChangedEventArgs e)
        {
            // No notification while the presenter is missing or its state is Unmodified, so values
            // assigned in that state do not report a configuration change.
            if (Presenter != null && Presenter.State != ConfigurationSubPagePresenter.ModelState.Unmodified)
            {
                Presenter.FireConfigurationChanged();
            }
        }

        /// <summary>
        /// On Floor Dependency property changed.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnFloorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is registered only for this type, so the check just obtains the typed
            // instance.
            if (d is ElevatorUnlockSchedule elevatorUnlockSchedule)
            {
                elevatorUnlockSchedule.OnFloorChanged(e);
            }
        }

        /// <summary>
        /// OnForceAllFloorsChanged.
        /// </summary>
        /// <param name="e"></param>
        public void OnForceAllFloorsChanged(DependencyPropertyChangedEventArgs e)
        {
            // Guid.Empty stands for all floors. Clearing Floor here raises OnFloorChanged, so one
            // Mode change can notify the presenter twice. Turning ForceAllFloors back off does not
            // restore the previous floor.
            if (ForceAllFloors && Floor != Guid.Empty)
            {
                Floor = Guid.Empty;
            }
        }

        /// <summary>
        /// On ForceAllFloors Dependency Property Changed.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnForceAllFloorsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ElevatorUnlockSchedule elevatorUnlockSchedule)
            {
                elevatorUnlockSchedule.OnForceAllFloorsChanged(e);
            }
        }

        /// <summary>
        /// On Mode Changed.
        /// </summary>
        /// <param name="e"></param>
        public void OnModeChanged(DependencyPropertyChangedEventArgs e)
        {
            // Recomputed on every Mode change only. IsReaderVertX is a plain property, so it must
            // be set before Mode changes. Because Mode defaults to DenyAccess and WPF skips the
            // callback when the value is unchanged, setting DenyAccess on a new instance leaves
            // ForceAllFloors false.
            ForceAllFloors = IsReaderVertX && Mode == UnlockMode.DenyAccess;

            // This runs after ForceAllFloors is updated, so any floor clearing has already been
            // reported by OnFloorChanged.
            if (Presenter != null && Presenter.State != ConfigurationSubPagePresenter.ModelState.Unmodified)
            {
                Presenter.FireConfigurationChanged();
            }
        }

        /// <summary>
        /// On Mode Dependency Property Changed.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ElevatorUnlockSchedule elevatorUnlockSchedule)
            {
                elevatorUnlockSchedule.OnModeChanged(e);
            }
        }

        #endregion
    }
}
