/*
 * An exception type for upgrade failures, carrying a message and optionally the exception that
 * caused it.
 */
using System;

namespace Lantedor.RoleManagement.Utilities.DatabaseManagement.Upgrades
{
    public class UpgradeException : Exception
    {
        public UpgradeException(string message)
            : base(message)
        {
        }

        public UpgradeException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
