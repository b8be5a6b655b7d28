namespace Lantedor.Sdk.Intrusion
{
    /// <summary>An intrusion alarm panel as the platform sees it; the driver kit's AlarmPanel is one.</summary>
    public interface IAlarmPanel
    {
    }
}
