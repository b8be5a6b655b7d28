/*
 * Names the two directions, Entry and Exit, that a vehicle movement can have.
 */
using System.Xml.Serialization;

namespace Lantedor.ParkingManagement.Models
{
    public enum Direction
    {
        Entry,
        Exit
    }
}
