/*
 * Converts rows of the AutoVu reads table into Vehicle models. It also reads and writes an
 * internal read id kept in an extra column, whose name comes from ReadsTableExtension.
 * SetInternalId adds that column on first use, so InternalId works only on rows whose table
 * already has it.
 */
using System;
using Lantedor.ParkingManagement.Models;
using Lantedor.Sentinel.Common.DataSet;

namespace Lantedor.ParkingManagement.Extensions
{
    /// <summary>
    /// Extensions of Read Row
    /// </summary>
    public static class ReadsRowExtension
    {
        /// <summary>
        /// convert ReadsRow to Vehicle
        /// </summary>
        /// <param name="read">ReadsRow to convert</param>
        /// <returns>Vehicle converted from ReadsRow</returns>
        public static Vehicle ToVehicle(this AutoVuDataSet.ReadsRow read)
        {
            // Null unit ids become Guid.Empty and null thumbnails become empty arrays, so the
            // Vehicle never holds null in these fields.
            return new Vehicle
            {
                Id = read.ReadId,
                InternalId = read.InternalId(),
                DeviceId = read.LprCameraDeviceId,
                UnitId = read.IsUnitIdNull() ? Guid.Empty : read.UnitId,
                PlateNumber = read.Plate,
                PlateState = read.PlateState,
                TimestampUtc = read.TimestampUtc,
                ImportedTimestampUtc = read.TimestampUtcImported,
                ContextThumbnailImage = read.IsContextThumbnailImageNull() ? new byte[0] : read.ContextThumbnailImage,
                LprThumbnailImage = read.IsLprThumbnailImageNull() ? new byte[0] : read.LprThumbnailImage
            };
        }

        public static long InternalId(this AutoVuDataSet.ReadsRow read)
        {
            // The unboxing cast throws if the cell holds DBNull, as a row does when the column was
            // added but its own id was never set.
            return (long) read[ReadsTableExtension.InternalReadIdColumn];
        }

        public static void SetInternalId(this AutoVuDataSet.ReadsRow read, long internalReadId)
        {
            // The column is added to the whole table, so every other row gets a DBNull cell until
            // its own id is set.
            if (!read.Table.Columns.Contains(ReadsTableExtension.InternalReadIdColumn))
            {
                read.Table.Columns.Add(ReadsTableExtension.InternalReadIdColumn, typeof(long));
            }

            read[ReadsTableExtension.InternalReadIdColumn] = internalReadId;
        }
    }
}
