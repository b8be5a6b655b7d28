// Written from its caller (the custom card format editor lists the rules a format breaks before it is saved, exported
// or imported): a dialog of a header, one line per error (its category, message and severity) and a footer. Its XAML
// was not shipped; this is its plainest working form, in code.
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Epsilon.ModuleAccessControl.Dialogs.CustomCardFormatEditor
{
    public class ErrorListDlg : Window
    {
        public enum Severity
        {
            Error,
            Warning,
        }

        private readonly TextBlock m_header = new TextBlock();
        private readonly ListBox m_items = new ListBox();
        private readonly TextBlock m_footer = new TextBlock();

        public ErrorListDlg()
        {
            var ok = new Button { Content = "OK", IsDefault = true, IsCancel = true };
            ok.Click += (sender, e) => Close();
            var panel = new StackPanel();
            foreach (UIElement element in new UIElement[] { m_header, m_items, m_footer, ok })
                panel.Children.Add(element);
            Content = panel;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        public string Header
        {
            get { return m_header.Text; }
            set { m_header.Text = value; }
        }

        public string Footer
        {
            get { return m_footer.Text; }
            set { m_footer.Text = value; }
        }

        /// <summary>Adds one error line: "severity - category: message".</summary>
        public void AddItem(string category, string message, Severity severity)
        {
            m_items.Items.Add(string.Format("{0} - {1}: {2}", severity, category, message));
        }
    }
}
