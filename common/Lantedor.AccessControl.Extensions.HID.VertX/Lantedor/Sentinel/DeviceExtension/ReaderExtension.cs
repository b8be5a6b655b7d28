/*
 * Holds one reader's descriptor and a disposed flag. Dispose releases nothing; it only sets
 * IsDisposed, which is the one record that the reader was torn down.
 */
using System;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Extension.DeviceExtension.Descriptors;
using Lantedor.AccessControl.Extensions.Interfaces;

namespace Lantedor.Sentinel.DeviceExtension
{
    /// <summary>Drives one reader of a VertX unit.</summary>
    public class ReaderExtension : IReaderExtension, IDisposable
    {
        public ReaderExtension(ReaderDescriptor descriptor)
        {
            Descriptor = descriptor;
        }

        /// <summary>
        /// Typed as the base DeviceDescriptor, so reader-specific members need a cast back to
        /// ReaderDescriptor.
        /// </summary>
        public DeviceDescriptor Descriptor { get; private set; }

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
