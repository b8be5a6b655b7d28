using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Workspace;

namespace Lantedor.Platform.Windows.Controls.Tools
{
    /// <summary>
    /// Base of the tools and command buttons of a <see cref="Designer"/>.
    /// </summary>
    public class DesignerTool : Control
    {
        /// <summary>
        /// Identifies the Title property.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(DesignerTool));

        /// <summary>
        /// Identifies the Icon property.
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(ImageSource), typeof(DesignerTool));

        /// <summary>
        /// Makes the theme style keyed to this type apply instead of the Control style.
        /// </summary>
        static DesignerTool()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DesignerTool), new FrameworkPropertyMetadata(typeof(DesignerTool)));
        }

        /// <summary>
        /// Gets or sets the title of the tool.
        /// </summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the icon of the tool.
        /// </summary>
        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        /// <summary>
        /// Gets the surface editor the tool works on; null until it is given or found.
        /// </summary>
        public Lantedor.Windows.Controls.SurfaceEditor.SurfaceEditor SurfaceEditor { get; protected set; }

        /// <summary>
        /// The designer using this tool; null until Initialize(workspace, designer) is called.
        /// </summary>
        protected Designer Designer { get; private set; }

        /// <summary>
        /// Initializes this tool. This is called when the designer is initialized.
        /// User overriding this method should call this version.
        /// </summary>
        public virtual void Initialize()
        {
        }

        /// <summary>
        /// Initializes this tool for a designer.
        /// </summary>
        /// <param name="workspace">The Security Center workspace.</param>
        /// <param name="designer">The designer using this tool.</param>
        public void Initialize(IWorkspace workspace, Designer designer)
        {
            // The designer is stored before the virtual Initialize runs, so overrides can use it.
            Designer = designer;
            Initialize();
        }

        /// <summary>Initializes this tool for a designer and the surface editor it works on.</summary>
        public void Initialize(IWorkspace workspace, Designer designer, Lantedor.Windows.Controls.SurfaceEditor.SurfaceEditor surfaceEditor)
        {
            SurfaceEditor = surfaceEditor;
            Initialize(workspace, designer);
        }

        /// <summary>Initializes this tool (a toolbar item) for the surface editor it works on.</summary>
        public void Initialize(Lantedor.Windows.Controls.SurfaceEditor.SurfaceEditor surfaceEditor)
        {
            SurfaceEditor = surfaceEditor;
            Initialize();
        }
    }
}
