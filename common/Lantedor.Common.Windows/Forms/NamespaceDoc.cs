namespace Lantedor.Windows.Forms
{
    /// <summary>
    /// Lantedor.Windows.Forms: the platform's helpers for Windows Forms interop. 049's
    /// AccessRightBrowserItem and ConfigurationPage import the namespace without using a type of it,
    /// so it holds only this documentation class (the usual NamespaceDoc convention).
    /// </summary>
    [System.Runtime.CompilerServices.CompilerGenerated]
    internal static class NamespaceDoc
    {
    }
}
