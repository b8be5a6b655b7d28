/*
 * Holds one differing path with its old and new value, set once in the constructor. Either value
 * is null when that side lacks the path.
 */
namespace Lantedor.Synergis.DatastoreProxy
{
    /// <summary>One value that differs between two versions of an entity's XML.</summary>
    public class Change
    {
        public Change(string path, string oldValue, string newValue)
        {
            Path = path;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public string Path { get; private set; }

        public string OldValue { get; private set; }

        public string NewValue { get; private set; }

        public override string ToString()
        {
            // Null prints as '', so an absent value and an empty one look the same here.
            return $"{Path}: '{OldValue}' -> '{NewValue}'";
        }
    }
}
