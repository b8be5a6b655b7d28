namespace Platform.Interfaces.UI.Pages
{
    /// <summary>A page of an entity's configuration in the Config Tool (a tab of its properties).</summary>
    public interface IEntityConfigurationPage
    {
    }
}
