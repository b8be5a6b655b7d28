// Written from its callers in 054 (the transfer group's schedule): when a transfer group runs, as its XML keeps it.
using System;

namespace Lantedor.VideoSurveillance.BusinessObjects
{
    public class TransferGroupScheduleXml
    {
        public bool Enabled { get; set; }
        /// <summary>True when the group runs once, at StartTime.</summary>
        public bool OnlyOnce { get; set; }
        public DateTime StartTime { get; set; }
        /// <summary>How long a run lasts, in minutes.</summary>
        public int Duration { get; set; }
        /// <summary>How often the group runs, in minutes.</summary>
        public int Frequency { get; set; }
        /// <summary>True when the group runs as its source connects.</summary>
        public bool OnConnection { get; set; }
        public int OnConnectionWaitTime { get; set; }
        public bool UseDaysOfWeek { get; set; }
        public bool Sunday { get; set; }
        public bool Monday { get; set; }
        public bool Tuesday { get; set; }
        public bool Wednesday { get; set; }
        public bool Thursday { get; set; }
        public bool Friday { get; set; }
        public bool Saturday { get; set; }

        public TransferGroupScheduleXml()
        {
        }

        /// <summary>A copy of <paramref name="other"/>.</summary>
        public TransferGroupScheduleXml(TransferGroupScheduleXml other)
        {
            foreach (var property in typeof(TransferGroupScheduleXml).GetProperties())
                property.SetValue(this, property.GetValue(other));
        }
    }
}
