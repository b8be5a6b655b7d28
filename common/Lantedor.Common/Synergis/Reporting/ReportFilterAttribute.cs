// Written from its callers in 040 (the filters a report offers: their name, whether shown at first, the filter
// control and what configures it: entity types, a configuration class, an enumeration and its values, a resource id).
using System;

namespace Lantedor.Synergis.Reporting
{
    /// <summary>Offers the property as a filter of the report, edited by the filter control named.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public sealed class ReportFilterAttribute : Attribute
    {
        /// <param name="nameResourceId">The number of the filter's translated name.</param>
        /// <param name="isDefault">True for a filter shown when the report opens.</param>
        /// <param name="filterType">The filter control.</param>
        /// <param name="parameters">What the control is set up with, in the order the control takes it.</param>
        public ReportFilterAttribute(int nameResourceId, bool isDefault, Type filterType, params object[] parameters)
        {
            NameResourceId = nameResourceId;
            IsDefault = isDefault;
            FilterType = filterType;
            Parameters = parameters ?? new object[0];
        }

        public int NameResourceId { get; private set; }

        public bool IsDefault { get; private set; }

        public Type FilterType { get; private set; }

        public object[] Parameters { get; private set; }
    }
}
