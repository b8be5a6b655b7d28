// The platform's configuration types that only the Media Gateway calls, written from its calls.
using System;

namespace Lantedor.Configuration.Core
{
    /// <summary>Marks a list property of a configuration class read as a collection of items.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ConfigurationCollectionAttribute : Attribute
    {
    }

    /// <summary>Names the element of each item of a configuration collection.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ConfigurationCollectionItemAttribute : Attribute
    {
        public string Name { get; set; }
    }
}

namespace Lantedor.Synergis.Configuration.ApplicationSettings
{
    /// <summary>A configuration that the application cannot start with.</summary>
    public class ApplicationSettingsException : Exception
    {
        public ApplicationSettingsException(string message) : base(message)
        {
        }
    }
}
