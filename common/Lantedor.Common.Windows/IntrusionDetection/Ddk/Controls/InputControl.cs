using System.Windows.Controls;

namespace Lantedor.IntrusionDetection.Ddk.Controls
{
    /// <summary>Base of a panel plug-in's Input control; the kit creates it with the culture to show.</summary>
    public class InputControl : UserControl
    {
    }
}
