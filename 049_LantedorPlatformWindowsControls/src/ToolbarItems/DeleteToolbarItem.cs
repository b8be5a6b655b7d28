using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Platform.Windows.Controls.ToolbarItems
{
    /// <summary>
    /// The delete toolbar item.
    /// </summary>
    public class DeleteToolbarItem : ButtonTool
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeleteToolbarItem"/> class.
        /// </summary>
        public DeleteToolbarItem()
        {
            // Localized title and trash icon for the delete command.
            Title = TLanguage.GetString(TID.Common.Delete);
            Icon = ImageProvider.GetImageSource(Images.SmallImage.Trash);
        }

        /// <inheritdoc />
        public override void OnClick()
        {
            base.OnClick();

            // The click is ignored while no surface editor is attached.
            if (SurfaceEditor != null)
                SurfaceEditor.DeleteSelectedItem();
        }
    }
}
