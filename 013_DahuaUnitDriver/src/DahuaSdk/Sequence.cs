/*
 * Holds the start and end times of one time span.
 */
namespace DahuaUnitDriver.DahuaSdk
{
  using System;

  public struct Sequence
  {
    public DateTime StartTime { get; set; }

    public DateTime EndTime { get; set; }

    /// <summary>
    /// Chaining to this() assigns every field first, which a struct constructor needs before it may
    /// call property setters.
    /// </summary>
    public Sequence(DateTime startTime, DateTime endTime) : this()
    {
      StartTime = startTime;
      EndTime = endTime;
    }
  }
}
