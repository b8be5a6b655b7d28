using System;

namespace Lantedor.Epsilon.Common.Interfaces.Extensibility
{
    /// <summary>
    /// Marks a class of a module that the workspace finds and registers as a provider of the contract type given (a
    /// content builder, an area content command handler).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute(Type contractType)
        {
            ContractType = contractType;
        }

        public Type ContractType { get; }
    }
}
