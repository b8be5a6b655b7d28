/*
 * Bit flags naming which parking data kinds are exported; values combine.
 */
using System;

namespace Lantedor.ParkingManagement.Configuration
{
    [Flags]
    public enum ParkingExportType
    {
        None = 0,
        Occupancy = 1,
        Violations = 2,
        SessionCompleted = 4
    }
}
