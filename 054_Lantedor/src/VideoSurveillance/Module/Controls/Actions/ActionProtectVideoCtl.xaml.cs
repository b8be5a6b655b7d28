using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Actions;
using Lantedor.Synergis.Routables.Actions;
using Lantedor.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Action = Lantedor.Synergis.Routables.Actions.Action;

namespace Lantedor.VideoSurveillance.Module.Controls.Actions
{
	[ActionControl(ActionType.StartFileProtection, ActionUsage.All)]
	[ActionControl(ActionType.StopFileProtection, ActionUsage.All)]

	/// <summary>
	/// Interaction logic for ActionProtectVideoCtl.xaml
	/// </summary>
	public partial class ActionProtectVideoCtl
	{
		#region Public

		/// <summary>
		/// Gets or sets the Duration of the protection.
		/// </summary>
		public TimeSpan Duration
		{
			// TimeSpan.MaxValue stands for "infinite". In Infinite mode InternalDuration is not
			// cleared, so switching back to Specific brings back the last picked value.
			get { return DurationMode == DurationTimeMode.Infinite ? TimeSpan.MaxValue : InternalDuration; }
			set
			{
				// Only the exact MaxValue sentinel selects Infinite. Any other value, including
				// zero, becomes a specific duration.
				if (value == TimeSpan.MaxValue)
				{
					// InternalDuration is left unchanged here, so the picker keeps its previous
					// value while hidden behind the Infinite mode.
					DurationMode = DurationTimeMode.Infinite;
				}
				else
				{
					DurationMode = DurationTimeMode.Specific;
					InternalDuration = value;
				}
			}
		}

		/// <summary>
		/// The dependency property for <see cref="DurationLabelText"/>.
		/// </summary>
		public static readonly DependencyProperty DurationLabelTextProperty =
			DependencyProperty.Register(nameof(DurationLabelText), typeof(string), typeof(ActionProtectVideoCtl),
				new PropertyMetadata(TLanguage.GetString((int)Tokens.IDS_MAXIMUM_PROTECTION_DURATION)));

		/// <summary>
		/// Gets or sets the text of the duration label.
		/// </summary>
		public string DurationLabelText
		{
			get { return (string)GetValue(DurationLabelTextProperty); }
			set { SetValue(DurationLabelTextProperty, value); }
		}

		/// <summary>
		/// (Overriden from ActionConfigCtlBase) Gets whether the action is in a valid state.
		/// </summary>
		public override bool IsStateValid => SelectedEntity != Guid.Empty || SupportsWildcard;

		/// <summary>
		/// Gets or sets the second duration of the protection.
		/// </summary>
		public TimeSpan SecondDuration
		{
			// Same sentinel rule as Duration: MaxValue means infinite, and SecondInternalDuration
			// keeps its value while in Infinite mode.
			get { return SecondDurationMode == DurationTimeMode.Infinite ? TimeSpan.MaxValue : SecondInternalDuration; }
			set
			{
				if (value == TimeSpan.MaxValue)
				{
					SecondDurationMode = DurationTimeMode.Infinite;
				}
				else
				{
					SecondDurationMode = DurationTimeMode.Specific;
					SecondInternalDuration = value;
				}
			}
		}

		/// <summary>
		/// The dependency property for <see cref="SecondDurationLabelText"/>.
		/// </summary>
		public static readonly DependencyProperty SecondDurationLabelTextProperty =
			DependencyProperty.Register(nameof(SecondDurationLabelText), typeof(string), typeof(ActionProtectVideoCtl),
				new PropertyMetadata(TLanguage.GetString((int)Tokens.IDS_MAXIMUM_PROTECTION_DURATION)));

		/// <summary>
		/// Gets or sets the text of the second duration label.
		/// </summary>
		public string SecondDurationLabelText
		{
			get => (string)GetValue(SecondDurationLabelTextProperty);
			set => SetValue(SecondDurationLabelTextProperty, value);
		}

		/// <summary>
		/// The dependency property of <see cref="SelectedEntity"/>.
		/// </summary>
		public static readonly DependencyPropertyKey SelectedEntityProperty = DependencyProperty.RegisterReadOnly(nameof(SelectedEntity),
		typeof(Guid), typeof(ActionProtectVideoCtl), new PropertyMetadata(Guid.Empty, OnPropertySelectedEntityChanged));

		/// <summary>
		/// Gets the selected entity GUID.
		/// </summary>
		public Guid SelectedEntity
		{
			get => (Guid)GetValue(SelectedEntityProperty.DependencyProperty);
			private set => SetValue(SelectedEntityProperty, value);
		}

