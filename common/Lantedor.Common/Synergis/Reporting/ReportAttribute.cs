// Written from its callers in 040 (one names it Lantedor.Synergis.Reporting.Report): the access-control report tasks'
// id, name, category, images, description, help and technology.
using System;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Reporting
{
    /// <summary>Registers a report as a task of the reporting category named.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ReportAttribute : Attribute
    {
        /// <param name="largeImage">An image of the platform's or of the module's own large images.</param>
        public ReportAttribute(string taskGuid, int nameResourceId, Images.SmallImage smallImage, object largeImage)
            : this(taskGuid, nameResourceId, null, smallImage, largeImage)
        {
        }

        public ReportAttribute(string taskGuid, int nameResourceId, string categoryGuid, Images.SmallImage smallImage, object largeImage)
            : this(taskGuid, nameResourceId, categoryGuid, smallImage, largeImage, 0, 0, TechnologyType.Automatic)
        {
        }

        /// <summary>The same, with the resource ids written as unsigned numbers (one report of 040 does).</summary>
        public ReportAttribute(string taskGuid, uint nameResourceId, string categoryGuid, Images.SmallImage smallImage, object largeImage,
            uint descriptionResourceId, uint helpId, TechnologyType technology)
            : this(taskGuid, (int)nameResourceId, categoryGuid, smallImage, largeImage, (int)descriptionResourceId, (int)helpId, technology)
        {
        }

        public ReportAttribute(string taskGuid, int nameResourceId, string categoryGuid, Images.SmallImage smallImage, object largeImage,
            int descriptionResourceId, int helpId, TechnologyType technology)
        {
            TaskGuid = new Guid(taskGuid);
            NameResourceId = nameResourceId;
            CategoryGuid = categoryGuid == null ? Guid.Empty : new Guid(categoryGuid);
            SmallImage = smallImage;
            LargeImage = largeImage;
            DescriptionResourceId = descriptionResourceId;
            HelpId = helpId;
            Technology = technology;
        }

        public Guid TaskGuid { get; private set; }

        public int NameResourceId { get; private set; }

        /// <summary>The reporting category the task is listed under; empty when the report names none.</summary>
        public Guid CategoryGuid { get; private set; }

        public Images.SmallImage SmallImage { get; private set; }

        public object LargeImage { get; private set; }

        public int DescriptionResourceId { get; private set; }

        public int HelpId { get; private set; }

        public TechnologyType Technology { get; private set; }
    }
}
