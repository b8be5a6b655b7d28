/*
 * Shows one intrusion area on a dashboard tile: its alarm and arming states, its troubled and
 * bypassed inputs, command buttons, and an optional arming popup. The file also defines value
 * converters that turn states and counts into brushes and visibility. Initialize binds the buttons
 * to workspace commands and subscribes to the proxy's entity invalidations. OnDataChanged resolves
 * the area and runs a full refresh. Later invalidations trigger a partial, full or single-input
 * refresh. The resolved area and the two live Guid collections are shared by every refresh path
 * and by the popups, which bind to those same collections.
 */
using Lantedor.Epsilon.Common.DataModel.Helpers;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Module.Resources;
using Lantedor.Epsilon.Workspace.Tasks.Plugins.Command;
using static Lantedor.Sentinel.Common.Enumerations.Images;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.Directory;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Synergis.Routables.Interfaces;
using Lantedor.Synergis.Tiles;
using Lantedor.Synergis.Tiles.Plugins.Dashboard;
using Lantedor.Windows.Controls;
using Lantedor.Windows.Data.Converters;
using Lantedor.Workspace;
using Lantedor.IntrusionDetection.Common;
using Lantedor.IntrusionDetection.Common.Enumerations;
using Lantedor.IntrusionDetection.Module.Controls;
using Lantedor.IntrusionDetection.Module.Resources;
using Lantedor.Directory.Proxy.BO;
using Lantedor.IntrusionDetection.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Sentinel.Ddk;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Lantedor.Platform.Windows.Controls;
using System.Collections.ObjectModel;

namespace Lantedor.Epsilon.ModuleIntrusionDetection.Components.TileWidgets
{
    /// <summary>
    /// Interaction logic for IntrusionAreaWidget.xaml
    /// </summary>
    public partial class IntrusionAreaWidget : TileWidgetViewPlugin
    {
        #region Fields

        /// <summary>
        /// Read-only dependency property, so callers need this key to write it. Its Disarmed
        /// default matches the fallback UpdateAreaStates uses when no area is resolved.
        /// </summary>
        public static readonly DependencyPropertyKey AlarmStatePropertyKey = DependencyProperty.RegisterReadOnly(nameof(AlarmState), typeof(IntrusionAlarmState), typeof(IntrusionAreaWidget), new PropertyMetadata(IntrusionAlarmState.Disarmed));
        public static readonly DependencyProperty ArmAreaSmallImageProperty = DependencyProperty.Register(nameof(ArmAreaSmallImage), typeof(SmallImage), typeof(IntrusionAreaWidget), new PropertyMetadata(default(SmallImage)));
        public static readonly DependencyProperty ArmingDataProperty = DependencyProperty.Register(nameof(ArmingData), typeof(ArmingData), typeof(IntrusionAreaWidget), new PropertyMetadata(null));
        /// <summary>
        /// The key is private, so only this class can change ArmingState, through the private
        /// setter.
        /// </summary>
        private static readonly DependencyPropertyKey ArmingStatePropertyKey = DependencyProperty.RegisterReadOnly(nameof(ArmingState), typeof(ArmingState), typeof(IntrusionAreaWidget), new PropertyMetadata(ArmingState.Disarmed));
        /// <summary>
        /// The metadata default is null and the constructor gives each instance its own collection;
        /// a collection set as the metadata default would be one object shared by every widget.
        /// </summary>
        public static readonly DependencyProperty BypassedInputsProperty = DependencyProperty.Register(nameof(BypassedInputs), typeof(ObservableCollection<Guid>), typeof(IntrusionAreaWidget), new PropertyMetadata(null));
        /// <summary>
        /// Recomputed by UpdateArmingButton after each area refresh and after each relevant input
        /// change.
        /// </summary>
        public static readonly DependencyProperty IsArmingPopupRequiredProperty = DependencyProperty.Register(nameof(IsArmingPopupRequired), typeof(bool), typeof(IntrusionAreaWidget), new PropertyMetadata(false));
        public static readonly DependencyProperty TroubledInputsProperty = DependencyProperty.Register(nameof(TroubledInputs), typeof(ObservableCollection<Guid>), typeof(IntrusionAreaWidget), new PropertyMetadata(null));
        /// <summary>
        /// Created on first use by OpenArmingPopup and reused afterwards; only its content control
        /// is re-initialized on each opening.
        /// </summary>
        private BubblePopup m_armPopup;
        /// <summary>
        /// Set in OnDataChanged and null until then, or when the builder resolves nothing; every
        /// refresh path checks it for null.
        /// </summary>
        private IBOIntrusionArea m_boIntrusionArea;
        /// <summary>
        /// One popup serves both the bypassed and the troubled lists, so opening one list replaces
        /// the other's content and placement.
        /// </summary>
        private BubblePopup m_inputsPopup;

