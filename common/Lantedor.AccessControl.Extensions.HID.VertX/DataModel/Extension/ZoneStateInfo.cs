namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Extension
{
    /// <summary>A zone's five IO linker events (by message id) and the state the last of them set.</summary>
    public class ZoneStateInfo
    {
        public string NormalEventId { get; set; }
        public string ActiveEventId { get; set; }
        public string TroubleEventId { get; set; }
        public string ArmedEventId { get; set; }
        public string DisarmedEventId { get; set; }

        public ZoneState State { get; set; }

        /// <summary>The state the event of that message id sets; Unknown for a message not the zone's.</summary>
        public ZoneState StateOf(string messageId)
        {
            if (messageId == NormalEventId) return ZoneState.Normal;
            if (messageId == ActiveEventId) return ZoneState.Active;
            if (messageId == TroubleEventId) return ZoneState.Trouble;
            if (messageId == ArmedEventId) return ZoneState.Armed;
            if (messageId == DisarmedEventId) return ZoneState.Disarmed;
            return ZoneState.Unknown;
        }
    }
}
