/*
 * Carries a new Pay-By-Plate sync connection status and an optional error message to
 * ConnectionStatusChanged handlers. The message is null when none is given.
 */
using System;

namespace Lantedor.ParkingManagement.PbpSync
{
    public class ConnectionStatusChangedEventArgs : EventArgs
    {
        public string ErrorMessage { get; }
        public ConnectionStatus PbpSyncStatus { get; }

        public ConnectionStatusChangedEventArgs(ConnectionStatus pbpSyncStatus, string errorMessage = null)
        {
            PbpSyncStatus = pbpSyncStatus;
            ErrorMessage = errorMessage;
        }
    }
}