        #endregion Fields

        #region Constructors

        public IntrusionAreaWidget()
        {
            // The collections are created after InitializeComponent but before any refresh can
            // run, because RefreshAllInputs and RefreshInput use them without null checks.
            InitializeComponent();
            TroubledInputs = new ObservableCollection<Guid>();
            BypassedInputs = new ObservableCollection<Guid>();
            ArmAreaSmallImage = SmallImage.Armer;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Releases the resources held by the plugin.
        /// </summary>
        /// <param name="disposing">True if managed resources are to be disposed of.</param>
        protected override void Dispose(bool disposing)
        {
            // Detaches from the entity manager event so the manager stops calling into this widget
            // after disposal.
            UnsubscribeProxy();
        }


        #endregion Methods

        #region Properties

        /// <summary>
        /// Gets the <see cref="T:Lantedor.Synergis.Common.Enumerations.IntrusionAlarmState" />
        /// </summary>
        public IntrusionAlarmState AlarmState
        {
            // The value is read through the key's DependencyProperty, since the key itself is only
            // used for writing.
            get { return (IntrusionAlarmState)GetValue(AlarmStatePropertyKey.DependencyProperty); }
            set { SetValue(AlarmStatePropertyKey, value); }
        }

        public SmallImage ArmAreaSmallImage
        {
            get { return (SmallImage)GetValue(ArmAreaSmallImageProperty); }
            set { SetValue(ArmAreaSmallImageProperty, value); }
        }

        /// <summary>
        /// Gets the <see cref="T:Lantedor.Synergis.Common.Enumerations.ArmingState" />
        /// </summary>
        public ArmingState ArmingState
        {
            get { return (ArmingState)GetValue(ArmingStatePropertyKey.DependencyProperty); }
            private set { SetValue(ArmingStatePropertyKey, value); }
        }

        public ObservableCollection<Guid> BypassedInputs
        {
            get { return (ObservableCollection<Guid>)GetValue(BypassedInputsProperty); }
            set { SetValue(BypassedInputsProperty, value); }
        }

        /// <summary>
        /// Determines whether it is required to show the popup window or it can be armed right away with the default data.
        /// </summary>
        public bool IsArmingPopupRequired
        {
            get { return (bool)GetValue(IsArmingPopupRequiredProperty); }
            set { SetValue(IsArmingPopupRequiredProperty, value); }
        }

        public ObservableCollection<Guid> TroubledInputs
        {
            get { return (ObservableCollection<Guid>)GetValue(TroubledInputsProperty); }
            set { SetValue(TroubledInputsProperty, value); }
        }
        /// <summary>
        /// Runs whenever the tile's data changes. The area is looked up again from the current
        /// Proxy and Data, and the result may be null.
        /// </summary>
        protected override void OnDataChanged()
        {
            base.OnDataChanged();
            m_boIntrusionArea = IntrusionAreaWidgetBuilder.GetIntrusionArea(Proxy, Data);
            // true also rebuilds both input lists, because the inputs of a different area must not
            // remain listed.
            RefreshData(true);
        }

        #endregion Properties

        #region Event Handlers

        private void OnArmButtonPopupClicked(object sender, RoutedEventArgs e)
        {
            OpenArmingPopup();
            // Marking the routed event handled stops ancestor handlers from also processing the
            // click.
            e.Handled = true;
        }

        private void OnArmExecuted(object sender, EventArgs e)
        {
            // Closes the arming popup once the hosted control reports that the arm command ran;
            // wired once, when the popup is first built.
            m_armPopup.IsOpen = false;
        }

        private void OnMultipleInputBypassClicked(object sender, RoutedEventArgs e)
        {
            OpenBypassInputsPopup();
            e.Handled = true;
        }


        private void OnMultipleInputTroubleClicked(object sender, RoutedEventArgs e)
        {
            OpenTroubleInputsPopup();
            e.Handled = true;
        }

        /// <summary>
        /// Local updates are ignored, as are all updates until an area is resolved. An area update
        /// exits the loop at its first matching flag, so later updates in the same batch are
        /// skipped. Input updates keep the loop going.
        /// </summary>
        private void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            if (e.IsLocalUpdate || m_boIntrusionArea == null)
            {
                return;
            }

            foreach (EventUpdateData update in e.Updates)
            {
                if (update.EntityType == EntityType.IntrusionArea && update.EntityGuid == m_boIntrusionArea.EntityGuid)
                {
                    // Rule, rule collection or site-default changes affect only the arming
                    // options, so the input lists are kept. If Rule and Name are both set, this
                    // branch wins and no full refresh happens.
                    if (update.ValidFlag.HasAtLeastOneFlag(ValidFlags.Rule | ValidFlags.RuleCollection | ValidFlags.SiteDefaults))  // Refresh arming data
                    {
                        RefreshData(false);
                        return;
                    }
                    else if (update.ValidFlag.HasFlag(ValidFlags.Name)) // Refresh widget if name is modified
                    {
                        // A name change triggers the full refresh, including the input lists. An
                        // area update carrying neither flag group falls through with no action.
                        RefreshData(true);
                        return;
                    }
                }
                else if (update.EntityType == EntityType.Input && m_boIntrusionArea.Inputs.Contains(update.EntityGuid) && update.ValidFlag.HasAtLeastOneFlag(ValidFlags.InMemoryAttributes | ValidFlags.InputState | ValidFlags.ReportTroubleInputToZoning))
                {
                    // Only inputs listed in the area's Inputs are handled, and only for state,
                    // in-memory or trouble-reporting changes. That single input's list membership
                    // is updated, then the arming popup requirement is recomputed.
                    RefreshInput(update.EntityGuid);
                    UpdateArmingButton();
                }
            }
        }

