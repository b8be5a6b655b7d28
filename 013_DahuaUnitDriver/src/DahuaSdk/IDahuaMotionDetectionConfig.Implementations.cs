/*
 * Describes motion detection settings for one channel: enabling, per-zone sensitivity, zone areas
 * and optional thresholds, each addressed by zone number.
 */
namespace DahuaUnitDriver.DahuaSdk
{
  public interface IDahuaMotionDetectionConfig
  {
    int Channel { get; }

    bool Enable { set; }

    int NbMotionZones { get; }

    void SetSensibility(string sensibility, int zoneNumber);

    void SetMotionZone(string zone, int zoneNumber);

    bool ThresholdSupported { get; }

    void SetThreshold(int threshold, int zoneNumber);
  }
}
