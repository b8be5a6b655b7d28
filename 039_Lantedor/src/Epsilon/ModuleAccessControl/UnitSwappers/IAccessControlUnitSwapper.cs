using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Epsilon.ModuleAccessControl.UnitSwappers
{
  /// <summary>
  /// Defines an IAccessControlUnitSwapper
  /// </summary>
  public interface IAccessControlUnitSwapper
  {
    /// <summary>
    /// Performs the swap of the units
    /// </summary>
    /// <param name="proxy">The datastore proxy</param>
    /// <param name="sourceUnit">The source unit that will be affected</param>
    /// <param name="destinationUnit">The destination unit the source unit will be swapped with</param>
    void SwapUnit(IDatastoreProxy proxy, IBOAccessControlUnit sourceUnit, IBOAccessControlUnit destinationUnit);
  }
}
