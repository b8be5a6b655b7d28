using System.Windows;

namespace Lantedor.Platform.Windows.Controls.Tools
{
    /// <summary>
    /// A designer tool that is selected like a radio button: selecting it unselects the designer's other tool.
    /// </summary>
    public class RadioButtonTool : DesignerTool
    {
        /// <summary>
        /// Identifies the IsSelected property.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(RadioButtonTool),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsSelectedPropertyChanged));

        /// <summary>
        /// Makes the theme style keyed to this type apply instead of the DesignerTool style.
        /// </summary>
        static RadioButtonTool()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadioButtonTool), new FrameworkPropertyMetadata(typeof(RadioButtonTool)));
        }

        /// <summary>
        /// Gets or sets a value indicating whether this tool is the selected one.
        /// </summary>
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// Gets called when the designer tool is selected by the user.
        /// </summary>
        protected virtual void OnSelected()
        {
        }

        /// <summary>
        /// Gets called when the designer tool is unselected (by the user or by the Designer).
        /// </summary>
        protected virtual void OnUnselected()
        {
        }

        /// <summary>Raised when the tool is selected or unselected (054's tailing tab follows its drawing tools).</summary>
        public event System.EventHandler<Lantedor.Platform.Windows.Controls.Widgets.BoolEventArgs> IsSelectedChanged;

        private static void OnIsSelectedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tool = (RadioButtonTool)d;
            tool.IsSelectedChanged?.Invoke(tool, new Lantedor.Platform.Windows.Controls.Widgets.BoolEventArgs((bool)e.NewValue));
            if ((bool)e.NewValue)
            {
                // The designer unselects the previous tool first, so its OnUnselected runs before this OnSelected.
                if (tool.Designer != null)
                    tool.Designer.SelectedTool = tool;
                tool.OnSelected();
            }
            else
            {
                tool.OnUnselected();
                if (tool.Designer != null && tool.Designer.SelectedTool == tool)
                    tool.Designer.SelectedTool = null;
            }
        }
    }
}
