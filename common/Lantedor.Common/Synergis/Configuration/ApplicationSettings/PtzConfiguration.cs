// Written from its callers in 054 (the CCTV keyboard's joystick dead zone): the PTZ settings of a client application.
namespace Lantedor.Synergis.Configuration.ApplicationSettings
{
    public class PtzConfiguration
    {
        /// <summary>The joystick movement, either way, below which no PTZ command is sent (20, the keyboard's own default).</summary>
        public int PtzThreshold { get; set; } = 20;
    }
}
