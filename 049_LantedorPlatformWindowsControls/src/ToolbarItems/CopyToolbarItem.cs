using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Platform.Windows.Controls.ToolbarItems
{
    /// <summary>
    /// The copy toolbar item.
    /// </summary>
    public class CopyToolbarItem : ButtonTool
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CopyToolbarItem"/> class.
        /// </summary>
        public CopyToolbarItem()
        {
            // Localized title and small icon for the copy command.
            Title = TLanguage.GetString(TID.Common.Copy);
            Icon = ImageProvider.GetImageSource(Images.SmallImage.Copy);
        }

        /// <inheritdoc />
        public override void OnClick()
        {
            base.OnClick();

            // The click is ignored while no surface editor is attached.
            if (SurfaceEditor != null)
                SurfaceEditor.CopyToClipboard();
        }
    }
}
