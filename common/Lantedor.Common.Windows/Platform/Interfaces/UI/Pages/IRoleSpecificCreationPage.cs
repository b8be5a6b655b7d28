namespace Platform.Interfaces.UI.Pages
{
    /// <summary>The page the Config Tool shows, instead of its own, when a role of a type is added.</summary>
    public interface IRoleSpecificCreationPage
    {
    }
}
