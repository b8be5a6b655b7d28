using System;

namespace Lantedor.RoleManagement.Utilities.DatabaseManagement.Upgrades
{
    /// <summary>An upgrade step that could not be run.</summary>
    public class UpgradeException : Exception
    {
        public UpgradeException(string message) : base(message) { }
        public UpgradeException(string message, Exception inner) : base(message, inner) { }
    }
}
