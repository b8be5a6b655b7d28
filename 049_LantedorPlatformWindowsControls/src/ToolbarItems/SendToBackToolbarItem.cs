using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Platform.Windows.Controls.ToolbarItems
{
    /// <summary>
    /// The send to back toolbar item.
    /// </summary>
    public class SendToBackToolbarItem : ButtonTool
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SendToBackToolbarItem"/> class.
        /// </summary>
        public SendToBackToolbarItem()
        {
            // Title comes from the localized string table; the icon is a small image.
            Title = TLanguage.GetString(TID.SurfaceEditor.Reorder.ContextMenu.SendToBack);
            Icon = ImageProvider.GetImageSource(Images.SmallImage.SendBackground);
        }

        /// <inheritdoc />
        public override void OnClick()
        {
            base.OnClick();

            // The click is ignored while no surface editor is attached.
            if (SurfaceEditor != null)
                SurfaceEditor.SendToBack();
        }
    }
}
