// The client module framework: registers a task page (the pages the user starts from the home page).
using System;

namespace Lantedor.Epsilon.Common.Interfaces.Tasks
{
    /// <summary>Registers the class as a task page: its id, name, category, images and order.</summary>
    /// <remarks>The images and the technology are enum values of the module's own image and technology lists.</remarks>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class TaskAttribute : Attribute
    {
        public TaskAttribute(string id, int nameResourceId, string category, object smallImage, object largeImage, int order, bool useXssSafeView)
        {
            Id = new Guid(id);
            NameResourceId = nameResourceId;
            Category = new Guid(category);
            SmallImage = smallImage;
            LargeImage = largeImage;
            Order = order;
            UseXssSafeView = useXssSafeView;
        }

        public TaskAttribute(string id, int nameResourceId, string category, object smallImage, object largeImage, int order, int descriptionResourceId, object technology, bool useXssSafeView)
            : this(id, nameResourceId, category, smallImage, largeImage, order, useXssSafeView)
        {
            DescriptionResourceId = descriptionResourceId;
            Technology = technology;
        }

        public Guid Id { get; private set; }

        public int NameResourceId { get; private set; }

        public Guid Category { get; private set; }

        public object SmallImage { get; private set; }

        public object LargeImage { get; private set; }

        public int Order { get; private set; }

        public int DescriptionResourceId { get; private set; }

        public object Technology { get; private set; }

        public bool UseXssSafeView { get; private set; }
    }
}
