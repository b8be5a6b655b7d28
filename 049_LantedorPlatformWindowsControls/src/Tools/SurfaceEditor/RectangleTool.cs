using System.Windows.Shapes;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Windows.Controls.SurfaceEditor;
using Lantedor.Windows.Controls.SurfaceEditor.Tools;
using Lantedor.Windows.Controls.SurfaceEditor.Tools.Interfaces;
using SurfaceEditor=Lantedor.Windows.Controls.SurfaceEditor.SurfaceEditor;

namespace Lantedor.Platform.Windows.Controls.Tools.SurfaceEditor
{
    /// <summary>
    /// Designer tool for editing rectangles onthe surface editor.
    /// </summary>
    public class RectangleTool : RadioButtonTool
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RectangleTool"/> class.
        /// </summary>
        public RectangleTool()
        {
            Title = TLanguage.GetString(TID.SurfaceEditor.Rectangle);
            Icon = ImageProvider.GetImageSource(Images.SmallImage.Rectangle);
        }

        /// <summary>
        /// Gets called when the designer tool is selected by the user.
        /// </summary>
        protected override void OnSelected()
        {
            base.OnSelected();

            var surfaceEditor = GetSurfaceEditor();
            if (surfaceEditor != null)
            {
                // The element type is set before the rectangle tool becomes active.
                surfaceEditor.CreateElementType = typeof(Rectangle);
                surfaceEditor.ActiveTool = surfaceEditor.GetTool(typeof(RectangleSurfaceEditorTool).GUID);
            }
        }

        /// <summary>
        /// Gets called when the designer tool is unselected (by the user or by the Designer).
        /// </summary>
        protected override void OnUnselected()
        {
            base.OnUnselected();

            var surfaceEditor = GetSurfaceEditor();
            // Cleared so the editor stops creating rectangles once the tool is left.
            if (surfaceEditor != null)
                surfaceEditor.CreateElementType = null;
        }

        /// <summary>
        /// Initializes this tool. This is called when the designer is initialized.
        /// User overriding this method should call this version.
        /// </summary>
        public override void Initialize()
        {
            // Registers the rectangle tool once per surface editor; the GUID check prevents
            // duplicates.
            var surfaceEditor = GetSurfaceEditor();
            if (surfaceEditor != null)
            {
    	        // Add the surface editor tool that creates rectangles
                var rectTool = surfaceEditor.GetTool(typeof(RectangleSurfaceEditorTool).GUID);
                if (rectTool == null)
                    surfaceEditor.AddTools(new RectangleSurfaceEditorTool(surfaceEditor));
            }
        }
    }
}
