// The first commit's search provider and search filter import these namespaces without using a type of
// them in this part (their users are parts of the product this slice does not hold); C# needs each
// namespace declared for the using directives to bind, and an empty declaration only counts within this project.
namespace Lantedor.Mapping
{
}

namespace Lantedor.Platform.BusinessObjects
{
}

namespace Lantedor.Platform.Windows.Controls.Controls
{
}

namespace Lantedor.Platform.Windows.Controls.Widgets
{
}

namespace Lantedor.Workspace.Interfaces.Workspaces
{
}

namespace Lantedor.Synergis.Common.Utilities
{
}
