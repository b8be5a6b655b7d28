namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>One finding of a panel's diagnostic.</summary>
    public class IntrusionUnitDiagnosticItem
    {
    }
}
