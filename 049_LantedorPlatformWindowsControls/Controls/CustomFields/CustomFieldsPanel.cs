using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.CustomFields
{
    /// <summary>The custom fields of the entities a page creates (a credential enrolment's cards), for the user to fill.</summary>
    public class CustomFieldsPanel : UserControl
    {
    }
}
