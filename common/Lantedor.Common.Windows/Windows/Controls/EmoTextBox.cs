using System.Windows.Controls;

namespace Lantedor.Windows.Controls
{
    /// <summary>The platform's text box (the style of its theme is set on it by the views).</summary>
    public class EmoTextBox : TextBox
    {
    }
}
