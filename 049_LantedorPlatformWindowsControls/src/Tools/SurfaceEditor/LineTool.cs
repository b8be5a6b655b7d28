using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Windows.Controls.SurfaceEditor;
using Lantedor.Windows.Controls.SurfaceEditor.Tools;
using Lantedor.Windows.Controls.SurfaceEditor.Tools.Interfaces;

namespace Lantedor.Platform.Windows.Controls.Tools.SurfaceEditor
{
    /// <summary>
    /// Designer tool for editing lines onthe surface editor.
    /// </summary>
    public class LineTool : RadioButtonTool
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LineTool"/> class.
        /// </summary>
        public LineTool()
        {
            Title = TLanguage.GetString(TID.SurfaceEditor.Line);
            Icon = ImageProvider.GetImageSource(Images.SmallImage.LineShape);
        }

        /// <summary>
        /// Gets called when the designer tool is selected by the user.
        /// </summary>
        protected override void OnSelected()
        {
            // Activates the line editor tool by its type GUID. CreateElementType is left unchanged
            // here.
            base.OnSelected();

            // Null when there is no designer or no surface editor was found; the tool then does
            // nothing.
            var surfaceEditor = GetSurfaceEditor();
            if (surfaceEditor != null)
                surfaceEditor.ActiveTool = surfaceEditor.GetTool(typeof(Lantedor.Windows.Controls.SurfaceEditor.Tools.LineSurfaceEditorTool).GUID);
        }

        /// <summary>
        /// Gets called when the designer tool is unselected (by the user or by the Designer).
        /// </summary>
        protected override void OnUnselected()
        {
            base.OnUnselected();

            // Clearing the element type stops the editor from creating lines after the tool is
            // left.
            var surfaceEditor = GetSurfaceEditor();
            if (surfaceEditor != null)
                surfaceEditor.CreateElementType = null;
        }
    }
}
