#if IntrusionDetection
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Lantedor.Common.Controls.Converters;
using Lantedor.IntrusionDetection.Common.Enumerations;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using DirectoryBO = Lantedor.Directory.Proxy.BO;
using InputState = Lantedor.IntrusionDetection.Ddk.InputState;
using OutputState = Lantedor.IntrusionDetection.Ddk.OutputState;
namespace Lantedor.IntrusionDetection.Module.EntityItems
{
  /// <summary>
  /// The intrusion device representation.
  /// </summary>
  [ExcludeFromCodeCoverage]
  public class IntrusionDeviceItem : EntityItem
  {
    #region DP

    /// <summary>
    /// IsEditableProperty property
    /// </summary>
    public static readonly DependencyProperty IsEditableProperty =
        DependencyProperty.Register("IsEditable", typeof(bool), typeof(IntrusionDeviceItem), new PropertyMetadata(false));

    /// <summary>
    /// IsEnableProperty property
    /// </summary>
    public static readonly DependencyProperty IsEnabledProperty =
      DependencyProperty.Register("IsEnabled", typeof(bool), typeof(IntrusionDeviceItem), new PropertyMetadata(true));

    /// <summary>
    /// StateProperty key
    /// </summary>
    public static readonly DependencyPropertyKey StatePropertyKey =
      DependencyProperty.RegisterReadOnly("State", typeof(string), typeof(IntrusionDeviceItem), new PropertyMetadata(string.Empty));

    /// <summary>
    /// Description DP
    /// </summary>
    private static readonly DependencyProperty DescriptionProperty =
    DependencyProperty.Register("Description", typeof(string), typeof(IntrusionDeviceItem), new PropertyMetadata(string.Empty));

    /// <summary>
    /// LogicalId DP
    /// </summary>
    private static readonly DependencyProperty LogicalIdProperty =
    DependencyProperty.Register("LogicalId", typeof(int?), typeof(IntrusionDeviceItem), new PropertyMetadata(null));

    /// <summary>
    /// PhysicalName DP
    /// </summary>
    private static readonly DependencyProperty PhysicalNameProperty =
    DependencyProperty.Register("PhysicalName", typeof(string), typeof(IntrusionDeviceItem), new PropertyMetadata(string.Empty));

    /// <summary>
    /// SortedName DP Key
    /// </summary>
    private static readonly DependencyPropertyKey SortedNamePropertyKey =
      DependencyProperty.RegisterReadOnly("SortedName", typeof(string), typeof(IntrusionDeviceItem), new PropertyMetadata(string.Empty));

    /// <summary>
    /// BypassedState DP
    /// </summary>
    public static readonly DependencyProperty BypassedStateProperty =
    DependencyProperty.Register("BypassedState", typeof(string), typeof(IntrusionDeviceItem), new PropertyMetadata(null));

    /// <summary>
    /// AlarmState DP
    /// </summary>
    public static readonly DependencyProperty AlarmStateProperty =
    DependencyProperty.Register("AlarmState", typeof(string), typeof(IntrusionDeviceItem), new PropertyMetadata(null));
    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the bypassed state of the device.
    /// </summary>
    public string BypassedState
    {
      get { return (string)GetValue(BypassedStateProperty); }
      set { SetValue(BypassedStateProperty, value); }
    }

    /// <summary>
    /// Gets or sets the alarm state of the device.
    /// </summary>
    public string AlarmState
    {
      get { return (string)GetValue(AlarmStateProperty); }
      set { SetValue(AlarmStateProperty, value); }
    }

    /// <summary>
    /// Gets or sets the description.
    /// </summary>
    /// <value>The description.</value>
    public string Description
    {
      get { return (string)GetValue(DescriptionProperty); }
      set { SetValue(DescriptionProperty, value); }
    }

    private IBODevice m_device;

    /// <summary>
    /// Gets or sets the device.
    /// </summary>
    /// <value>The device.</value>
    public IBODevice Device
    {
      get
      {
        return m_device;
      }
      set
      {
        m_device = value;
        if (value != null)
        {
          PhysicalName = m_device.PhysicalName;
          Description = m_device.Description;
          LogicalId = m_device.LogicalID;
          IsEditable = !m_device.IsReadOnly;
        }
      }
    }

