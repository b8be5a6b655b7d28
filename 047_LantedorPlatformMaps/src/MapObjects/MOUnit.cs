/*
 * Abstract unit base between MOEntity and unit map objects such as the access control unit, adding
 * no members.
 */
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities.Core;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Maps.MapObjects
{
    public abstract class MOUnit : MOEntity
    {
    }
}
