/*
 * Subclasses supply only FieldCount, GetValue and Read; every typed getter casts GetValue, so the
 * value must already be of the requested type or the cast throws. Column names are synthesized as
 * Column plus the index, and GetOrdinal parses them back. The reader has one result set and no
 * schema table, and Close simply calls Dispose.
 */
using System;
using System.Data;

namespace Lantedor.Data.BulkTable
{
    /// <summary>
    /// The rows a bulk table is filled with, read forward once by SqlBulkCopy: a subclass gives
    /// <see cref="Read"/>, <see cref="GetValue"/> and <see cref="FieldCount"/>; the rest of
    /// IDataReader follows from them.
    /// </summary>
    public abstract class BulkTableDataReader : IDataReader
    {
        public abstract int FieldCount { get; }

        public abstract object GetValue(int i);

        public abstract bool Read();

        public virtual void Dispose()
        {
        }

        public object this[int i] => GetValue(i);
        public object this[string name] => GetValue(GetOrdinal(name));
        public int Depth => 0;
        /// <summary>
        /// Always reports open, even after Close.
        /// </summary>
        public bool IsClosed => false;
        public int RecordsAffected => -1;

        public void Close()
        {
            Dispose();
        }

        public DataTable GetSchemaTable() => null;
        public bool NextResult() => false;
        public bool GetBoolean(int i) => (bool)GetValue(i);
        public byte GetByte(int i) => (byte)GetValue(i);
        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length) => throw new NotSupportedException();
        public char GetChar(int i) => (char)GetValue(i);
        public long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length) => throw new NotSupportedException();
        public IDataReader GetData(int i) => throw new NotSupportedException();
        public string GetDataTypeName(int i) => GetFieldType(i).Name;
        public DateTime GetDateTime(int i) => (DateTime)GetValue(i);
        public decimal GetDecimal(int i) => (decimal)GetValue(i);
        public double GetDouble(int i) => (double)GetValue(i);
        /// <summary>
        /// Taken from the current row's value, so it reflects that row; a null value gives object.
        /// </summary>
        public Type GetFieldType(int i) => GetValue(i)?.GetType() ?? typeof(object);
        public float GetFloat(int i) => (float)GetValue(i);
        public Guid GetGuid(int i) => (Guid)GetValue(i);
        public short GetInt16(int i) => (short)GetValue(i);
        public int GetInt32(int i) => (int)GetValue(i);
        public long GetInt64(int i) => (long)GetValue(i);
        public string GetName(int i) => "Column" + i;
        /// <summary>
        /// The inverse of GetName: Column2 gives 2. Any other name throws from Substring or
        /// int.Parse.
        /// </summary>
        public int GetOrdinal(string name) => int.Parse(name.Substring("Column".Length));
        public string GetString(int i) => (string)GetValue(i);

        /// <summary>
        /// Copies at most the array's length: with 1 field and a 3-slot array, only values[0] is
        /// filled and 1 is returned.
        /// </summary>
        public int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < n; i++)
                values[i] = GetValue(i);
            return n;
        }

        /// <summary>
        /// Treats both null and DBNull as database null, reading the value twice.
        /// </summary>
        public bool IsDBNull(int i) => GetValue(i) == null || GetValue(i) is DBNull;
    }
}
