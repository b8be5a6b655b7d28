// Written from its caller in 043 (the area widget reads the area id its content keeps among its fields).
using Lantedor.Synergis.Common.Interfaces.Fields;

namespace Lantedor.Synergis.Common.Interfaces.Tiles
{
    public static class TileContentGroupExtensions
    {
        /// <summary>The named field of the fields the group was built from (an event's, or an entity content's own); default when it has none.</summary>
        public static T GetValueOrDefault<T>(this ITileContentGroup group, string name)
        {
            FieldsCollection fields = (group as IEventContent)?.Fields ?? (group as IEntityContentGroup)?.Fields;
            return fields == null ? default(T) : fields.GetValueOrDefault<T>(name);
        }
    }
}
