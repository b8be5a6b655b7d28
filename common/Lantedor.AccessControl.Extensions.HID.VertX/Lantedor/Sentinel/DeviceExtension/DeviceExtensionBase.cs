using System;

namespace Lantedor.Sentinel.DeviceExtension
{
    /// <summary>What every device extension of an Access Manager shares: the role it runs in.</summary>
    public abstract class DeviceExtensionBase : IDisposable
    {
        /// <summary>The Access Manager role that loaded the extensions of this process.</summary>
        public static Guid? AccessManagerRole { get; set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool fDisposing)
        {
        }
    }
}
