// Written from its caller in 054 (the PTZ action's camera picker lists cameras with these, where the entity type
// collection takes sub types): the sub types that filter an entity browser's entities. The numbers are not the
// product's: two values no entity sub type here takes.
namespace Lantedor.Synergis.Common.Enumerations
{
    public static class EntityFilters
    {
        /// <summary>The entities are filtered by the name typed in the browser's search box.</summary>
        public const byte NameFilter = 254;

        /// <summary>The entities hidden from the user are left out.</summary>
        public const byte HiddenFilter = 255;
    }
}
