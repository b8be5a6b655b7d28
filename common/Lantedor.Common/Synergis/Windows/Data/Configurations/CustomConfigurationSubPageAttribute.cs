// Written from its callers in 039 (the access control task's settings tab): registers a Config Tool tab of one of the
// tasks' own items (not of an entity type).
using System;
using Lantedor.Synergis.Common.Interfaces.Pages;

namespace Lantedor.Synergis.Windows.Data.Configurations
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class CustomConfigurationSubPageAttribute : Attribute
    {
        public CustomConfigurationSubPageAttribute(TaskCustomItem item)
        {
            Item = item;
        }

        public TaskCustomItem Item { get; private set; }
    }
}