        #endregion Event Handlers

        #region Plugin overrides

        /// <summary>
        /// The subscription is attempted here only once. If Proxy is null at this moment, no
        /// invalidations are ever received.
        /// </summary>
        public override void Initialize(IWorkspace workspace)
        {
            base.Initialize(workspace);

            SubscribeProxy();

            // Each button is bound to one workspace command for the area; InvalidateCommands later
            // asks all four to re-query.
            m_btnDisarm.Initialize(workspace, WorkspaceCommands.IntrusionAreaDisarm);
            m_btnSilenceAlarm.Initialize(workspace, WorkspaceCommands.IntrusionAreaSilenceAlarm);
            m_btnAcknowledgeAlarm.Initialize(workspace, WorkspaceCommands.IntrusionAreaAckAlarm);
            m_btnTriggerIntrusionAlarm.Initialize(workspace, WorkspaceCommands.IntrusionAreaTriggerAlarm);
        }

        public override void Update(ITilePluginContext context)
        {
            base.Update(context);
            // A context update may change which commands apply, so the buttons are re-queried.
            InvalidateCommands();
        }

        #endregion Plugin overrides

        #region Methods

        private void InvalidateCommands()
        {
            m_btnDisarm.Invalidate();
            m_btnSilenceAlarm.Invalidate();
            m_btnAcknowledgeAlarm.Invalidate();
            m_btnTriggerIntrusionAlarm.Invalidate();
        }

        /// <summary>
        /// The popup and its control are built once, so ArmExecuted is attached exactly once. Each
        /// opening re-initializes the control with the current workspace and area, which may be
        /// null. The as cast relies on this method being the only place that sets BubbleContent.
        /// </summary>
        private void OpenArmingPopup()
        {
            if (m_armPopup == null)
            {
                m_armPopup = new BubblePopup();

                var control = new ArmIntrusionAreaWithWorkspaceCommandControl();
                control.ArmExecuted += OnArmExecuted;

                m_armPopup.BubbleContent = control;
                m_armPopup.DesiredPosition = BubblePosition.BottomCenter;
                m_armPopup.PlacementTarget = m_btnArmPopup;
                m_armPopup.StaysOpen = false;
            }
            ArmIntrusionAreaWithWorkspaceCommandControl armControl = m_armPopup.BubbleContent as ArmIntrusionAreaWithWorkspaceCommandControl;
            armControl.Initialize(Workspace, m_boIntrusionArea);
            m_armPopup.IsOpen = true;
        }

