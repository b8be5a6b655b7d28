using System;

namespace Lantedor.RoleManagement.Utilities.DatabaseManagement
{
    /// <summary>A notice from a database layer (an upgrade step, a failure) for the role's health.</summary>
    public class DatabaseNotificationEventArgs : EventArgs
    {
        public DatabaseNotificationEventArgs(string message, bool isError)
        {
            Message = message;
            IsError = isError;
        }

        public string Message { get; private set; }
        public bool IsError { get; private set; }
    }
}
