/*
 * Disposable occupancy recorder whose only own member is Start.
 */
using System;

namespace Lantedor.ParkingManagement.Services
{
    public interface IOccupancyRecorder : IDisposable
    {
        void Start();
    }
}
