using Lantedor.Synergis.Windows.Data;
using Xunit;

namespace Tests.VideoModule
{
    // The tile's whole-number speed (the CCTV keyboard's speed key) is clamped to Backward2X and Forward32X: the tile
    // hands the bound's speed to its SetPlaybackSpeed, which reads the number back as a speed name and plays at that
    // name's speed (VideoContent.CommandHandlers.cs OnSetPlaybackSpeedCommandExecuted,
    // VideoContent.PlaybackHelpersAndSynchronization.cs SetPlaybackSpeed; the tile is a WPF object, so its conversion
    // is run here as it runs it).
    public class SpeedBoundsTests
    {
        [Theory]
        [InlineData(PlaybackHelper.ePlaybackSpeed.Backward2X, -2)]
        [InlineData(PlaybackHelper.ePlaybackSpeed.Forward32X, 32)]
        public void A_bound_handed_to_SetPlaybackSpeed_plays_at_its_speed(PlaybackHelper.ePlaybackSpeed bound, double speed)
        {
            double handed = PlaybackHelper.ConvertEnumValueToSpeed(bound);

            Assert.Equal(speed, PlaybackHelper.ConvertEnumValueToSpeed((PlaybackHelper.ePlaybackSpeed)(int)handed));
        }
    }
}
