// Written from its callers in 043 (the intrusion areas an input's plug-in control lists, and the unit page's areas).
using System;
using System.Windows.Media;

namespace Lantedor.IntrusionDetection.Ddk.Controls
{
    /// <summary>An intrusion area as a plug-in's configuration control shows it.</summary>
    public class IntrusionArea
    {
        public IntrusionArea(Guid entityGuid, string physicalName, string name, string description, ImageSource icon)
        {
            EntityGuid = entityGuid;
            PhysicalName = physicalName;
            Name = name;
            Description = description;
            Icon = icon;
        }

        public Guid EntityGuid { get; private set; }

        public string PhysicalName { get; private set; }

        public string Name { get; private set; }

        public string Description { get; private set; }

        public ImageSource Icon { get; set; }
    }
}
