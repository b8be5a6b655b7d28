namespace Lantedor.AccessControl.Common
{
    /// <summary>The state of a unit's input.</summary>
    public enum InputState
    {
        Normal,
        Active,
        Trouble,
    }
}
