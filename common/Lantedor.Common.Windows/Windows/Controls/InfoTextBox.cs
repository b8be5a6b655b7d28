using System.Windows.Controls;

namespace Lantedor.Windows.Controls
{
    /// <summary>A read-only text box showing information the user can select and copy.</summary>
    public class InfoTextBox : TextBox
    {
        public InfoTextBox()
        {
            IsReadOnly = true;
        }
    }
}