		/// <summary>
		/// The dependency property for <see cref="ShowSecondDuration"/>.
		/// </summary>
		public static readonly DependencyProperty ShowSecondDurationProperty =
			DependencyProperty.Register(nameof(ShowSecondDuration), typeof(bool), typeof(ActionProtectVideoCtl),
				new PropertyMetadata(false));

		/// <summary>
		/// Gets or sets a value indicating whether the second duration should be shown or not.
		/// </summary>
		public bool ShowSecondDuration
		{
			get => (bool)GetValue(ShowSecondDurationProperty);
			set => SetValue(ShowSecondDurationProperty, value);
		}

		#endregion

		#region Internal or Private

		/// <summary>
		/// The dependency property of <see cref="DurationMode"/>.
		/// </summary>
		private static readonly DependencyProperty DurationModeProperty = DependencyProperty.Register(nameof(DurationMode),
		typeof(DurationTimeMode), typeof(ActionProtectVideoCtl), new PropertyMetadata(DurationTimeMode.Infinite, OnPropertyDurationChanged));

		/// <summary>
		/// Gets the duration time mode.
		/// </summary>
		private DurationTimeMode DurationMode
		{
			get => (DurationTimeMode)GetValue(DurationModeProperty);
			set => SetValue(DurationModeProperty, value);
		}

		/// <summary>
		/// The dependency property of <see cref="InternalDuration"/>.
		/// </summary>
		private static readonly DependencyProperty InternalDurationProperty = DependencyProperty.Register(nameof(InternalDuration),
		typeof(TimeSpan), typeof(ActionProtectVideoCtl), new PropertyMetadata(default(TimeSpan), OnPropertyDurationChanged));

		/// <summary>
		/// Gets the duration.
		/// </summary>
		private TimeSpan InternalDuration
		{
			get => (TimeSpan)GetValue(InternalDurationProperty);
			set => SetValue(InternalDurationProperty, value);
		}

		/// <summary>
		/// The dependency property for <see cref="SecondDurationMode"/>.
		/// </summary>
		private static readonly DependencyProperty SecondDurationModeProperty =
			DependencyProperty.Register(nameof(SecondDurationMode), typeof(DurationTimeMode), typeof(ActionProtectVideoCtl),
				new PropertyMetadata(DurationTimeMode.Infinite, OnPropertySecondDurationChanged));

		/// <summary>
		/// Gets the duration time mode.
		/// </summary>
		private DurationTimeMode SecondDurationMode
		{
			get => (DurationTimeMode)GetValue(SecondDurationModeProperty);
			set => SetValue(SecondDurationModeProperty, value);
		}

		/// <summary>
		/// The dependency property for <see cref="SecondInternalDuration"/>.
		/// </summary>
		private static readonly DependencyProperty SecondInternalDurationProperty =
			DependencyProperty.Register(nameof(SecondInternalDuration), typeof(TimeSpan), typeof(ActionProtectVideoCtl),
				new PropertyMetadata(default(TimeSpan), OnPropertySecondDurationChanged));

		/// <summary>
		/// Gets the duration.
		/// </summary>
		private TimeSpan SecondInternalDuration
		{
			get => (TimeSpan)GetValue(SecondInternalDurationProperty);
			set => SetValue(SecondInternalDurationProperty, value);
		}

		/// <summary>
		/// One list serves both combos through separate views. Its contents depend on the action
		/// type.
		/// </summary>
		private readonly ObservableCollection<DurationModeElement> m_durationMode = new ObservableCollection<DurationModeElement>();

		#endregion

		#region Constructor

		/// <summary>
		/// Default constructor.
		/// </summary>
		public ActionProtectVideoCtl()
		{
			InitializeComponent();
		}

		#endregion

		#region IDisposable Members

		/// <summary>
		/// (Overriden from ActionConfigCtlBase) Dispose the object.
		/// </summary>
		public override void Dispose()
		{
			// The handler is detached before the browser is disposed, so no selection event
			// reaches this control during disposal.
			UnsubscribeEntityBrowser();

			if (m_entityBrowser != null)
			{
				m_entityBrowser.Dispose();
				// Clearing the field makes the null checks in the handlers skip the browser after
				// disposal.
				m_entityBrowser = null;
			}

			base.Dispose();
		}

		#endregion

		#region Dependency Properties Changed Callbacks

		/// <summary>
		/// Called when a local dependency property value is changed.
		/// </summary>
		/// <param name="d">The sender.</param>
		/// <param name="e">The event args.</param>
		private static void OnPropertyDurationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// The callback is static and shared by both first duration properties. It forwards to
			// the instance, where Duration is recomputed from the mode and the value.
			if (d is ActionProtectVideoCtl ctl)
			{
				ctl.OnDurationChanged();
			}
		}

