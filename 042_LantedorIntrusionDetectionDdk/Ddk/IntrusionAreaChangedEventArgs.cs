namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>A change of an intrusion area, raised from the panel's processing thread.</summary>
    public class IntrusionAreaChangedEventArgs : DdkEventArgs
    {
    }
}
