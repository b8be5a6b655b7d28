namespace Lantedor.IntrusionDetection.Interfaces
{
    /// <summary>A plug-in control that edits a piece of a panel's settings XML.</summary>
    public interface IXSettingsControl
    {
    }
}
