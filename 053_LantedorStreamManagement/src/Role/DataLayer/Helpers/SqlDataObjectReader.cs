/*
 * Wraps a SqlDataReader and turns SQL NULL into fixed defaults instead of throwing: false, 0,
 * Guid.Empty, IPAddress.None, an empty string, DateTime.MinValue or 0M. The GetNullable getters
 * return null instead. Each getter checks IsDBNull on the given column index before reading it,
 * and DataReader must be set before any getter is called.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Net;

namespace Lantedor.StreamManagement.Role.DataLayer.Helpers
{
    internal class SqlDataObjectReader : IDataReader
    {
        public SqlDataObjectReader(SqlDataReader reader)
        {
            DataReader = reader;
        }

        /// <summary>
        /// Leaves DataReader null, so any getter called before the property is assigned throws
        /// NullReferenceException.
        /// </summary>
        public SqlDataObjectReader()
            : this(null)
        {
        }

        public SqlDataReader DataReader
        {
            private get; set;
        }

        public bool GetBoolean(int index)
        {
            if (DataReader.IsDBNull(index))
                return false;
            return DataReader.GetBoolean(index);
        }

        public byte GetByte(int index)
        {
            if (DataReader.IsDBNull(index))
                return 0;
            return DataReader.GetByte(index);
        }

        public Guid GetGuid(int index)
        {
            // A NULL column and a stored empty Guid read the same here; use GetNullableGuid when
            // they must be told apart.
            if (DataReader.IsDBNull(index))
                return Guid.Empty;
            return DataReader.GetGuid(index);
        }

        public Guid? GetNullableGuid(int index)
        {
            if (DataReader.IsDBNull(index))
                return null;
            return DataReader.GetGuid(index);
        }

        public Int16 GetInt16(int index)
        {
            if (DataReader.IsDBNull(index))
                return 0;
            return DataReader.GetInt16(index);
        }

        public int GetInt32(int index)
        {
            if (DataReader.IsDBNull(index))
                return 0;
            return DataReader.GetInt32(index);
        }

        public Int32? GetNullableInt32(int index)
        {
            if (DataReader.IsDBNull(index))
                return null;
            return DataReader.GetInt32(index);
        }

        public long GetInt64(int index)
        {
            if (DataReader.IsDBNull(index))
                return 0;
            return DataReader.GetInt64(index);
        }

        public IPAddress GetIpAddress(int index)
        {
            if (DataReader.IsDBNull(index))
                return IPAddress.None;
            // The address is stored as text and parsed, so text that is not a valid address makes
            // IPAddress.Parse throw FormatException.
            return IPAddress.Parse(DataReader.GetString(index));
        }

        public string GetString(int index)
        {
            if (DataReader.IsDBNull(index))
                return string.Empty;
            // Trailing spaces are removed, so a char(10) value 'abc' padded to ten characters
            // comes back as 'abc'.
            return DataReader.GetString(index).TrimEnd();
        }

        public DateTime GetDateTime(int index)
        {
            if (DataReader.IsDBNull(index))
                return DateTime.MinValue;
            // DateTime.MinValue stands for NULL here; GetNullableDateTime keeps the two apart.
            return DataReader.GetDateTime(index);
        }

        public DateTime? GetNullableDateTime(int index)
        {
            if (DataReader.IsDBNull(index))
                return null;
            return DataReader.GetDateTime(index);
        }

        public decimal GetDecimal(int index)
        {
            if (DataReader.IsDBNull(index))
                return 0M;
            return DataReader.GetDecimal(index);
        }
    }
}
