namespace Lantedor.Platform.Windows.Controls.Wizards
{
    /// <summary>How one step of an entity creation ended; a warning still counts as a success.</summary>
    public enum Result
    {
        Success = 0,
        Warning,
        Failure,
    }
}
