using Lantedor.Platform.Windows.Controls.ToolbarItems;
using Lantedor.Sentinel.Common.Enumerations;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lantedor.Platform.Windows.Controls.ToolbarItems
{
    /// <summary>
    /// A designer command button. Derive from this class to create a command button for your designer.
    /// </summary>
    public class ButtonTool : Lantedor.Platform.Windows.Controls.Tools.ButtonTool
    {
        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call ApplyTemplate. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // PART_Button can only be found after the template is applied. If the template lacks
            // it, clicks never reach OnClick.
            var button = Template.FindName("PART_Button", this) as Button;
            if (button != null)
                button.CommandBindings.Add(new CommandBinding(ClickCommand, OnClick));
        }

        /// <summary>
        /// Forwards the Executed handler for ClickCommand to the parameterless virtual OnClick.
        /// </summary>
        private void OnClick(object sender, RoutedEventArgs e)
        {
            OnClick();
        }

        /// <summary>
        /// Override this when the ClickCommand is invoked.
        /// </summary>
        /// <devdoc>Unit tests can simply call this method to simulate a click in the UI.</devdoc>
        public virtual void OnClick()
        {
        }
    }
}
