/*
 * Declares a disposable connection that validates a plate's permit, given the plate state, the
 * permit id and a default expiration, and that can be cancelled. It also offers open, ping and
 * activate-matching calls. Unknown is the zero value of ConnectionStatus, and
 * ConnectionStatusChanged raises each change of status.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.Synergis.Common.XmlBusinessObjects.AutoVu;

namespace Lantedor.ParkingManagement.PbpSync
{
    public enum ConnectionStatus
    {
        Unknown = 0,
        Disconnected,
        Connected
    }

    public interface IPbpSyncConnection : IDisposable
    {
        Task<PbpPermitValidationResult> ValidatePermitAsync(string plateNumber, string plateState,
            Guid permitId,
            DateTime defaultExpiration, CancellationToken ct);

        event EventHandler<ConnectionStatusChangedEventArgs> ConnectionStatusChanged;

        ConnectionStatus ConnectionStatus { get; }

        Task OpenAsync();

        Task<bool> ActivateMatchingAsync();

        Task<bool> PingAsync();
    }
}
