// Written from its callers in 054 (the vault's search box): a text box that asks for a search as Enter is pressed
// and filters as its text changes.
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lantedor.Windows.Controls
{
    public class SearchTextbox : TextBox
    {
        /// <summary>Raised when Enter is pressed.</summary>
        public event EventHandler SearchRequested;

        /// <summary>Raised when the text changed to a non-empty filter.</summary>
        public event EventHandler FilterChanged;

        /// <summary>Raised when the text was emptied.</summary>
        public event EventHandler FilterCleared;

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Key == Key.Enter)
            {
                SearchRequested?.Invoke(this, EventArgs.Empty);
            }
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (string.IsNullOrEmpty(Text))
            {
                FilterCleared?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                FilterChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
