namespace Lantedor.Synergis.Common.Interfaces
{
    /// <summary>A description carried as a resource template and its parameters (what <see cref="Lantedor.Directory.Proxy.Helpers.DescriptionHelper"/> is); 043's activity trails take it.</summary>
    public interface IDescriptionHelper
    {
        int Template { get; }
    }
}
