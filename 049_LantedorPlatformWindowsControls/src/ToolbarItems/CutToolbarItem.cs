using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.ToolbarItems
{
    /// <summary>
    /// The cut toolbar item.
    /// </summary>
    public class CutToolbarItem : ButtonTool
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CutToolbarItem"/> class.
        /// </summary>
        public CutToolbarItem()
        {
            // Localized title and small icon for the cut command.
            Title = TLanguage.GetString(TID.Common.Cut);
            Icon = ImageProvider.GetImageSource(Images.SmallImage.Cut);
        }

        /// <inheritdoc />
        public override void OnClick()
        {
            base.OnClick();

            // The click is ignored while no surface editor is attached.
            if (SurfaceEditor != null)
                SurfaceEditor.CutToClipboard();
        }
    }
}
