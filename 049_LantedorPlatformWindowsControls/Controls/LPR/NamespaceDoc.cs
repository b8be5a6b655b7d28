namespace Lantedor.Platform.Windows.Controls.LPR
{
    // The platform's LPR (AutoVu) controls. The licence view (License/LicenseView) imports this namespace;
    // none of its types is part of this slice of the assembly: the declaration lets the using directive bind.
}
