// Written from its callers (039's troubleshooter pages): shows the error a report query ended with, one line for
// each role that answered it and how (plain code view; the dialog's XAML is not in the checkout).
using System;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Synergis.Reporting.Dialogs
{
    public class ReportErrorsDialog : Window
    {
        private readonly TextBlock m_summary = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 8) };
        /// <summary>
        /// The window sizes to its content, so these minimums keep the list visible even when it
        /// holds no lines.
        /// </summary>
        private readonly ListBox m_results = new ListBox { MinWidth = 300, MinHeight = 120 };

        public ReportErrorsDialog()
        {
            // CenterOwner centres the dialog on whatever Owner the caller sets before showing it.
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // IsCancel and IsDefault let both Esc and Enter press this button, whose click only
            // closes the window.
            var close = new Button { Content = "OK", IsCancel = true, IsDefault = true, MinWidth = 75, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 8, 0, 0) };
            close.Click += (sender, e) => Close();
            var panel = new StackPanel { Margin = new Thickness(8) };
            panel.Children.Add(m_summary);
            panel.Children.Add(m_results);
            panel.Children.Add(close);
            Content = panel;
        }

        public void Initialize(IWorkspace workspace, ReportQueryError errors)
        {
            m_summary.Text = TLanguage.GetString(errors.Error.ToString());
            // Clearing first lets a second Initialize call replace the lines rather than append to
            // them; with no sub-results only the summary shows.
            m_results.Items.Clear();
            if (errors.SubResults == null)
                return;
            foreach (var result in errors.SubResults)
            {
                var source = workspace.Proxy.EntityManager.GetEntity<IBOEntity>(result.Source);
                // A role the entity manager does not return is shown by its GUID text instead of a
                // name.
                string name = source != null ? source.Name : result.Source.ToString();
                // A successful role gets the "Success" text; a failed one gets the text looked up
                // by its error's name, giving lines such as "name: text".
                m_results.Items.Add(name + ": " + (result.Successful ? TLanguage.GetString("Success") : TLanguage.GetString(result.Error.ToString())));
            }
        }
    }
}
