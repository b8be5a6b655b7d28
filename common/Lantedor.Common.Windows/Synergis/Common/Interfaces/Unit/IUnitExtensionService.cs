using System;

namespace Lantedor.Synergis.Common.Interfaces.Unit
{
    /// <summary>The workspace's service of the unit extensions installed on this machine.</summary>
    public interface IUnitExtensionService
    {
        /// <summary>The extension of the type; null when none is installed.</summary>
        IUnitExtension GetExtension(Guid extensionType);
    }
}
