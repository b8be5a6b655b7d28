// Written from its callers in 045 (the plate of a read).
namespace Lantedor.Synergis.Routables.Events
{
    /// <summary>A plate as the camera read it: its characters and its state (issuing region).</summary>
    public class LprPlate
    {
        public string Value { get; set; }
        public string State { get; set; }
    }
}
