using System;

namespace Lantedor.Epsilon.Common.Interfaces.Serialization
{
    /// <summary>Names the other side of a class's serialization: the data class a page or content saves itself as, or the class that data restores.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class SerializationServiceSurrogateAttribute : Attribute
    {
        public SerializationServiceSurrogateAttribute(Type surrogateType)
        {
            SurrogateType = surrogateType;
        }

        public Type SurrogateType { get; private set; }
    }
}
