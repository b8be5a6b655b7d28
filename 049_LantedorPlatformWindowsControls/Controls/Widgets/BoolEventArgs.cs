// Written from its callers in 054 (TailingPage follows its drawing tools' selection through IsSelectedChanged).
using System;

namespace Lantedor.Platform.Windows.Controls.Widgets
{
    /// <summary>A yes/no value that changed.</summary>
    public class BoolEventArgs : EventArgs
    {
        public BoolEventArgs(bool value)
        {
            Value = value;
        }

        public bool Value { get; private set; }
    }
}
