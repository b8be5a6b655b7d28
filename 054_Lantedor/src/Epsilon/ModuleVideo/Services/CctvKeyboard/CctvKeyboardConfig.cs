using Lantedor.Configuration;

namespace Lantedor.Epsilon.ModuleVideo.Services.CctvKeyboard
{
  /// <summary>
  /// Configuration for the CTRL-Protocols Extension
  /// </summary>
  [ConfigurationClass(DefaultName = "cctvKeyboard")]
  public class CctvKeyboardConfig
  {
    /// <summary>
    /// If true, the protocol are executed out of process.
    /// </summary>
    [ConfigurationProperty(Name = "outOfProcess", DefaultValue = false)]
    public bool OutOfProcess { get; set; }
  }
}
