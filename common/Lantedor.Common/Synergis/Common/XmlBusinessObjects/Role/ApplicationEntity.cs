// Written from its callers in 051: a role server's application (an archiver agent) with its disk groups.
using System;
using System.Collections.Generic;
using Lantedor.VideoSurveillance.BusinessObjects;

namespace Lantedor.Synergis.Common.XmlBusinessObjects.Role
{
    public class ApplicationEntity
    {
        public Guid Guid { get; set; }
        public List<IDiskGroup> DiskGroups { get; set; } = new List<IDiskGroup>();
    }
}
