using Lantedor.Platform.Windows.Controls.Tools;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Windows.Controls.SurfaceEditor;
using Lantedor.Windows.Controls.SurfaceEditor.Tools;
using Lantedor.Windows.Controls.SurfaceEditor.Tools.Interfaces;

namespace Lantedor.Platform.Windows.Controls.Tools.SurfaceEditor
{
    /// <summary>
    /// Designer tool for selecting elements on the surface editor.
    /// </summary>
    public sealed class SelectTool : RadioButtonTool
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SelectTool"/> class.
        /// </summary>
        public SelectTool()
        {
            Title = TLanguage.GetString(TID.SurfaceEditor.Select);
            Icon = ImageProvider.GetImageSource(Images.SmallImage.Arrow);
        }

        /// <summary>
        /// Gets called when the designer tool is selected by the user.
        /// </summary>
        protected override void OnSelected()
        {
            base.OnSelected();

            // Only CreateElementType is cleared; ActiveTool keeps whatever tool was last set.
            var surfaceEditor = GetSurfaceEditor();
            if (surfaceEditor != null)
            {
                surfaceEditor.CreateElementType = null;
            }
        }
    }
}
