using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Platform.Windows.Controls.ToolbarItems
{
    /// <summary>
    /// The 'Bring To Front' toolbar item.
    /// </summary>
    public class BringToFrontToolbarItem : ButtonTool
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BringToFrontToolbarItem"/> class.
        /// </summary>
        public BringToFrontToolbarItem()
        {
            // Title comes from the localized string table; the icon is a small image.
            Title = TLanguage.GetString(TID.SurfaceEditor.Reorder.ContextMenu.BringToFront);
            Icon = ImageProvider.GetImageSource(Images.SmallImage.BringForeground);
        }

        /// <inheritdoc />
        public override void OnClick()
        {
            base.OnClick();

            // The click is ignored while no surface editor is attached.
            if (SurfaceEditor != null)
                SurfaceEditor.BringToFront();
        }
    }
}