		/// <summary>
		/// Called when a local dependency property value is changed.
		/// </summary>
		/// <param name="d">The sender.</param>
		/// <param name="e">The event args.</param>
		private static void OnPropertySecondDurationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// Shared by the mode and the value of the second duration. Either change recomputes
			// SecondDuration.
			if (d is ActionProtectVideoCtl ctl)
			{
				ctl.OnSecondDurationChanged();
			}
		}

		/// <summary>
		/// Called when a local dependency property value is changed.
		/// </summary>
		/// <param name="d">The sender.</param>
		/// <param name="e">The event args.</param>
		private static void OnPropertySelectedEntityChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if (d is ActionProtectVideoCtl ctl)
			{
				ctl.OnSelectedEntityChanged();
			}
		}

		#endregion

		#region Event handlers

		/// <summary>
		/// Called when a local dependency property value is changed.
		/// </summary>
		private void OnDurationChanged()
		{
			// Each action type stores the first duration in a different property. Other action
			// types still get OnModified but nothing is written.
			if (Action is StartFileProtectionAction action)
			{
				action.ProtectionLength = Duration;
			}
			else
			{
				if (Action is StopFileProtectionAction stopProtectionAction)
				{
					stopProtectionAction.StopApplyingProtectionLength = Duration;
				}
			}

			OnModified();
		}

		/// <summary>
		/// Called when the entity browser selection is changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The event args.</param>
		private void OnEntityBrowserSelectionChanged(object sender, EventArgs e)
		{
			if (m_entityBrowser != null)
			{
				// The comparison breaks the loop with OnSelectedEntityChanged, which pushes the
				// value back into the browser only when it differs.
				if (SelectedEntity != m_entityBrowser.SelectedEntity)
				{
					SelectedEntity = m_entityBrowser.SelectedEntity;
				}
			}
		}

		/// <summary>
		/// Called when a local dependency property value is changed.
		/// </summary>
		private void OnSecondDurationChanged()
		{
			// Only a start action has a second duration. For a stop action the change just marks
			// the control as modified.
			if (Action is StartFileProtectionAction action)
			{
				action.ApplyingProtectionLength = SecondDuration;
			}

			OnModified();
		}

		/// <summary>
		/// Called when a local dependency property value is changed.
		/// </summary>
		private void OnSelectedEntityChanged()
		{
			if (m_entityBrowser != null)
			{
				// Calling SelectEntity only on a real difference keeps the browser from raising
				// SelectionChanged again for a value it already holds.
				if (SelectedEntity != m_entityBrowser.SelectedEntity)
				{
					m_entityBrowser.SelectEntity(SelectedEntity);
				}
			}

			// The selection is written to the action on every change, including Guid.Empty.
			Action.Recipient = SelectedEntity;
			OnModified();
		}

		#endregion

		#region Methods

		/// <summary>
		/// Initialize this control.
		/// </summary>
		/// <param name="workspace">The workspace.</param>
		/// <param name="action">The action.</param>
		/// <param name="actionUsage">The action usage.</param>
		public override void Initialize(IWorkspace workspace, Action action, ActionUsage actionUsage)
		{
			// The base call must come first, because InitializeEntityBrowser reads Workspace and
			// SupportsWildcard, and UpdateAction reads Action.
			base.Initialize(workspace, action, actionUsage);

			InitializeEntityBrowser();

			if (m_timeSpanPicker != null)
			{
				// Negative durations are refused, so zero is the smallest value either picker
				// allows.
				m_timeSpanPicker.MinValue = new TimeSpan(0);
			}

			if (m_timeSpanPickerSecond != null)
			{
				m_timeSpanPickerSecond.MinValue = new TimeSpan(0);
			}

			// Each combo gets its own view over the shared list, so picking a mode in one combo
			// does not move the current item of the other.
			var firstDurationView = new ListCollectionView(m_durationMode);
			m_comboFirstDuration.ItemsSource = firstDurationView;

			var secondDurationView = new ListCollectionView(m_durationMode);
			m_comboSecondDuration.ItemsSource = secondDurationView;

			// This must run after ItemsSource is set, so the selected values set in
			// UpdateVideoProtectionMode find matching items in the combos.
			UpdateAction(action);
		}

		/// <summary>
		/// (Overriden from ActionConfigCtlBase) Update the Action and refresh the control.
		/// </summary>
		/// <param name="action">The action to configure with.</param>
		public override void UpdateAction(Action action)
		{
			base.UpdateAction(action);

			// If the recipient differs from the current selection, the change callback updates the
			// browser, writes Recipient back and marks the control as modified.
			SelectedEntity = Action.Recipient;

			UpdateVideoProtectionMode();
		}

		/// <summary>
		/// Update the <see cref="TimeSpanPicker"/> widget.
		/// </summary>
		/// <param name="picker">The <see cref="TimeSpanPicker"/> to update.</param>
		/// <param name="maxValue">The maximum time span value.</param>
		private static void UpdateTimeSpanPicker(TimeSpanPicker picker, TimeSpan maxValue)
		{
			if (picker != null)
			{
				picker.MaxValue = maxValue;
				// The flags follow the maximum. For 999 days: TotalDays 999 shows days, Hours 0
				// and Minutes 0 hide both. For 0:23:59: days are hidden, hours and minutes are
				// shown. Seconds are never shown.
				picker.ShowDays = (int)maxValue.TotalDays > 0;
				picker.ShowHours = maxValue.Hours > 0;
				picker.ShowMinutes = maxValue.Minutes > 0;
				picker.ShowSeconds = false;
			}
		}

		/// <summary>
		/// Add an element of duration mode.
		/// </summary>
		/// <param name="value">Duration time mode.</param>
		/// <param name="desc">Duration time mode description.</param>
		private void AddElement(DurationTimeMode value, string desc)
		{
			// Entries are added in order, so Infinite is listed before Specific.
			var element = new DurationModeElement();
			element.DurationMode = value;
			element.DurationModeDesc = desc;
			m_durationMode.Add(element);
		}

		/// <summary>
		/// Initialize the entity browser.
		/// </summary>
		private void InitializeEntityBrowser()
		{
			m_entityBrowser.Initialize(Workspace);
			// With wildcard support an empty selection is allowed and shown as all cameras.
			// IsStateValid then accepts Guid.Empty.
			if (SupportsWildcard)
			{
				m_entityBrowser.IsEmptyGuidAllowed = true;
				m_entityBrowser.EmptySelectionMessage = TLanguage.GetString((int)Tokens.IDS_ALL_CAMERAS);
			}
			m_entityBrowser.ViewType = typeof(EntityBrowserLogicalView);
			// Both lists are cleared before the camera entries are added, so only cameras are
			// shown and can be selected.
			m_entityBrowser.EntityTypes.Clear();
			m_entityBrowser.SelectableEntityTypes.Clear();
			m_entityBrowser.EntityTypes.Add(EntityType.Camera, Array.Empty<byte>());
			m_entityBrowser.SelectableEntityTypes.Add(EntityType.Camera);
			m_entityBrowser.AllowSynchronizedEntities = false;
			// Refresh runs after all filters are set so the list is built once with the final
			// settings.
			m_entityBrowser.Refresh();

			// The subscription is made last, so configuring the browser raises no selection
			// handling.
			SubscribeEntityBrowser();
		}

		/// <summary>
		/// Set the maximum number of hours and minutes for the <see cref="TimeSpanPicker"/> widget.
		/// </summary>
		/// <param name="days"> Maximum number of days. </param>
		/// <param name="hours"> Maximum number of hours. </param>
		/// <param name="minutes"> Maximum number of minutes. </param>
		private void SetMaxDuration(int days, int hours, int minutes)
		{
			UpdateTimeSpanPicker(m_timeSpanPicker, new TimeSpan(days, hours, minutes, 0));
		}

		/// <summary>
		/// Set the maximum number of hours and minutes for the <see cref="TimeSpanPicker"/> widget.
		/// </summary>
		/// <param name="days"> Maximum number of days. </param>
		/// <param name="hours"> Maximum number of hours. </param>
		/// <param name="minutes"> Maximum number of minutes. </param>
		private void SetMaxSecondDuration(int days, int hours, int minutes)
		{
			UpdateTimeSpanPicker(m_timeSpanPickerSecond, new TimeSpan(days, hours, minutes, 0));
		}

		/// <summary>
		/// Subscribe to the events of <see cref="ComboEntityBrowser"/>.
		/// </summary>
		private void SubscribeEntityBrowser()
		{
			if (m_entityBrowser != null)
			{
				m_entityBrowser.SelectionChanged += OnEntityBrowserSelectionChanged;
			}
		}

		/// <summary>
		/// Unsubscribe to the events of <see cref="ComboEntityBrowser"/>.
		/// </summary>
		private void UnsubscribeEntityBrowser()
		{
			if (m_entityBrowser != null)
			{
				m_entityBrowser.SelectionChanged -= OnEntityBrowserSelectionChanged;
			}
		}

		/// <summary>
		/// Update video protection mode.
		/// </summary>
		private void UpdateVideoProtectionMode()
		{
			// The list is rebuilt on every UpdateAction. The combo selections are set again below.
			m_durationMode.Clear();

			if (Action is StartFileProtectionAction)
			{
				AddElement(DurationTimeMode.Infinite, TLanguage.GetString((int)Tokens.IDS_ACTION_INDEFINITELY));
				AddElement(DurationTimeMode.Specific, TLanguage.GetString((int)Tokens.IDS_SPECIFIC_PROTECTION_DURATION));

				var action = (StartFileProtectionAction)Action;
				// Setting Duration raises the duration callbacks, which write the value straight
				// back to the action and call OnModified while the control is still loading.
				Duration = action.ProtectionLength;

				// Start protection can last up to 999 whole days. With no hours or minutes in this
				// maximum, the picker shows only days.
				SetMaxDuration(999, 0, 0);
				DurationLabelText = TLanguage.GetString((int)Tokens.IDS_ACTION_PROTECTION_DURATION_LABEL);
				// The Duration setter has already set this mode. A dependency property set to its
				// current value raises no change callback, so this only holds it in line with
				// Duration.
				DurationMode = Duration == TimeSpan.MaxValue ? DurationTimeMode.Infinite : DurationTimeMode.Specific;
				m_comboFirstDuration.SelectedValue = DurationMode;

				SecondDuration = action.ApplyingProtectionLength;

				// The second duration is capped at 23:59. The picker then hides days and shows
				// hours and minutes.
				SetMaxSecondDuration(0, 23, 59);
				SecondDurationLabelText = TLanguage.GetString((int)Tokens.IDS_ACTION_SECOND_PROTECTION_DURATION_LABEL);
				SecondDurationMode = SecondDuration == TimeSpan.MaxValue ? DurationTimeMode.Infinite : DurationTimeMode.Specific;
				m_comboSecondDuration.SelectedValue = SecondDurationMode;

				// The second duration panel is visible only for a start action. Its visibility is
				// bound to this property.
				ShowSecondDuration = true;
			}
			else if (Action is StopFileProtectionAction)
			{
				AddElement(DurationTimeMode.Infinite, TLanguage.GetString((int)Tokens.IDS_ACTION_INDEFINITELY));
				AddElement(DurationTimeMode.Specific, TLanguage.GetString((int)Tokens.IDS_SPECIFIC_PROTECTION_DURATION));

				var action = (StopFileProtectionAction)Action;
				Duration = action.StopApplyingProtectionLength;

				// Stopping within a duration is capped at 23:59, the same as the second duration
				// of a start action.
				SetMaxDuration(0, 23, 59);
				DurationLabelText = TLanguage.GetString((int)Tokens.IDS_ACTION_PROTECTION_WITHIN_LABEL);
				DurationMode = Duration == TimeSpan.MaxValue ? DurationTimeMode.Infinite : DurationTimeMode.Specific;
				m_comboFirstDuration.SelectedValue = DurationMode;

				// The second duration properties keep their defaults here and are never written to
				// a stop action.
				ShowSecondDuration = false;
			}
		}

		#endregion

		#region DurationMode

		/// <summary>
		/// The time mode for the rule.
		/// </summary>
		public enum DurationTimeMode
		{
			/// <summary>
			/// Rule is applied infinitely.
			/// </summary>
			Infinite = 1,

			/// <summary>
			/// Rule is applied at specific times.
			/// </summary>
			Specific = 2
		}

		/// <summary>
		/// Duration mode element.
		/// </summary>
		public class DurationModeElement : DependencyObject
		{
			/// <summary>
			/// Duration mode.
			/// </summary>
			public static readonly DependencyProperty DurationModeProperty = DependencyProperty.Register(
				nameof(DurationMode), typeof(DurationTimeMode), typeof(DurationModeElement));

			/// <summary>
			/// Gets or sets the duration mode.
			/// </summary>
			public DurationTimeMode DurationMode
			{
				get => (DurationTimeMode)GetValue(DurationModeProperty);
				set => SetValue(DurationModeProperty, value);
			}

			/// <summary>
			/// Duration mode description.
			/// </summary>
			public static readonly DependencyProperty DurationModeDescProperty = DependencyProperty.Register(
				nameof(DurationModeDesc), typeof(string), typeof(DurationModeElement));

			/// <summary>
			/// Gets or sets the duration mode descrition.
			/// </summary>
			public string DurationModeDesc
			{
				get => (string)GetValue(DurationModeDescProperty);
				set => SetValue(DurationModeDescProperty, value);
			}
		}

		#endregion
	}
}
