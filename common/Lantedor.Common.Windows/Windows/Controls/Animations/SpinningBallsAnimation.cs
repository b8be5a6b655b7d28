// Written from its callers in 054 (the camera list and the permission dialog): the animation shown while waiting.
using System.Windows.Controls;

namespace Lantedor.Windows.Controls.Animations
{
    public class SpinningBallsAnimation : Control
    {
    }
}
