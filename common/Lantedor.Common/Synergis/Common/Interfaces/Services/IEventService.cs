// Written from its caller (047's map host): the workspace service that knows the kinds of events.
using Lantedor.Synergis.Common.Config;

namespace Lantedor.Synergis.Common.Interfaces.Services
{
    public interface IEventService
    {
        /// <summary>True when an event of the type can be shown in a tile.</summary>
        bool CanBeDisplayedInTile(EventTypeData eventType);
    }
}
