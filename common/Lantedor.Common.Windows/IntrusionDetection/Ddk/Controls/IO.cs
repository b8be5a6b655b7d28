// Written from its caller in 043 (the inputs and outputs of the unit page, whose icons follow the Directory).
using System;
using System.Windows.Media;

namespace Lantedor.IntrusionDetection.Ddk.Controls
{
    /// <summary>An input or output as a plug-in's configuration control shows it.</summary>
    public class IO
    {
        public IO(Guid entityGuid, ImageSource icon)
        {
            EntityGuid = entityGuid;
            Icon = icon;
        }

        public Guid EntityGuid { get; private set; }

        public ImageSource Icon { get; set; }
    }
}
