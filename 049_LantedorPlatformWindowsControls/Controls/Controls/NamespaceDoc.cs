namespace Lantedor.Platform.Windows.Controls.Controls
{
    /// <summary>
    /// Lantedor.Platform.Windows.Controls.Controls: the code imports the namespace without using a type of it, so it holds only this documentation
    /// class (the usual NamespaceDoc convention).
    /// </summary>
    [System.Runtime.CompilerServices.CompilerGenerated]
    internal static class NamespaceDoc
    {
    }
}
