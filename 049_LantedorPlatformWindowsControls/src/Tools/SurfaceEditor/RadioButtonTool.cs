/*
 * Finds the surface editor that the designer hosts by walking down nested ContentControl contents,
 * then caches it in SurfaceEditor. Derived tools call GetSurfaceEditor before setting the active
 * tool or the element type to create. Once the editor is cached, later calls skip the search.
 */
using System;
using Lantedor.Windows.Controls.SurfaceEditor;
using Lantedor.Windows.Controls.SurfaceEditor.Tools;
using Lantedor.Windows.Controls.SurfaceEditor.Tools.Interfaces;
using SurfaceEditor = Lantedor.Windows.Controls.SurfaceEditor.SurfaceEditor;

namespace Lantedor.Platform.Windows.Controls.Tools.SurfaceEditor
{
    public class RadioButtonTool : Tools.RadioButtonTool
    {
        protected Lantedor.Windows.Controls.SurfaceEditor.SurfaceEditor GetSurfaceEditor()
        {
            // Returns null whenever the designer or its surface editor host is missing, even if an
            // editor was cached earlier.
            if (Designer != null && Designer.SurfaceEditor != null)
            {
                if (SurfaceEditor == null)
                {
                    Type seType = typeof(Lantedor.Windows.Controls.SurfaceEditor.SurfaceEditor);

                    var contentControl = Designer.SurfaceEditor.Content as System.Windows.Controls.ContentControl;
                    bool end = false;

                    while (!end)
                    {
                        // The walk ends here once the current level isn't a ContentControl; at
                        // that point only the host's direct content is checked.
                        if (contentControl == null)
                        {
                            //In somes case, we can have the SurfaceEditor directly as content.
                            if (Designer.SurfaceEditor.Content is Lantedor.Windows.Controls.SurfaceEditor.SurfaceEditor)
                            {
                                SurfaceEditor = Designer.SurfaceEditor.Content as Lantedor.Windows.Controls.SurfaceEditor.SurfaceEditor;
                                return SurfaceEditor;
                            }

                            end = true;
                        }
                        else
                        {
                            var parentContent = contentControl.Content;
                            if (parentContent != null)
                            {
                                var objectType = parentContent.GetType();
                                // Matches SurfaceEditor or any type derived from it. Example: the
                                // host's content A holds B, and B holds the editor; A's content B
                                // fails this test, so the loop descends into B and returns B's
                                // content.
                                if (seType.IsAssignableFrom(objectType) || (objectType.IsSubclassOf(seType)))
                                {
                                    SurfaceEditor = parentContent as Lantedor.Windows.Controls.SurfaceEditor.SurfaceEditor;
                                    return SurfaceEditor;
                                }
                            }
                            contentControl = parentContent as System.Windows.Controls.ContentControl;
                        }
                    }
                }

                // Reached with the cached editor, or with null when the walk found none.
                return SurfaceEditor;
            }

            return null;
        }
    }
}
