// Written from its callers in 039 (the OSDP baud rates): how the lists of an enumeration show its values.
using System;

namespace Lantedor.Synergis.Common.Enumerations
{
    [AttributeUsage(AttributeTargets.Enum)]
    public sealed class EnumerationTypeAttribute : Attribute
    {
        /// <summary>True when the values are shown as their numbers (a baud rate) rather than their names.</summary>
        public bool IsNumeric { get; set; }
    }
}
