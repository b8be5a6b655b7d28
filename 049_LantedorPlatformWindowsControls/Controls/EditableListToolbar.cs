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

        /// <summary>One button for each command the view that holds the toolbar binds (the others stay disabled); each passes the toolbar.</summary>
        public EditableListToolbar()
        {
            Items.Add(new Button { Content = "+", Command = AddCommand, CommandParameter = this });
            Items.Add(new Button { Content = "Edit", Command = EditCommand, CommandParameter = this });
            Items.Add(new Button { Content = "-", Command = DeleteCommand, CommandParameter = this });
            Items.Add(new Button { Content = "Up", Command = MoveUpCommand, CommandParameter = this });
            Items.Add(new Button { Content = "Down", Command = MoveDownCommand, CommandParameter = this });
        }

        /// <summary>
        /// The list the toolbar edits: what the view put inside it besides the buttons (039's lists); null when none.
        /// The buttons pass the toolbar as their command's parameter, so a view's handler finds the list it acts on.
        /// </summary>
        public object Content
        {
            get
            {
                foreach (object item in Items)
                    if (!(item is Button))
                        return item;
                return null;
            }
        }
    }
}
