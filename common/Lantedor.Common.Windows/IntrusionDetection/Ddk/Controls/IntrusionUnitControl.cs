using System.Windows.Controls;

namespace Lantedor.IntrusionDetection.Ddk.Controls
{
    /// <summary>Base of a panel plug-in's unit property page; the kit creates it with the culture to show.</summary>
    public class IntrusionUnitControl : UserControl
    {
    }
}
