/*
 * Disposable violation hotlist updater whose only own member is Start.
 */
using System;

namespace Lantedor.ParkingManagement.Services
{
    public interface IViolationHotlistUpdater : IDisposable
    {
        void Start();
    }
}