        private void OpenBypassInputsPopup()
        {
            // A new Grid and list control are built on every opening. They are bound to the live
            // BypassedInputs collection, so later changes show while the popup is open.
            var panel = new Grid();
            panel.Children.Add(new IntrusionAreaInputsListControl(Workspace, BypassedInputs));

            if (m_inputsPopup == null)
            {
                m_inputsPopup = new BubblePopup();
            }
            m_inputsPopup.BubbleContent = panel;
            m_inputsPopup.DesiredPosition = BubblePosition.RightTop;
            m_inputsPopup.PlacementTarget = m_btnBypassedInputs;
            m_inputsPopup.StaysOpen = false;
            m_inputsPopup.IsOpen = true;
        }

        /// <summary>
        /// Mirrors OpenBypassInputsPopup but lists TroubledInputs and anchors on the
        /// troubled-inputs button, reusing the same popup instance.
        /// </summary>
        private void OpenTroubleInputsPopup()
        {
            var panel = new Grid();
            panel.Children.Add(new IntrusionAreaInputsListControl(Workspace, TroubledInputs));

            if (m_inputsPopup == null)
            {
                m_inputsPopup = new BubblePopup();
            }
            m_inputsPopup.BubbleContent = panel;
            m_inputsPopup.DesiredPosition = BubblePosition.RightTop;
            m_inputsPopup.PlacementTarget = m_btnTroubledInputs;
            m_inputsPopup.StaysOpen = false;
            m_inputsPopup.IsOpen = true;
        }

        private void RefreshAllInputs()
        {
            // Both lists are cleared first, so each RefreshInput call below can only add entries.
            // Entries for inputs no longer in the area cannot survive a full refresh.
            TroubledInputs.Clear();
            BypassedInputs.Clear();

            // With no resolved area, both lists stay empty.
            if (m_boIntrusionArea == null)
            {
                return;
            }

            foreach (Guid inputGuid in m_boIntrusionArea.Inputs)
            {
                RefreshInput(inputGuid);
            }
        }

        /// <summary>
        /// Area states and the arming requirement are always recomputed. Rebuilding the input lists
        /// is optional, because rule-only changes leave input membership untouched.
        /// </summary>
        private void RefreshData(bool refreshInputs)
        {
            UpdateAreaStates();
            UpdateArmingButton();

            if (refreshInputs)
            {
                RefreshAllInputs();
            }
        }

        private void RefreshInput(Guid inputGuid)
        {
            // An input the entity manager cannot return is skipped, so an existing entry for it in
            // either list is left as it is.
            TBOIntrusionUnitInput input = Proxy.EntityManager.GetEntity<TBOIntrusionUnitInput>(inputGuid);
            if (input == null)
            {
                return;
            }

            // Add or remove from Trouble list if necessary
            if (input.InputState.IsTrouble() && !TroubledInputs.Contains(inputGuid))
            {
                TroubledInputs.Add(inputGuid);
            }
            else if (!input.InputState.IsTrouble() && TroubledInputs.Contains(inputGuid))
            {
                TroubledInputs.Remove(inputGuid);
            }

            // Add or remove from Bypass list if necessary
            if (input.BypassedState == BypassedState.Bypassed && !BypassedInputs.Contains(inputGuid))
            {
                BypassedInputs.Add(inputGuid);
            }
            else if (input.BypassedState != BypassedState.Bypassed && BypassedInputs.Contains(inputGuid))
            {
                BypassedInputs.Remove(inputGuid);
            }
        }

        /// <summary>
        /// A null Proxy means nothing is attached, so the matching unsubscribe is also a no-op.
        /// </summary>
        private void SubscribeProxy()
        {
            if (Proxy != null)
            {
                Proxy.EntityManager.EntityInvalidated += OnProxyEntityInvalidated;
            }
        }

        private void UnsubscribeProxy()
        {
            if (Proxy != null)
            {
                Proxy.EntityManager.EntityInvalidated -= OnProxyEntityInvalidated;
            }
        }

        /// <summary>
        /// Both states fall back to Disarmed when no area is resolved, so the display never keeps a
        /// previous area's state.
        /// </summary>
        private void UpdateAreaStates()
        {
            IntrusionAlarmState alarmState = IntrusionAlarmState.Disarmed;
            ArmingState armingState = ArmingState.Disarmed;

            if (m_boIntrusionArea != null)
            {
                alarmState = m_boIntrusionArea.AlarmState;
                armingState = m_boIntrusionArea.ArmingState;
            }

            AlarmState = alarmState;
            ArmingState = armingState;

            // Called after the new states are written, so the command buttons re-query with the
            // updated area state.
            InvalidateCommands();
        }

