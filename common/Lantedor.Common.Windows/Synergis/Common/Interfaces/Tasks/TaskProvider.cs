// Written from 039's callers (the card reader tray's commands ask whether the workspace's page service may start the
// credential, cardholder or visitor management task): the descriptor of a task page, read from its [Task] attribute.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Tasks;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Synergis.Common.Interfaces.Tasks
{
    /// <summary>The task descriptors of the page types the modules register with [Task], and of the reports (each a task
    /// of its reporting category) registered with [Report].</summary>
    public static class TaskProvider
    {
        private static readonly ConcurrentDictionary<Type, ITaskDescriptor> s_descriptors = new ConcurrentDictionary<Type, ITaskDescriptor>();

        /// <summary>The descriptor of the task page or report of that type; null when the type is marked neither [Task] nor [Report].</summary>
        public static ITaskDescriptor GetTaskDescriptor(Type pageType)
        {
            if (pageType == null)
            {
                return null;
            }
            return s_descriptors.GetOrAdd(pageType, type =>
            {
                var task = (TaskAttribute)Attribute.GetCustomAttribute(type, typeof(TaskAttribute), false);
                if (task != null)
                    return new TaskDescriptor(task);
                var report = (Lantedor.Synergis.Reporting.ReportAttribute)Attribute.GetCustomAttribute(type, typeof(Lantedor.Synergis.Reporting.ReportAttribute), false);
                return report == null ? null : new TaskDescriptor(report);
            });
        }

        private sealed class TaskDescriptor : ITaskDescriptor
        {
            public TaskDescriptor(TaskAttribute task)
            {
                Identifier = task.Id;
                Category = task.Category.ToString();
                Order = task.Order;
                Name = TLanguage.GetString(task.NameResourceId);
                Description = task.DescriptionResourceId == 0 ? string.Empty : TLanguage.GetString(task.DescriptionResourceId);
                Technology = task.Technology is TechnologyType technology ? technology : default(TechnologyType);
            }

            public TaskDescriptor(Lantedor.Synergis.Reporting.ReportAttribute report)
            {
                Identifier = report.TaskGuid;
                Category = report.CategoryGuid.ToString();
                Name = TLanguage.GetString(report.NameResourceId);
                Description = report.DescriptionResourceId == 0 ? string.Empty : TLanguage.GetString(report.DescriptionResourceId);
                Technology = report.Technology;
            }

            public Guid Identifier { get; }
            public string Category { get; }
            public int Order { get; }
            public string Name { get; }
            public string Description { get; }
            public ImageSource Thumbnail => null;
            public TechnologyType Technology { get; }
            public IList<string> SupportedEntityNames { get; } = new List<string>();
            public IList<string> SupportedRoleNames { get; } = new List<string>();
            public IConfigurationPageDescriptor ConfigurationPageAttribute => null;
        }
    }
}
