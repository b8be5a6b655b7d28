// Written from its callers in 039 (the credential creator tells the page and the cardholder creator it closed, and
// whether its credential is to be kept).
using System;

namespace Lantedor.Platform.Windows.Controls
{
    public class CloseEventArgs : EventArgs
    {
        public CloseEventArgs(bool result)
        {
            Result = result;
        }

        /// <summary>True when the editor closed accepting what was edited; false when it was cancelled.</summary>
        public bool Result { get; private set; }
    }
}
