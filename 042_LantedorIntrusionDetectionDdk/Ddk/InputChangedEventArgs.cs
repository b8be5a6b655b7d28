namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>A change of an input, raised from the panel's processing thread.</summary>
    public class InputChangedEventArgs : DdkEventArgs
    {
    }
}
