using System;
using System.Xml.Linq;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Extension.DeviceExtension.Descriptors;
using Lantedor.AccessControl.Extensions.Interfaces;

namespace Lantedor.Sentinel.DeviceExtension
{
    /// <summary>Drives one output (relay) of a VertX unit.</summary>
    public class OutputExtension : IOutputExtension, IDisposable
    {
        public OutputExtension(OutputDescriptor descriptor)
        {
            Descriptor = descriptor;
        }

        public DeviceDescriptor Descriptor { get; private set; }

        public string Settings { get; private set; }

        public bool IsDisposed { get; private set; }

        /// <summary>Applies the output entity's settings; the first argument names the entity when known.</summary>
        public void ApplySettings(object entity, string xml)
        {
            XElement.Parse(xml);
            Settings = xml;
        }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
