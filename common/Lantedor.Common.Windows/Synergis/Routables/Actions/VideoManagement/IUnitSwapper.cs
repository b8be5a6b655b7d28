// Written from its callers in 054 and 039 (the camera and access-control unit swappers).
using System;
using System.Windows.Controls;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Synergis.Routables.Actions.VideoManagement
{
    /// <summary>Moves what one unit holds onto another unit.</summary>
    public interface IUnitSwapper
    {
        SwapUnitResult SwapUnit(IDatastoreProxy proxy, Guid sourceUnitGuid, Guid destinationUnitGuid);

        /// <summary>Finishes a swap whose advanced properties were shown; returns an error message, or null.</summary>
        string CompleteSwap();

        UserControl GetAdvancedPropertiesUserControl();
    }
}
