/*
 * Asynchronously dispatches a platform Action and reports the outcome as a bool; the dispatcher
 * itself is disposable.
 */
using Lantedor.Synergis.Routables.Actions;
using System;
using System.Threading.Tasks;

namespace Lantedor.ParkingManagement.Services
{
    public interface IActionDispatcher : IDisposable
    {
        Task<bool> DispatchAsync(Lantedor.Synergis.Routables.Actions.Action action);
    }
}
