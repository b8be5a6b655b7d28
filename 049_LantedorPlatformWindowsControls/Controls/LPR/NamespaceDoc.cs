namespace Lantedor.Platform.Windows.Controls.LPR
{
    /// <summary>
    /// The platform's LPR (AutoVu) controls. The licence view (License/LicenseView) imports this namespace;
    /// none of its types is part of this slice of the assembly, so this class only documents the namespace.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
