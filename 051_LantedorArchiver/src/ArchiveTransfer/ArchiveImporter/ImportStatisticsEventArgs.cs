/*
 * Event payload with an import's progress snapshot (completion percentage, current bit rate, data
 * size), all still settable after construction.
 */
using System;
using Lantedor.Network;

namespace Lantedor.Archiver.ArchiveTransfer.ArchiveImporter
{
    public class ImportStatisticsEventArgs : EventArgs
    {
        public ImportStatisticsEventArgs( double percentage, BitRate bitrate, long dataSize )
        {
            Percentage = percentage;
            Bitrate = bitrate;
            DataSize = dataSize;
        }

        public BitRate Bitrate { get; set; }
        public long    DataSize { get; set; }
        public double  Percentage { get; set; }
    }
}
