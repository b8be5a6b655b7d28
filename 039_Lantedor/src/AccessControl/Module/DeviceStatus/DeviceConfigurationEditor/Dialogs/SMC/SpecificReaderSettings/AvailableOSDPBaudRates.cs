using Lantedor.Synergis.Common.Enumerations;
using System.ComponentModel;

namespace Lantedor.AccessControl.Module.DeviceStatus.DeviceConfigurationEditor.Dialogs.SMC.SpecificReaderSettings
{
  /// <summary>
  /// The OSDP baud rates available for the SMC
  /// </summary>
  [EnumerationType(IsNumeric = true)]
  public enum AvailableOSDPBaudRates : uint
  {
    /// <summary>
    /// Auto
    /// </summary>
    [Enumeration(Visible = false)]
    [Description("Auto")]
    Auto = 0,

    /// <summary>
    /// 9600 bps baud rate
    /// </summary>
    [Description("9600")]
    _9600 = 9600,

    /// <summary>
    /// 19200 bps baud rate
    /// </summary>
    [Description("19200")]
    _19200 = 19200,

    /// <summary>
    /// 38400 bps baud rate
    /// </summary>
    [Description("38400")]
    _38400 = 38400,

    /// <summary>
    /// 115200 bps baud rate
    /// </summary>
    [Description("115200")]
    _115200 = 115200,
  }
}
