// Written from its implementer in 049 (ConfigurationPage).
namespace Lantedor.Epsilon.Common.Interfaces.Pages
{
    /// <summary>A page of the Epsilon workspace (a task the user opens in a tab).</summary>
    public interface IPage
    {
    }
}
