using Lantedor.IntrusionDetection.Ddk;

namespace IntrusionPanelDdk
{
    /// <summary>The example panel's output (a siren relay), kept in memory.</summary>
    public class ExampleOutput : Output
    {
        public override OutputState ActiveState { get; set; }
    }
}
