using System;

namespace Lantedor.Serialization
{
    /// <summary>Marks a serialized type whose members are not checked against older versions of the contract.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Property | AttributeTargets.Field, Inherited = false)]
    public sealed class BackwardCompatibilityIgnoreAttribute : Attribute
    {
        public BackwardCompatibilityIgnoreAttribute(bool ignore = true)
        {
            Ignore = ignore;
        }

        public bool Ignore { get; private set; }
    }
}
