// Written from its callers in 054 (the panoramic window view): the fish-eye lens a panoramic view dewarps.
namespace Lantedor.Windows.Controls
{
    public class PanoramicFishEyeLens
    {
    }
}