    /// <summary>
    /// Gets or sets if the device is editable.
    /// </summary>
    /// <value><c>true</c> if this instance is editable; otherwise, <c>false</c>.</value>
    public bool IsEditable
    {
      get { return (bool)GetValue(IsEditableProperty); }
      set { SetValue(IsEditableProperty, value); }
    }

    /// <summary>
    /// Gets or sets if the device is enabled.
    /// </summary>
    /// <value><c>true</c> if this instance is enable; otherwise, <c>false</c>.</value>
    public bool IsEnabled
    {
      get { return (bool)GetValue(IsEnabledProperty); }
      set { SetValue(IsEnabledProperty, value); }
    }

    /// <summary>
    /// Gets or sets the logical id.
    /// </summary>
    /// <value>The logical id.</value>
    public override int? LogicalId
    {
      get { return (int?)GetValue(LogicalIdProperty); }
      set { SetValue(LogicalIdProperty, value); }
    }

    /// <summary>
    /// Gets or sets the physical name.
    /// </summary>
    /// <value>The physical name.</value>
    public string PhysicalName
    {
      get { return (string)GetValue(PhysicalNameProperty); }
      set { SetValue(PhysicalNameProperty, value); }
    }

    /// <summary>
    /// Gets the sorted name.
    /// </summary>
    /// <value>The sorted name.</value>
    public string SortedName
    {
      get { return (string)GetValue(SortedNamePropertyKey.DependencyProperty); }
      protected set { SetValue(SortedNamePropertyKey, value); }
    }

    /// <summary>
    /// Gets or sets the state.
    /// </summary>
    /// <value>The state.</value>
    public string State
    {
      get { return (string)GetValue(StatePropertyKey.DependencyProperty); }
      private set { SetValue(StatePropertyKey, value); }
    }

    #endregion

    #region public methods

    /// <summary>
    /// Initializes a new instance of the <see cref="IntrusionDeviceItem"/> class.
    /// </summary>
    /// <param name="proxy">The proxy.</param>
    /// <param name="device">The device.</param>
    public IntrusionDeviceItem(IDatastoreProxy proxy, IBODevice device)
      : base(proxy, device)
    {
      Device = device;
      UpdateSortedName();
      UpdateStatus();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="IntrusionDeviceItem"/> class.
    /// </summary>
    protected IntrusionDeviceItem()
    {
    }

    #endregion

    #region Protected

    /// <summary>
    /// Hook to implement in derived classes to be notified when the device name has been changed.
    /// </summary>
    protected override void OnNameChanged()
    {
      UpdateSortedName();
    }

    #endregion

    #region Protected Methods

    /// <summary>
    /// Updates the status.
    /// </summary>
    public override void UpdateStatus()
    {
      base.UpdateStatus();

      Description = string.Empty;
      State = string.Empty;
      BypassedState = string.Empty;
      AlarmState = string.Empty;

      if (m_device != null)
      {
        Description = m_device.Description;
        if (Device.IsInput)
        {
          State = EnumToTextConverter.ConvertEnumToText(Device.Running ? Device.InputState : InputState.Unknown);
          var input = Device as DirectoryBO.TBOIntrusionUnitInput;
          if (input != null)
          {
            BypassedState = EnumToTextConverter.ConvertEnumToText(input.Running ? input.BypassedState : Lantedor.IntrusionDetection.Common.Enumerations.BypassedState.Unset);
            AlarmState = EnumToTextConverter.ConvertEnumToText(input.Running ? input.AlarmState : InputAlarmState.Reset);
          }
        }
        else if (m_device.IsOutput)
        {
          State = EnumToTextConverter.ConvertEnumToText(Device.Running ? Device.OutputState : OutputState.Unknown);
        }
      }
    }

    /// <summary>
    /// Updates the sorted name.
    /// </summary>
    protected void UpdateSortedName()
    {
      // Make input devices and output devices sorted in separated group.
      var prefix = string.Empty;
      if (m_device != null)
      {
        prefix = ((int)m_device.DeviceType).ToString(); // Force to display all sorted input first, then sort output
      }

      var name = prefix + Name;
      SortedName = name;
    }

    #endregion
  }
}
#endif
