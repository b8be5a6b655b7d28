using System;

namespace Lantedor.Data
{
    /// <summary>A SQL command that kept failing; the command text and the last failure travel with it.</summary>
    public class SqlCommandException : Exception
    {
        public SqlCommandException(string commandText, Exception innerException)
            : base("The SQL command failed: " + commandText, innerException)
        {
            CommandText = commandText;
        }

        public string CommandText { get; private set; }
    }
}
