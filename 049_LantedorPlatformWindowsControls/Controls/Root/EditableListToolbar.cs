// Written from its callers in 054 (the video permission dialog's certificates) and 039 (the access-control task's
// lists, whose command bindings name its commands): the add and remove buttons under an editable list.
using System.Windows.Controls;
using System.Windows.Input;

namespace Lantedor.Platform.Windows.Controls
{
    public class EditableListToolbar : ToolBar
    {
        public static readonly RoutedCommand AddCommand = new RoutedCommand(nameof(AddCommand), typeof(EditableListToolbar));

        public static readonly RoutedCommand EditCommand = new RoutedCommand(nameof(EditCommand), typeof(EditableListToolbar));

        public static readonly RoutedCommand DeleteCommand = new RoutedCommand(nameof(DeleteCommand), typeof(EditableListToolbar));

        public static readonly RoutedCommand MoveUpCommand = new RoutedCommand(nameof(MoveUpCommand), typeof(EditableListToolbar));

        public static readonly RoutedCommand MoveDownCommand = new RoutedCommand(nameof(MoveDownCommand), typeof(EditableListToolbar));

        public static readonly RoutedCommand GoToPageCommand = new RoutedCommand(nameof(GoToPageCommand), typeof(EditableListToolbar));

        /// <summary>One button for each command the view that holds the toolbar binds (the others stay disabled).</summary>
        public EditableListToolbar()
        {
            Items.Add(new Button { Content = "+", Command = AddCommand });
            Items.Add(new Button { Content = "Edit", Command = EditCommand });
            Items.Add(new Button { Content = "-", Command = DeleteCommand });
            Items.Add(new Button { Content = "Up", Command = MoveUpCommand });
            Items.Add(new Button { Content = "Down", Command = MoveDownCommand });
        }
    }
}
