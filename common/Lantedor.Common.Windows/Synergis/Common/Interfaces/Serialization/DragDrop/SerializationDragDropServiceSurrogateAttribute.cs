using System;

namespace Lantedor.Synergis.Common.Interfaces.Serialization.DragDrop
{
    /// <summary>Names the class that the drag-and-drop data of a content restores.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class SerializationDragDropServiceSurrogateAttribute : Attribute
    {
        public SerializationDragDropServiceSurrogateAttribute(Type surrogateType)
        {
            SurrogateType = surrogateType;
        }

        public Type SurrogateType { get; private set; }
    }
}
