namespace Lantedor.AccessControl.Domain.Entities
{
    /// <summary>A command to a zone, with the reason the zone's log keeps.</summary>
    public abstract class ZoneCommand
    {
        protected ZoneCommand(string reason)
        {
            Reason = reason;
        }

        public string Reason { get; }

        public sealed class Arm : ZoneCommand
        {
            public Arm(string reason) : base(reason)
            {
            }
        }

        public sealed class Disarm : ZoneCommand
        {
            public Disarm(string reason) : base(reason)
            {
            }
        }
    }
}
