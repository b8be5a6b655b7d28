using System;

namespace Lantedor.Configuration
{
    /// <summary>The text that describes a configuration property where its values are shown.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class PropertyDescriptionAttribute : Attribute
    {
        public PropertyDescriptionAttribute(string description)
        {
            Description = description;
        }

        public string Description { get; }
    }
}
