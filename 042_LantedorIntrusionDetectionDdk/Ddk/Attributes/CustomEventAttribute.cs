/*
 * Repeatable assembly-level attribute that declares a custom event by Guid, display name and
 * target entity type.
 */
using System;

namespace Lantedor.IntrusionDetection.Ddk.Attributes
{
    /// <summary>Declares one custom event a panel extension can raise.</summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class CustomEventAttribute : Attribute
    {
        public CustomEventAttribute(string id, string name, CustomEventTargetEntityType targetEntityType)
        {
            // The id must be Guid text: any other text throws FormatException, and null throws
            // ArgumentNullException, at the point where the attribute is read through reflection.
            Id = new Guid(id);
            Name = name;
            TargetEntityType = targetEntityType;
        }

        public Guid Id { get; private set; }
        public string Name { get; private set; }
        public CustomEventTargetEntityType TargetEntityType { get; private set; }
    }
}
