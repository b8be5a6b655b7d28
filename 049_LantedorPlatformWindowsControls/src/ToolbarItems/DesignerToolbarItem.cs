using Lantedor.Windows.Controls.SurfaceEditor;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.ToolbarItems
{
    /// <summary>
    /// Base tool bar item for designers.
    /// </summary>
    public class DesignerToolbarItem : ContentControl
    {
        /// <summary>
        /// Gets the SurfaceEditor property. Provides a reference to the designer's surface editor control.
        /// </summary>
        public SurfaceEditor SurfaceEditor
        {
            // Assigned only through Initialize(SurfaceEditor); null before that.
            get;
            private set;
        }

        /// <summary>
        /// Initializes the <see cref="DesignerToolbarItem"/> class.
        /// </summary>
        static DesignerToolbarItem()
        {
            // Makes the theme style keyed to this type apply instead of the ContentControl style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DesignerToolbarItem), new FrameworkPropertyMetadata(typeof(DesignerToolbarItem)));
        }

        /// <summary>
        /// Initializes this instance. User overriding this method should call the base implementation.
        /// </summary>
        public virtual void Initialize()
        {
        }

        /// <summary>
        /// Is called when the toolbar item is being initialized.
        /// </summary>
        /// <param name="surfaceEditor">The owner surface editor.</param>
        public void Initialize(SurfaceEditor surfaceEditor)
        {
            // The editor is stored before the virtual Initialize runs, so overrides can already
            // use SurfaceEditor.
            SurfaceEditor = surfaceEditor;
            Initialize();
        }
    }
}
