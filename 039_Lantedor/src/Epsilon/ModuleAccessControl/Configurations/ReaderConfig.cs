using System;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
  /// <summary>
  /// Contains all the parameters necessary for a entity.
  /// </summary>
  internal class ReaderConfig
  {
    #region Properties
    /// <summary>
    /// Card keypad coverage.
    /// </summary>
    public Guid CardKeypadCoverage { get; set; }

    /// <summary>
    /// Card keypad timeout during a card number entry.
    /// </summary>
    public int CardKeypadTimeout { get; set; }

    /// <summary>
    /// Mode of a Card reader device.
    /// </summary>
    public DeviceReaderMode DeviceReaderMode { get; set; }

    /// <summary>
    /// Type of a Card reader device.
    /// </summary>
    public DeviceReaderType DeviceReaderType { get; set; }
    #endregion

    /// <summary>
    /// Copies the reader settings out of the device record, so later edits change this object and
    /// not the record until Save is called. The record must not be null.
    /// </summary>
    public ReaderConfig(IBODevice boReader)
    {
      DeviceReaderType = boReader.ReaderType;
      DeviceReaderMode = boReader.ReaderMode;
      CardKeypadCoverage = boReader.CardKeypadCoverage;
      CardKeypadTimeout = boReader.CardKeypadTimeout;
    }

    /// <summary>
    /// Writes all four settings back onto the given record and overwrites what it holds. Nothing is
    /// checked or converted on the way.
    /// </summary>
    public void Save(IBODevice boReader)
    {
      boReader.ReaderType = DeviceReaderType;
      boReader.ReaderMode = DeviceReaderMode;
      boReader.CardKeypadCoverage = CardKeypadCoverage;
      boReader.CardKeypadTimeout = CardKeypadTimeout;
    }
  }
}
