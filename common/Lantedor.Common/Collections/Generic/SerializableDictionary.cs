// Written from its callers in 054.
namespace Lantedor.Collections.Generic
{
    public class SerializableDictionary<TKey, TValue>
    {
    }
}
