// The first commit's add-entity wizard and action selection import these namespaces without using a
// type of them in this part; C# needs each namespace declared for the using directives to bind, and an
// empty declaration only counts within this project.
namespace Lantedor.Platform.Common.Core.SpecificEntities
{
}

namespace Lantedor.Platform.Routables.Services.Proxy
{
}

namespace Lantedor.Synergis.Windows.Forms.Views.Relations.Entities
{
}

namespace Lantedor.Sentinel.Common.Interfaces.DatastoreProxy.EventArgs
{
}
