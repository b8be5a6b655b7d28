// TLanguage.CultureFlowDirection, written from its callers in 049 (RenamePopup, SearchDlg, SearchFieldSelectionDlg).
// TLanguage lives in Lantedor.Common, which has no WPF; the WPF flow direction is added here as a static extension.
using System.Globalization;
using System.Windows;

namespace Lantedor.Sentinel.Resources
{
    /// <summary>The flow direction of the translated user interface.</summary>
    public static class TLanguageExtensions
    {
        extension(TLanguage)
        {
            /// <summary>Gets RightToLeft for right-to-left UI cultures (Arabic, Hebrew, ...), else LeftToRight.</summary>
            public static FlowDirection CultureFlowDirection
            {
                get { return CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft ? FlowDirection.RightToLeft : FlowDirection.LeftToRight; }
            }
        }
    }
}
