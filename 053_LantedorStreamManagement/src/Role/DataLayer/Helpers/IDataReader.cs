using System;
using System.Net;

namespace Lantedor.StreamManagement.Role.DataLayer.Helpers
{
    /// <summary>
    /// Defines methods that must be used to get values from a IDataReader
    /// </summary>
    public interface IDataReader
    {
        /// <summary>
        /// Gets a boolean
        /// </summary>
        /// <param name="index">Get the value located at the column index</param>
        bool GetBoolean(int index);

        /// <summary>
        /// Gets a byte
        /// </summary>
        /// <param name="index">Get the value located at the column index</param>
        byte GetByte(int index);

        /// <summary>
        /// Gets a int16
        /// </summary>
        /// <param name="index">Get the value located at the column index</param>
        short GetInt16(int index);

        /// <summary>
        /// Gets an int32
        /// </summary>
        /// <param name="index">Get the value located at the column index</param>
        int GetInt32(int index);

        /// <summary>
        /// Gets a long
        /// </summary>
        /// <param name="index">Get the value located at the column index</param>
        long GetInt64(int index);

        /// <summary>
        /// Gets a string
        /// </summary>
        /// <param name="index">Get the value located at the column index</param>
        string GetString(int index);

        /// <summary>
        /// Gets a guid
        /// </summary>
        /// <param name="index">Get the value located at the column index</param>
        Guid GetGuid(int index);

        /// <summary>
        /// Gets a Nullable Guid
        /// </summary>
        /// <param name="index">Get the value located at the column index</param>
        Guid? GetNullableGuid(int index);

        /// <summary>
        /// Gets an ip address
        /// </summary>
        /// <param name="index">Get the value located at the column index</param>
        IPAddress GetIpAddress(int index);

        /// <summary>
        /// Gets a nullable int 32
        /// </summary>
        /// <param name="index">Get the value located at the column index</param>
        int? GetNullableInt32(int index);

        /// <summary>
        /// Gets a DateTime
        /// </summary>
        /// <param name="index">Get the value located at the column index</param>
        DateTime GetDateTime(int index);

        /// <summary>
        /// Gets a nullable DateTime
        /// </summary>
        /// <param name="index">Get the value located at the column index</param>
        DateTime? GetNullableDateTime(int index);

        /// <summary>
        /// Gets a decimal
        /// </summary>
        /// <param name="index">Get the value located at the column index</param>
        decimal GetDecimal(int index);
    }
}
