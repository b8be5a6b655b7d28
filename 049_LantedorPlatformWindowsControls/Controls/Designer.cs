using System.Windows;
using System.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Tools;

namespace Lantedor.Platform.Windows.Controls
{
    /// <summary>
    /// An editor page: its content is the surface being designed, beside it are the designer's tools (one of them
    /// selected at a time) and, when an entity browser is pinned, the browser's content.
    /// </summary>
    public class Designer : ContentControl
    {
        /// <summary>
        /// Identifies the BrowserContent property.
        /// </summary>
        public static readonly DependencyProperty BrowserContentProperty = DependencyProperty.Register("BrowserContent", typeof(object), typeof(Designer));

        /// <summary>
        /// Identifies the SelectedTool property.
        /// </summary>
        public static readonly DependencyProperty SelectedToolProperty = DependencyProperty.Register("SelectedTool", typeof(DesignerTool), typeof(Designer),
            new PropertyMetadata(null, OnSelectedToolPropertyChanged));

        /// <summary>
        /// The template part that presents the designed surface; null while the template has none.
        /// </summary>
        private ContentControl m_surfaceEditorPart;

        /// <summary>
        /// Gets or sets the content shown in the designer's browser area (a pinned entity browser); null for none.
        /// </summary>
        public object BrowserContent
        {
            get { return GetValue(BrowserContentProperty); }
            set { SetValue(BrowserContentProperty, value); }
        }

        /// <summary>
        /// Gets or sets the selected tool. Selecting a tool unselects the one selected before.
        /// </summary>
        public DesignerTool SelectedTool
        {
            get { return (DesignerTool)GetValue(SelectedToolProperty); }
            set { SetValue(SelectedToolProperty, value); }
        }

        /// <summary>
        /// Gets the content control that hosts the designed surface: the template's PART_SurfaceEditor, or the
        /// designer itself while no template supplies one. Its Content is the designer's content.
        /// </summary>
        /// <summary>Gets the items of the designer's toolbar (cut, copy, paste, ...), as the XAML lists them.</summary>
        public System.Collections.ObjectModel.ObservableCollection<object> ToolbarItems { get; } = new System.Collections.ObjectModel.ObservableCollection<object>();

        /// <summary>Gets the drawing tools of the surface, as the XAML lists them.</summary>
        public System.Collections.ObjectModel.ObservableCollection<DesignerTool> Tools { get; } = new System.Collections.ObjectModel.ObservableCollection<DesignerTool>();

        /// <summary>Gets the widgets that edit the selected element, as the XAML lists them.</summary>
        public System.Collections.ObjectModel.ObservableCollection<object> Widgets { get; } = new System.Collections.ObjectModel.ObservableCollection<object>();

        public ContentControl SurfaceEditor
        {
            get { return m_surfaceEditorPart ?? this; }
        }

        /// <summary>Initializes the designer's tools and toolbar items for it.</summary>
        public void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace)
        {
            foreach (DesignerTool tool in Tools)
                tool.Initialize(workspace, this);
            foreach (object item in ToolbarItems)
                (item as DesignerTool)?.Initialize(workspace, this);
        }

        /// <summary>Releases the tools that hold resources and unselects the selected one.</summary>
        public void Dispose()
        {
            SelectedTool = null;
            foreach (DesignerTool tool in Tools)
                (tool as System.IDisposable)?.Dispose();
        }

        /// <inheritdoc />
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            m_surfaceEditorPart = GetTemplateChild("PART_SurfaceEditor") as ContentControl;
        }

        private static void OnSelectedToolPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var oldTool = e.OldValue as RadioButtonTool;
            if (oldTool != null)
                oldTool.IsSelected = false;

            var newTool = e.NewValue as RadioButtonTool;
            if (newTool != null)
                newTool.IsSelected = true;
        }
    }
}
