using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Lantedor.IntrusionDetection.Common;
using Lantedor.Windows.Controls;

namespace Lantedor.IntrusionDetection.Module.Controls
{
    /// <summary>
    /// Interaction logic for ArmIntrusionAreaControl.
    /// </summary>
    public partial class ArmIntrusionAreaControl : UserControl
    {
        #region Properties

        /// <summary>
        /// Identifies the <see cref="ArmingData" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ArmingDataProperty = DependencyProperty.Register(
            nameof(ArmingData),
            typeof(ArmingData),
            typeof(ArmIntrusionAreaControl),
            new PropertyMetadata(default(ArmingData)));

        /// <summary>
        /// Identifies the <see cref="ArmScope" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ArmScopeProperty = DependencyProperty.Register(
            nameof(ArmScope),
            typeof(ArmingData.ArmScope),
            typeof(ArmIntrusionAreaControl),
            new PropertyMetadata(ArmingData.ArmScope.Sensor, OnArmingDataScopeChanged));

        /// <summary>
        /// Identifies the <see cref="ArmTiming" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ArmTimingProperty = DependencyProperty.Register(
            nameof(ArmTiming),
            typeof(ArmingData.ArmTiming),
            typeof(ArmIntrusionAreaControl),
            new PropertyMetadata(ArmingData.ArmTiming.Immediate, OnArmingDataTimingChanged));

        /// <summary>
        /// Identifies the <see cref="ArmType" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty ArmTypeProperty = DependencyProperty.Register(
            nameof(ArmType),
            typeof(ArmingData.ArmType),
            typeof(ArmIntrusionAreaControl),
            new PropertyMetadata(ArmingData.ArmType.Normal, OnArmingDataChanged));

        /// <summary>
        /// Identifies the <see cref="CustomDelay" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty CustomDelayProperty = DependencyProperty.Register(
            nameof(CustomDelay),
            typeof(TimeSpan),
            typeof(ArmIntrusionAreaControl),
            new PropertyMetadata(TimeSpan.FromSeconds(30), OnArmingDataChanged));

        /// <summary>
        /// Identifies the <see cref="IsArmScopeConfigurable" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsArmScopeConfigurableProperty = DependencyProperty.Register(
            nameof(IsArmScopeConfigurable),
            typeof(bool),
            typeof(ArmIntrusionAreaControl),
            new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="IsArmTimingConfigurable" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsArmTimingConfigurableProperty = DependencyProperty.Register(
            nameof(IsArmTimingConfigurable),
            typeof(bool),
            typeof(ArmIntrusionAreaControl),
            new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="IsArmTypeConfigurable" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsArmTypeConfigurableProperty = DependencyProperty.Register(
                nameof(IsArmTypeConfigurable),
                typeof(bool),
                typeof(ArmIntrusionAreaControl),
                new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="IsCustomDelayConfigurable" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsCustomDelayConfigurableProperty = DependencyProperty.Register(
                nameof(IsCustomDelayConfigurable),
                typeof(bool),
                typeof(ArmIntrusionAreaControl),
                new PropertyMetadata(false));

        /// <summary>
        /// Identifies the <see cref="IsNormalArmHidden" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsNormalArmHiddenProperty = DependencyProperty.Register(
            nameof(IsNormalArmHidden),
            typeof(bool),
            typeof(ArmIntrusionAreaControl),
            new PropertyMetadata(false));

        /// <summary>
        /// Gets the last set arming data available.
        /// </summary>
        public ArmingData ArmingData
        {
            get { return (ArmingData)GetValue(ArmingDataProperty); }
            set { SetValue(ArmingDataProperty, value); }
        }

        /// <summary>
        /// Gets/sets the scope of arming.
        /// </summary>
        public ArmingData.ArmScope ArmScope
        {
            get { return (ArmingData.ArmScope)GetValue(ArmScopeProperty); }
            set { SetValue(ArmScopeProperty, value); }
        }

        /// <summary>
        /// Gets/sets the details about the timing in which to arm the areas specified.
        /// </summary>
        public ArmingData.ArmTiming ArmTiming
        {
            get { return (ArmingData.ArmTiming)GetValue(ArmTimingProperty); }
            set { SetValue(ArmTimingProperty, value); }
        }

        /// <summary>
        /// Gets/sets the details about the type of arming to do.
        /// </summary>
        public ArmingData.ArmType ArmType
        {
            get { return (ArmingData.ArmType)GetValue(ArmTypeProperty); }
            set { SetValue(ArmTypeProperty, value); }
        }

        /// <summary>
        /// Gets/sets the custom delay.
        /// </summary>
        public TimeSpan CustomDelay
        {
            get { return (TimeSpan)GetValue(CustomDelayProperty); }
            set { SetValue(CustomDelayProperty, value); }
        }

        /// <summary>
        /// Gets/sets whether or not the arm scope can be modified by the operator in the current state of the control.
        /// </summary>
        public bool IsArmScopeConfigurable
        {
            get { return (bool)GetValue(IsArmScopeConfigurableProperty); }
            set { SetValue(IsArmScopeConfigurableProperty, value); }
        }

        /// <summary>
        /// Gets/sets whether or not the arm timing can be modified by the operator in the current state of the control.
        /// </summary>
        public bool IsArmTimingConfigurable
        {
            get { return (bool)GetValue(IsArmTimingConfigurableProperty); }
            set { SetValue(IsArmTimingConfigurableProperty, value); }
        }

        /// <summary>
        /// Gets/sets whether or not the arm type can be configured.
        /// </summary>
        /// <remarks>Depends if force and bypass can be chosen for the selected arming options.</remarks>
        public bool IsArmTypeConfigurable
        {
            get { return (bool)GetValue(IsArmTypeConfigurableProperty); }
            set { SetValue(IsArmTypeConfigurableProperty, value); }
        }

        /// <summary>
        /// Gets/sets whether or not the custom delay can be configured.
        /// </summary>
        public bool IsCustomDelayConfigurable
        {
            get { return (bool)GetValue(IsCustomDelayConfigurableProperty); }
            set { SetValue(IsCustomDelayConfigurableProperty, value); }
        }

        /// <summary>
        /// Gets/sets whether or not normal arming is available.
        /// </summary>
        /// <remarks>Is false if at least one of the valid arming options is non normal.</remarks>
        public bool IsNormalArmHidden
        {
            get { return (bool)GetValue(IsNormalArmHiddenProperty); }
            set { SetValue(IsNormalArmHiddenProperty, value); }
        }

        /// <summary>
        /// All the current valid arming options.
        /// </summary>
        public IReadOnlyList<ArmingData> ValidArmingDatas => m_validArmingDatas;

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor for <see cref="ArmIntrusionAreaControl" />.
        /// </summary>
        public ArmIntrusionAreaControl()
        {
            InitializeComponent();
            ConfigureTimeSpanPicker(m_customDelayPicker);
        }

        #endregion

        #region Methods

        private static void OnArmingDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ArmIntrusionAreaControl control)
            {
                control.UpdateArmingData();
            }
        }

        private static void OnArmingDataScopeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ArmIntrusionAreaControl control)
            {
                control.UpdateArmingDataScope();
            }
        }

        private static void OnArmingDataTimingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ArmIntrusionAreaControl control)
            {
                control.UpdateArmingDataTiming();
            }
        }

        private void OnCustomDelayClick(object sender, RoutedEventArgs e)
        {
            // Toggles only between the two on-exit timings; the buttons are hidden while the
            // timing is Immediate, so a click does nothing then.
            if (ArmTiming == ArmingData.ArmTiming.OnExitWithDelay)
            {
                ArmTiming = ArmingData.ArmTiming.OnExit;
            }
            else if (ArmTiming == ArmingData.ArmTiming.OnExit)
            {
                ArmTiming = ArmingData.ArmTiming.OnExitWithDelay;
            }
        }

        /// <summary>
        /// Provides a way to set an arming data at creation time.
        /// </summary>
        /// <remarks>
        /// The value of data is chosen if valid, and if not the first valid arming option is taken.
        /// </remarks>
        public void SetArmingDataOrDefault(ArmingData data)
        {
            // The match ignores CustomDelay, so a valid previous choice keeps its own delay rather
            // than the delay from the list entry.
            var toSetOption = IsValidArmingData(data) ? data : m_validArmingDatas.FirstOrDefault();
            // Reached only when the list is empty; the properties keep their old values and
            // ArmingData stays null after a reset.
            if (toSetOption == null)
            {
                return;
            }

            // Each assignment raises its own change callback, so the scope, timing and type are
            // adjusted one at a time in that order.
            ArmScope = toSetOption.Scope;
            ArmTiming = toSetOption.Timing;
            ArmType = toSetOption.Type;
            CustomDelay = toSetOption.CustomDelay;

            // Called again explicitly because SetValue raises no callback when the value does not
            // change, and the enabled states still need refreshing for the new list.
            UpdateArmingDataScope();
            UpdateArmingDataTiming();

            UpdateArmingData();
        }

        /// <summary>
        /// Sets the valid arming options.
        /// </summary>
        public void SetValidArmingDatas(IList<ArmingData> validArmingDatas, bool isNormalArmHidden)
        {
            if (validArmingDatas == null)
            {
                validArmingDatas = new List<ArmingData>();
            }

            // An all-normal list also sets the flag, so the radio panel is hidden when only normal
            // arming exists; an empty list gives true through All.
            IsNormalArmHidden = isNormalArmHidden || validArmingDatas.All(a => a.Type == ArmingData.ArmType.Normal);
            // With normal hidden, normal options win: bypass and force are dropped whenever at
            // least one normal option exists.
            if (IsNormalArmHidden && validArmingDatas.Any(x => x.Type == ArmingData.ArmType.Normal))
            {
                m_validArmingDatas = validArmingDatas.Where(x => x.Type == ArmingData.ArmType.Normal).ToList();
            }
            else
            {
                m_validArmingDatas = validArmingDatas.ToList();
            }

            // Read before ResetConfigurableFields clears ArmingData, so the previous choice can be
            // restored if it is still valid.
            var previousArmingData = ArmingData;
            ResetConfigurableFields();
            IsArmScopeConfigurable = m_validArmingDatas.Select(x => x.Scope).Distinct().Count() > 1;

            // Callbacks fired while the properties are assigned update the visible state against
            // the new list before this call restores or defaults the selection.
            SetArmingDataOrDefault(previousArmingData);
        }

        /// <summary>
        /// Updates the arming data depending on the current ArmScope, ArmTiming and ArmType.
        /// </summary>
        public void UpdateArmingData()
        {
            // A new instance on every change, so bindings to ArmingData always see the property
            // change.
            ArmingData = new ArmingData(ArmScope, ArmTiming, CustomDelay, ArmType);
        }

        private static void ConfigureTimeSpanPicker(TimeSpanPicker timeSpanPicker)
        {
            // The picker shows minutes and seconds only, so the delay stays between 1 second and
            // 59:59.
            timeSpanPicker.MaxValue = new TimeSpan(0, 59, 59);
            timeSpanPicker.MinValue = TimeSpan.FromSeconds(1);
            timeSpanPicker.ShowDays = false;
            timeSpanPicker.ShowHours = false;
        }

        private bool IsValidArmingData(ArmingData data)
        {
            // An empty list makes every value invalid, so SetArmingDataOrDefault falls back to
            // FirstOrDefault, which returns null.
            if (m_validArmingDatas == null || m_validArmingDatas.Count == 0)
            {
                return false;
            }

            if (data == null)
            {
                return false;
            }

            return m_validArmingDatas.Any(x => x.Scope == data.Scope && x.Timing == data.Timing && x.Type == data.Type);
        }

        private void ResetConfigurableFields()
        {
            ArmingData = null;
            IsArmScopeConfigurable = false;
            IsArmTimingConfigurable = false;
            IsArmTypeConfigurable = false;

            m_lblForce.Visibility = Visibility.Collapsed;
            m_armTypeSwitch.Visibility = Visibility.Collapsed;
            m_lblBypass.Visibility = Visibility.Collapsed;
            m_ForceConfigurationsSpacer.Height = new GridLength(0);
            m_radioNormal.IsEnabled = false;
            m_radioBypass.IsEnabled = false;
            m_radioForced.IsEnabled = false;
        }

        private void SetValidArmTiming()
        {
            // Timing is only switchable when the current scope offers both an immediate option and
            // some on-exit option, with or without delay.
            IsArmTimingConfigurable = m_validArmingDatas.Where(x => x.Scope == ArmScope).Any(x => x.Timing == ArmingData.ArmTiming.Immediate) &&
                                      m_validArmingDatas.Where(x => x.Scope == ArmScope).Any(x => x.Timing == ArmingData.ArmTiming.OnExit || x.Timing == ArmingData.ArmTiming.OnExitWithDelay);

            // The type is not considered here; SetValidArmType corrects it afterwards for the
            // chosen scope and timing.
            if (m_validArmingDatas.Any(x => x.Scope == ArmScope && x.Timing == ArmTiming))
            {
                return;
            }

            // Moving to the other timing family: for example an invalid OnExit becomes Immediate,
            // and an invalid Immediate becomes OnExit when that is offered, otherwise
            // OnExitWithDelay.
            switch (ArmTiming)
            {
                case ArmingData.ArmTiming.OnExit:
                case ArmingData.ArmTiming.OnExitWithDelay:
                    // This assignment re-enters through OnArmingDataTimingChanged, which then
                    // corrects the type.
                    ArmTiming = ArmingData.ArmTiming.Immediate;
                    break;
                case ArmingData.ArmTiming.Immediate:
                    ArmTiming = m_validArmingDatas.Any(x => x.Scope == ArmScope && x.Timing == ArmingData.ArmTiming.OnExit) ?
                                    ArmingData.ArmTiming.OnExit : ArmingData.ArmTiming.OnExitWithDelay;
                    break;
                default:
                    return;
            }
        }

        private void SetValidArmType()
        {
            // Runs first so the enabled and visible type controls match the current scope and
            // timing even when the type is already valid.
            UpdateForceBypassEnabled();

            if (m_validArmingDatas.Any(x => x.Scope == ArmScope && x.Timing == ArmTiming && x.Type == ArmType))
            {
                return;
            }

            // Fallback order is Normal, then Bypass, then Force; if none exists for this scope and
            // timing, the type stays as it is.
            if (m_validArmingDatas.Any(x => x.Scope == ArmScope && x.Timing == ArmTiming && x.Type == ArmingData.ArmType.Normal))
            {
                ArmType = ArmingData.ArmType.Normal;
            }
            else if (m_validArmingDatas.Any(x => x.Scope == ArmScope && x.Timing == ArmTiming && x.Type == ArmingData.ArmType.Bypass))
            {
                ArmType = ArmingData.ArmType.Bypass;
            }
            else if (m_validArmingDatas.Any(x => x.Scope == ArmScope && x.Timing == ArmTiming && x.Type == ArmingData.ArmType.Force))
            {
                ArmType = ArmingData.ArmType.Force;
            }
        }

        private void UpdateArmingDataScope()
        {
            // This checks every option in the list, not only those in the current scope.
            IsCustomDelayConfigurable = m_validArmingDatas.Any(x => x.Timing == ArmingData.ArmTiming.OnExitWithDelay);

            SetValidArmTiming();
            SetValidArmType();
            UpdateArmingData();
        }

        private void UpdateArmingDataTiming()
        {
            SetValidArmType();
            UpdateArmingData();
        }

        /// <summary>
        /// The radio buttons are left untouched when normal is hidden, and the switch controls when
        /// it is not. ResetConfigurableFields sets the defaults for both.
        /// </summary>
        private void UpdateForceBypassEnabled()
        {
            m_lblForce.Visibility = Visibility.Collapsed;
            m_armTypeSwitch.Visibility = Visibility.Collapsed;
            m_lblBypass.Visibility = Visibility.Collapsed;
            m_ForceConfigurationsSpacer.Height = new GridLength(0);

            var hasNormal = false;
            var hasBypass = false;
            var hasForce = false;
            foreach (var type in m_validArmingDatas.Where(x => x.Scope == ArmScope && x.Timing == ArmTiming).Select(x => x.Type).Distinct())
            {
                if (type == ArmingData.ArmType.Bypass)
                {
                    hasBypass = true;
                }

                if (type == ArmingData.ArmType.Force)
                {
                    hasForce = true;
                }

                if (type == ArmingData.ArmType.Normal)
                {
                    hasNormal = true;
                }
            }

            if (IsNormalArmHidden)
            {
                // The force/bypass switch can only be toggled when both are offered; with just
                // one, it is shown but stays disabled on that value.
                IsArmTypeConfigurable = hasBypass && hasForce;

                // Special case for when there is either bypass or force, but no normal
                if (hasBypass || hasForce)
                {
                    m_lblForce.Visibility = Visibility.Visible;
                    m_armTypeSwitch.Visibility = Visibility.Visible;
                    m_lblBypass.Visibility = Visibility.Visible;
                    // Opens the spacer row below the switch only while the switch is shown.
                    m_ForceConfigurationsSpacer.Height = new GridLength(15);
                }
            }
            else
            {
                m_radioNormal.IsEnabled = hasNormal;
                m_radioBypass.IsEnabled = hasBypass;
                m_radioForced.IsEnabled = hasForce;
            }
        }
        #endregion

        #region Fields

        /// <summary>
        /// Never null: SetValidArmingDatas always replaces it with a new list.
        /// </summary>
        private List<ArmingData> m_validArmingDatas = new List<ArmingData>();
        #endregion
    }
}
