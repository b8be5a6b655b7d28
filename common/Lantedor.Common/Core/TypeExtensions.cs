// Written from its caller (047's MapObject, which finds its [MapObject] attribute): the first attribute
// of a kind that a type carries.
using System;

namespace Lantedor
{
    public static class TypeExtensions
    {
        public static bool TryGetFirstAttribute<T>(this Type type, out T attribute) where T : Attribute
        {
            attribute = (T)Attribute.GetCustomAttribute(type, typeof(T), true);
            return attribute != null;
        }
    }
}
