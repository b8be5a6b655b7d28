/*
 * Describes per-channel settings: audio format, enabling audio, and reading or replacing stream
 * configurations by number.
 */
namespace DahuaUnitDriver.DahuaSdk
{
  public interface IDahuaChannelConfig
  {
    int Channel { get; }

    byte AudioFormat { get; set; }

    void EnableAudio();

    IDahuaStreamConfig GetStreamConfig(int streamNum);

    void SetStreamConfig(IDahuaStreamConfig streamConfig);
  }
}
