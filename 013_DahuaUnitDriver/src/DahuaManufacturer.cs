/*
 * Lists the two device brands the driver tells apart.
 */
namespace DahuaUnitDriver
{
  public enum DahuaManufacturer
  {
    Dahua,
    Intelbras
  }
}
