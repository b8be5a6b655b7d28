// The door property page's code-behind in its plainest form (the checkout has the presenter only): the view binds
// the presenter's values (its data context).
namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    public partial class DoorPropertyPage
    {
        public DoorPropertyPage()
        {
            InitializeComponent();
        }
    }
}
