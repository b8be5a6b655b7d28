// Written from its callers in 054 and 039.
using System;

namespace Lantedor.Epsilon.Common.Interfaces.Serialization
{
    /// <summary>Pairs a tile content with the data type that carries it in a drag and drop.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class SerializationDragDropServiceSurrogateAttribute : Attribute
    {
        public SerializationDragDropServiceSurrogateAttribute(Type surrogateType)
        {
            SurrogateType = surrogateType;
        }

        /// <summary>Gets the type that is carried in place of the marked one when it is dragged.</summary>
        public Type SurrogateType { get; private set; }
    }
}
