using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Platform.Windows.Controls.ToolbarItems
{
    /// <summary>
    /// The Paste toolbar item.
    /// </summary>
    public class PasteToolbarItem : ButtonTool
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PasteToolbarItem"/> class.
        /// </summary>
        public PasteToolbarItem()
        {
            // Localized title and small icon for the paste command.
            Title = TLanguage.GetString(TID.Common.Paste);
            Icon = ImageProvider.GetImageSource(Images.SmallImage.Paste);
        }

        /// <inheritdoc />
        public override void OnClick()
        {
            base.OnClick();

            // The click is ignored while no surface editor is attached.
            if (SurfaceEditor != null)
                SurfaceEditor.PasteFromClipboard();
        }
    }
}
