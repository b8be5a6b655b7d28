// Written from its callers in 054 (the initial configuration wizard's recording page): a disk group of the archiver
// agent, which keeps each group as this XML (its drives and the cameras recorded on it).
using System;
using System.Collections.Generic;
using Lantedor.Sentinel.Common.XmlBusinessObjects;
using Lantedor.Serialization;

namespace Lantedor.VideoSurveillance.Module.Configurations.Camera
{
    public class XmlDriveGroup : XmlBusinessObjectBase
    {
        /// <summary>The group cameras record on when no group names them (the archiver's, 051).</summary>
        public static readonly Guid DefaultDiskGroupId = new Guid("{2D1E5BC6-7C11-4B49-9E1D-1B4A0A1E7E01}");

        public Guid Id { get; set; }
        public string Name { get; set; }
        public List<XmlDrive> Drives { get; set; } = new List<XmlDrive>();
        public List<XmlEncoderDiskInfo> AssociatedCameras { get; set; } = new List<XmlEncoderDiskInfo>();

        /// <summary>The group the XML holds; null when it is empty or not a group.</summary>
        public static XmlDriveGroup Deserialize(string xml)
        {
            return Deserialize(xml, typeof(XmlDriveGroup)) as XmlDriveGroup;
        }

        public string Serialize()
        {
            return XmlHelpers.Serialize(this, false, false);
        }
    }
}
