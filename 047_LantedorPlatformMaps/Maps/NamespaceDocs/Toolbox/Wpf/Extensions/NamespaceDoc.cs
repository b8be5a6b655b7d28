namespace Lantedor.Toolbox.Wpf.Extensions
{
    /// <summary>
    /// Lantedor.Toolbox.Wpf.Extensions: the map library imports the namespace without using a type of it, so it holds only this
    /// documentation class (the usual NamespaceDoc convention).
    /// </summary>
    [System.Runtime.CompilerServices.CompilerGenerated]
    internal static class NamespaceDoc
    {
    }
}
