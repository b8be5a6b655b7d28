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

        /// <summary>The entity (an archiver agent) whose database the notice is about; read by 051's bridge.</summary>
        public Guid SourceEntity { get; set; }

        /// <summary>The notice's text, under the name 051's bridge reads.</summary>
        public string Notification { get { return Message; } }
    }
}
