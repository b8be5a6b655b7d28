using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Epsilon.Common.Interfaces.Tasks
{
    /// <summary>The applications a task page runs in, and how the host opens it.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class TaskConfigurationAttribute : Attribute
    {
        public TaskConfigurationAttribute(params ApplicationType[] applications)
        {
            Applications = applications ?? new ApplicationType[0];
        }

        public ApplicationType[] Applications { get; private set; }

        /// <summary>Only one page of the task is opened at a time.</summary>
        public bool IsUnique { get; set; }

        /// <summary>The task needs a logged-on Directory connection.</summary>
        public bool RequireProxy { get; set; }
    }
}