        private void UpdateArmingButton()
        {
            // With no resolved area, no popup is offered. Otherwise a non-null ArmingData is
            // required; ArmingData defaults to null and is never set in this class, so it has to
            // be supplied through binding before any refresh runs.
            if (m_boIntrusionArea == null)
            {
                IsArmingPopupRequired = false;
                return;
            }

            // The area's ordered armings are copied to a list and filtered for this workspace and
            // area.
            var validArmings = IntrusionValidation.FilterInvalidArmings(Workspace, m_boIntrusionArea.EntityGuid, ArmingData.OrderedArmings.ToList());

            // Example: three ordered armings of which none pass the filter give false; one passing
            // arming gives true.
            IsArmingPopupRequired = (validArmings.Count != 0);
        }

        #endregion Methods
    }

    #region Converters

    /// <summary>
    /// Reads the ColorAttribute declared on the ArmingState enum field. Exactly one attribute
    /// yields a solid brush from its A, R, G and B bytes.
    /// </summary>
    internal sealed class ArmingStateToForegroundConverter : OneWayValueConverter
    {
        #region Methods

        public override object Convert(object value, Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
        {
            if (value is ArmingState)
            {
                ColorAttribute[] attributes = ((ArmingState)value).GetFieldAttributes<ColorAttribute>();
                if (attributes.Length == 1)
                {
                    return new SolidColorBrush(Color.FromArgb(attributes[0].A, attributes[0].R, attributes[0].G, attributes[0].B));
                }
            }

            // Yellow is returned for a value that is not an ArmingState, for a field with no
            // ColorAttribute, and for a field with more than one.
            return Brushes.Yellow;
        }
        #endregion Methods
    }

    /// <summary>
    /// Example: with GreaterThan set to 1, a value of 2 gives Visible and 1 gives Hidden. Non-int
    /// values give Hidden, which keeps the element's layout space unlike Collapsed.
    /// </summary>
    internal sealed class IntGreaterThanToVisibilityConverter : OneWayValueConverter
    {
        public int GreaterThan { get; set; }
        public override object Convert(object value, Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
        {
            if (value is int)
            {
                return (int)value > this.GreaterThan ? Visibility.Visible : Visibility.Hidden;
            }
            return Visibility.Hidden;
        }
    }

    /// <summary>
    /// Converter that converts a <see cref="IntrusionAlarmState"/> to a color (color of the image).
    /// </summary>
    internal sealed class IntrusionAlarmStateToForegroundConverter : OneWayValueConverter
    {
        #region Methods

        /// <summary>
        /// Same rule as the arming converter, applied to IntrusionAlarmState fields: one
        /// ColorAttribute yields its ARGB brush, and anything else falls through to yellow.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
        {
            if (value is IntrusionAlarmState)
            {
                ColorAttribute[] attributes = ((IntrusionAlarmState)value).GetFieldAttributes<ColorAttribute>();
                if (attributes.Length == 1)
                {
                    return new SolidColorBrush(Color.FromArgb(attributes[0].A, attributes[0].R, attributes[0].G, attributes[0].B));
                }
            }

            return Brushes.Yellow;
        }

        #endregion Methods
    }

    /// <summary>
    /// Visible only on exact equality. For example, with Value set to 0, a count of 0 shows the
    /// element and any other count hides it. Non-int input is Hidden.
    /// </summary>
    internal sealed class IntToVisibilityConverter : OneWayValueConverter
    {
        public int Value { get; set; }
        public override object Convert(object value, Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
        {
            if (value is int)
            {
                return (int)value == this.Value ? Visibility.Visible : Visibility.Hidden;
            }
            return Visibility.Hidden;
        }
    }

    /// <summary>
    /// Inverts a boolean: only an actual false gives Visible, while true, null and non-bool values
    /// give Hidden rather than Collapsed.
    /// </summary>
    internal sealed class NotBooleanToVisibilityConverter : OneWayValueConverter
    {
        #region Methods
        public override object Convert(object value, Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
        {
            if (value is bool && !(bool)value)
            {
                return Visibility.Visible;
            }

            return Visibility.Hidden;
        }
        #endregion Methods
    }

    #endregion Converters
}
