// The client application's options dialog: the pages of the modules' options extensions, a tab each. OK validates and
// saves every page, then stores the options; closing it otherwise drops the changes. Ctrl+O in the main window opens it.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Lantedor.Workspace.Options;

namespace ClientHost
{
    public static class OptionsDialog
    {
        /// <summary>Opens the dialog from the window with Ctrl+O.</summary>
        public static void Attach(ClientWorkspace workspace, Window owner)
        {
            var open = new RoutedCommand();
            owner.CommandBindings.Add(new CommandBinding(open, (s, e) => Show(workspace, owner)));
            owner.InputBindings.Add(new KeyBinding(open, Key.O, ModifierKeys.Control));
        }

        public static bool? Show(ClientWorkspace workspace, Window owner)
        {
            var pages = workspace.CreateOptionPages();
            var tabs = new TabControl();
            foreach (var page in pages)
            {
                page.Value.Load();
                tabs.Items.Add(new TabItem { Header = page.Key, Content = page.Value.View });
            }

            var ok = new Button { Content = "OK", IsDefault = true };
            var panel = new DockPanel();
            DockPanel.SetDock(ok, Dock.Bottom);
            panel.Children.Add(ok);
            panel.Children.Add(tabs);
            var dialog = new Window { Title = "Options", Owner = owner, Width = 640, Height = 480, Content = panel };
            ok.Click += (s, e) =>
            {
                if (!pages.TrueForAll(p => p.Value.Validate()))
                    return;
                pages.ForEach(p => p.Value.Save());
                ((IWorkspaceOptions)workspace).Save();
                dialog.DialogResult = true;
            };

            bool? result = dialog.ShowDialog();
            if (result != true)
                pages.ForEach(p => p.Value.Cancel());
            // The pages are kept by their extensions and shown again next time: free them from this dialog's tabs.
            foreach (TabItem tab in tabs.Items)
                tab.Content = null;
            return result;
        }
    }
}
