using System;
using System.Xml.Linq;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Extension.DeviceExtension.Descriptors;
using Lantedor.AccessControl.Extensions.Interfaces;

namespace Lantedor.Sentinel.DeviceExtension
{
    /// <summary>Drives one input of a VertX unit: its descriptor and the settings applied to it.</summary>
    public class VertXInputExtension : IInputExtension, IDisposable
    {
        public VertXInputExtension(InputDescriptor descriptor)
        {
            Descriptor = descriptor;
        }

        public DeviceDescriptor Descriptor { get; private set; }

        /// <summary>Normally closed, shunted: the settings the input's entity gives.</summary>
        public string Settings { get; private set; }

        public bool IsDisposed { get; private set; }

        public void ApplySettings(string xml)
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
