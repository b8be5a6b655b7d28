using System;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Configurations
{
    /// <summary>One schedule the unit holds: its id and the daily intervals it covers.</summary>
    public class ScheduleDescriptions
    {
        public Guid Schedule { get; set; }

        public int Id { get; set; }

        public string Intervals { get; set; }
    }
}
