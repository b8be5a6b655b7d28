// Written from its callers in 054 and 039.
using System;

namespace Lantedor.Epsilon.Common.Interfaces.Serialization
{
    /// <summary>Pairs a tile content with the data type that saves it with a page.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class SerializationServiceSurrogateAttribute : Attribute
    {
        public SerializationServiceSurrogateAttribute(Type surrogateType)
        {
            SurrogateType = surrogateType;
        }

        /// <summary>Gets the type that is serialized in place of the marked one (or that the marked data type stands for).</summary>
        public Type SurrogateType { get; private set; }
    }
}
