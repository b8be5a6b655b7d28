/*
 * Pairs a numeric main event type with a numeric sub type.
 */
namespace Lantedor.ParkingManagement.Database.Domain.Model
{
    public class EventTypeDescription
    {
        public int MainType { get; set; }

        public int SubType { get; set; }
    }
}
