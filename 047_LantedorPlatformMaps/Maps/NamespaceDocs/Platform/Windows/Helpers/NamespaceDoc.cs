namespace Lantedor.Platform.Windows.Helpers
{
    /// <summary>
    /// Lantedor.Platform.Windows.Helpers: the map library imports the namespace without using a type of it, so it holds only this
    /// documentation class (the usual NamespaceDoc convention).
    /// </summary>
    [System.Runtime.CompilerServices.CompilerGenerated]
    internal static class NamespaceDoc
    {
    }
}
