using System;

namespace Lantedor.Workspace.Options
{
    /// <summary>Keeps an option's value per machine, under the given key, rather than per user.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public sealed class MachinePersistenceAttribute : Attribute
    {
        public MachinePersistenceAttribute(string key)
        {
            Key = key;
        }

        public string Key { get; private set; }
    }
}
