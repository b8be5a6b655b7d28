using System;
using System.Runtime.InteropServices;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Windows.Controls.SurfaceEditor;

namespace Lantedor.Platform.Windows.Controls.Tools.SurfaceEditor
{
    /// <summary>
    /// Designer tool for editing ellipse onthe surface editor.
    /// </summary>
    public class EllipseTool : RadioButtonTool
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EllipseTool"/> class.
        /// </summary>
        public EllipseTool()
        {
            Title = TLanguage.GetString(TID.SurfaceEditor.Ellipse);
            Icon = ImageProvider.GetImageSource(Images.SmallImage.Ellipse);
        }

        /// <summary>
        /// Gets called when the designer tool is selected by the user.
        /// </summary>
        protected override void OnSelected()
        {
            base.OnSelected();

            var surfaceEditor = GetSurfaceEditor();
            // Looked up by Type.GUID, which takes its value from the Guid attribute on the nested
            // tool class below.
            if (surfaceEditor != null)
                surfaceEditor.ActiveTool = surfaceEditor.GetTool(typeof(EllipseSurfaceEditorTool).GUID);
        }

        /// <summary>
        /// Gets called when the designer tool is unselected (by the user or by the Designer).
        /// </summary>
        protected override void OnUnselected()
        {
            base.OnUnselected();

            var surfaceEditor = GetSurfaceEditor();
            if (surfaceEditor != null)
                surfaceEditor.CreateElementType = null;
        }

        /// <summary>
        /// Initializes this tool. This is called when the designer is initialized.
        /// User overriding this method should call this version.
        /// </summary>
        public override void Initialize()
        {
            // Registers the ellipse tool once per surface editor. The GUID check keeps repeated
            // Initialize calls from adding duplicates.
            var surfaceEditor = GetSurfaceEditor();
            if (surfaceEditor != null)
            {
    	        // Add the surface editor tool that creates ellipses
                var ellipseTool = surfaceEditor.GetTool(typeof(EllipseSurfaceEditorTool).GUID);
                if (ellipseTool == null)
                    surfaceEditor.AddTools(new EllipseSurfaceEditorTool(surfaceEditor));
            }
        }

        /// <summary>
        /// This GUID is the lookup key used by GetTool, so it must stay unique among the editor's
        /// tools.
        /// </summary>
        [Guid("31E40B41-0CDF-4BE7-8F14-60EA437C4E8C")]
        class EllipseSurfaceEditorTool : Lantedor.Windows.Controls.SurfaceEditor.Tools.RectangleSurfaceEditorTool
        {
            public EllipseSurfaceEditorTool(Lantedor.Windows.Controls.SurfaceEditor.SurfaceEditor owner)
                : base(owner)
            {
            }

            /// <summary>
            /// Keeps the rectangle tool's drag behaviour but creates an Ellipse.
            /// </summary>
            public override Type ToolItemType => typeof(System.Windows.Shapes.Ellipse);
        }
    }
}
