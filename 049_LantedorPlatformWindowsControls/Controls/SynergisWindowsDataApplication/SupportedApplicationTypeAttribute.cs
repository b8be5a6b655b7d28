using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Windows.Data.Application
{
    /// <summary>
    /// Names the applications a page, task or contextual action is loaded in. Written from its callers in 049
    /// (CommonTaskContextualAction, ConfigurationPage). It lives in this assembly, not in 050: a namespace
    /// Lantedor.Synergis.Windows.Data.Application seen from 050 would hide System.Windows.Application there.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class SupportedApplicationTypeAttribute : Attribute
    {
        public SupportedApplicationTypeAttribute(params ApplicationType[] applicationTypes)
        {
            ApplicationTypes = new List<ApplicationType>(applicationTypes ?? new ApplicationType[0]).AsReadOnly();
        }

        /// <summary>Gets the applications supported.</summary>
        public IList<ApplicationType> ApplicationTypes { get; private set; }
    }
}
